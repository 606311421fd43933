# rain every frame around the camera
update:
set "rain"

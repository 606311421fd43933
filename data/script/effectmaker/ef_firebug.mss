# fireflies around the camera
state 0:
@%10 set "firebug"

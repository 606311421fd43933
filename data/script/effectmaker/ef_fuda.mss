# paper charms around the camera
state 0:
@%8 set "fuda"

# A plain straight red laser.
width 5
length 40
red 255
green 60
blue 60

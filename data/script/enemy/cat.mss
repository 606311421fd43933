# Small enemy: turns toward the ship for a while, fires a pair of bullets, flies on.
texture "cat1"
r 12
life 8
gauge 1.5
level 0
vy = 3
state 0:
@30..80 homing 3 0.04
@50 fire ship 3 :way 2 30 :type "sml_b"

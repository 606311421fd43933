# Small enemy: dives in, fires one aimed bullet, turns aside and leaves.
texture "crow0"
r 12
life 6
gauge 1.5
level 0
vy = 2.5
state 0:
@40 fire ship 3 :type "sml_r"
@60 vx = ((x > 200) * 2 - 1) * 2.5; vy = 1

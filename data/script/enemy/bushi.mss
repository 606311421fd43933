# Small enemy: walks down slowly, firing lines of needles that speed up.
texture "bushi1"
r 14
life 30
gauge 3
level 1
blood 1
vy = 1.2
state 0:
@60..%90 fire ship 4 :line 5 1.2 :type "ndl_r"

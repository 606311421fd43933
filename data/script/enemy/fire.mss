# Small enemy: drops in, throws a fan of charms that stop and then fly at the ship, drops out.
texture "fire0"
r 12
life 12
gauge 2
level 1
vy = 3
state 0:
@20 vy = 0.5
@50 fire 90 2.5 :way 5 100 :type "fuda_r" :script "stop_aim"
@120 vy = 3

# a tower of flame at the origin
state 0:
@%3 set "flame_tower"

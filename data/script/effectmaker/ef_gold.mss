# golden sparks around the origin
state 0:
@%6 set "gold"

# A spirit flies out along its angle (ang, radians), then homes in on the ship.
state 0:
@0 vx = (dcos (rtod ang)) * 3; vy = (dsin (rtod ang)) * 3
@20.. homing 8 0.15

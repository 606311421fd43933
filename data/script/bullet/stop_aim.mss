# A bullet that slows almost to a stop, then flies at the ship.
state 0:
@0..39 speed *= 0.92
@40 vx = (dcos ship) * 3; vy = (dsin ship) * 3

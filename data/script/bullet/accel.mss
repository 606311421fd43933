# A bullet that speeds up until it flies at 5.
update:
if (speed < 5) speed += 0.04

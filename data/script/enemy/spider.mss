# Small enemy: crosses the screen sideways, firing aimed three-way fans.
texture "blue_spider"
r 12
life 10
gauge 2
level 1
vx = (x < 200) * 4 - 2
state 0:
@20..%45 fire ship 2.5 :way 3 20 :type "fugu_b"

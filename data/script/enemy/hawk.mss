# Middle enemy: comes down, fires lasers at the ship, then goes back up.
texture "b_hawk"
r 28
life 90
gauge 8
level 2
blood 1
moveto 60 :rto 0 150
state 0:
@80..260%60 laser ship 6 "straight"
@320 vy = -1.5

# Middle enemy: stops and fires rings of bullets that speed up, then sinks away.
texture "b_ghost"
r 28
life 110
gauge 8
level 2
moveto 60 :rto 0 130
state 0:
@90..330%60 fire (sframe * 7) 1 :all 10 :type "mid_b" :script "accel"
@400 vy = 1.5

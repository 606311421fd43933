# Stage 4: waves of enemies, the background turns over (extra), a middle boss (level 13: flag0), then the
# final boss with its own music (extra :arg 1); once it is beaten (flag0), the end.
rank :vel 0.03 :num 0.04 :width 0.015 :pace 0.04
state 0:
# crows and warriors
@60..360%30 set (60 + (sframe * 9) % 280) "crow"
s 120 420 "bushi"
s 280 480 "bushi"
# hawks with lasers
s 100 700 "hawk"
s 300 760 "hawk"
# cats and spiders
@1000..1300%30 set (80 + (sframe * 13) % 240) "cat"
@1100..1400%60 set -20 "spider" :y 100
# ghosts
s 130 1550 "ghost"
s 270 1550 "ghost"
# the background turns over for the second half
@1800 extra
@2100 state = 1
state 1:
@0 boss "buddha_head"
@1.. if (flag0 >= 1) state = 2
state 2:
@0 reset
@60 extra :arg 1
@60 boss "boss4"
@61.. if (flag0 >= 1) state = 3
state 3:
@150 end

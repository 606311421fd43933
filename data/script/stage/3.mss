# Stage 3: waves of enemies (a laser pair among them), then the boss; once it is beaten (flag0), the end.
rank :vel 0.03 :num 0.04 :width 0.015 :pace 0.04
state 0:
# fire spirits in a row
@60..300%40 set (60 + (sframe * 5) % 280) "fire"
# crows and cats by turns
@420..720%30 set 90 "crow"
@435..735%30 set 310 "cat"
# ghosts on both sides
s 110 900 "ghost"
s 290 960 "ghost"
# warriors and a hawk with lasers
s 80 1350 "bushi"
s 320 1350 "bushi"
s 200 1450 "hawk"
# spiders cross from both sides
@1800..2100%50 set -20 "spider" :y 110
@1825..2125%50 set 420 "spider" :y 60
@2520 state = 1
state 1:
@0 boss "boss3"
@1.. if (flag0 >= 1) state = 2
state 2:
@150 end

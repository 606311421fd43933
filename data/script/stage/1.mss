# Stage 1: waves of enemies (one with lasers), then the boss; once it is beaten (flag0), the end.
rank :vel 0.03 :num 0.04 :width 0.015 :pace 0.04
state 0:
# crows dive in across the screen
@60..420%30 set (60 + (sframe * 7) % 280) "crow"
# spiders cross from both sides
@540..780%60 set -20 "spider" :y 90
@570..810%60 set 420 "spider" :y 150
# a hawk with lasers
s 200 960 "hawk"
# crows down both edges
@1200..1500%40 set 70 "crow"
@1220..1520%40 set 330 "crow"
# two ghosts
s 120 1650 "ghost"
s 280 1650 "ghost"
# fire spirits
s 100 2100 "fire"
s 300 2100 "fire"
s 200 2160 "fire"
@2520 state = 1
state 1:
@0 boss "boss1"
@1.. if (flag0 >= 1) state = 2
state 2:
@150 end

# Stage 2: waves of enemies (lasers in the middle), then the boss; once it is beaten (flag0), the end.
rank :vel 0.03 :num 0.04 :width 0.015 :pace 0.04
state 0:
# cats turn toward the ship
@60..360%30 set (80 + (sframe * 11) % 240) "cat"
# warriors walk down
s 100 480 "bushi"
s 300 540 "bushi"
s 200 600 "bushi"
# two hawks with lasers
s 120 900 "hawk"
s 280 1000 "hawk"
# spiders cross from both sides
@1300..1600%50 set -20 "spider" :y 70
@1325..1625%50 set 420 "spider" :y 130
# a ghost and fire spirits
s 200 1800 "ghost"
@1900..2140%60 set (100 + (sframe % 200)) "fire"
@2520 state = 1
state 1:
@0 boss "boss2"
@1.. if (flag0 >= 1) state = 2
state 2:
@150 end

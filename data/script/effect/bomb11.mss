# a boss is destroyed: bursts for 60 frames
state 0:
@0..60%5 emit "orange" 16 :area 96 96 0 :speed 1 7 :life 30 45 :size 40 8 :color 1 0.5 0.2
@0..60%10 emit "jet" 6 :area 96 96 0 :speed 0 1 :life 50 70 :size 40 80 :color 0.5 0.4 0.4 :alpha 0.5 0
@0..60%20 emit "shock" 1 :life 30 30 :size 32 320 :color 1 0.8 0.5 :alpha 0.8 0
@60 emit "purple" 24 :speed 2 8 :life 40 60 :size 32 8 :color 0.8 0.4 1
@60 end

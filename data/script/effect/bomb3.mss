# a huge enemy is destroyed: bursts for 30 frames
state 0:
@0..30%6 emit "orange" 12 :area 48 48 0 :speed 1 6 :life 25 40 :size 32 8 :color 1 0.5 0.2
@0..30%6 emit "jet" 4 :area 48 48 0 :speed 0 1 :life 40 60 :size 32 64 :color 0.5 0.4 0.4 :alpha 0.5 0
@0 emit "shock" 1 :life 30 30 :size 32 256 :color 1 0.8 0.5 :alpha 0.8 0
@30 end

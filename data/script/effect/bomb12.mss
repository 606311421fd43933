# the last boss is destroyed: bursts for 90 frames
state 0:
@0..90%5 emit "orange" 16 :area 128 128 0 :speed 1 8 :life 30 45 :size 48 8 :color 1 0.5 0.2
@0..90%10 emit "jet" 8 :area 128 128 0 :speed 0 1 :life 50 70 :size 48 96 :color 0.5 0.4 0.4 :alpha 0.5 0
@0..90%15 emit "shock" 1 :life 30 30 :size 32 400 :color 1 0.8 0.5 :alpha 0.8 0
@90 emit "purple" 32 :speed 2 10 :life 40 60 :size 40 8 :color 0.8 0.4 1
@90 end

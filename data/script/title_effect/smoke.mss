# title smoke: fills the screen at once, then keeps rising from the bottom
emit "smoke" 40 :at 320 240 0 :area 640 480 0 :vel 0 -1 0 :speed 0 0.3 :life 150 300 :size 64 192 :color 0.6 0.6 0.7 :alpha 0.4 0
state 0:
@%4 emit "smoke" 1 :at 320 520 0 :area 640 0 0 :vel 0 -1 0 :speed 0 0.3 :life 300 400 :size 64 192 :color 0.6 0.6 0.7 :alpha 0.4 0

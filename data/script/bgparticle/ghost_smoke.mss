# ghostly smoke that keeps rising at the effect position (stage 1, last part)
state 0:
@%4 emit "ghost_smoke" 1 :area 60 10 60 :vel 0 0.1 0 :life 120 180 :size 10 30 :color 0.6 0.8 0.7 :alpha 0.4 0

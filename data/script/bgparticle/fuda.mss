# paper charms falling around the camera (stage 4)
emit "fuda1" 1 :at 0 20 0 :area 80 10 80 :vel 0 -0.2 0 :speed 0 0.1 :life 120 180 :size 2 2 :color 1 1 0.9 :alpha 1 0
emit "fuda2" 1 :at 0 20 0 :area 80 10 80 :vel 0 -0.2 0 :speed 0 0.1 :life 120 180 :size 2 2 :color 1 0.8 0.8 :alpha 1 0
end

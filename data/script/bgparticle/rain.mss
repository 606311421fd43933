# rain drops above the camera (stage 2)
emit "rain" 8 :at 0 20 0 :area 100 10 100 :vel 0 -2 0 :life 20 20 :size 0.5 0.5 :color 0.6 0.7 1 :alpha 0.6 0.6
end

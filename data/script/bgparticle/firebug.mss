# fireflies around the camera (stage 1)
emit "firebug" 1 :area 80 30 80 :speed 0.05 0.2 :life 60 120 :size 1 1 :color 1 0.9 0.4 :alpha 1 0
end

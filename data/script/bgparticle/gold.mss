# golden sparks rising (stage 4)
emit "gold" 2 :area 80 40 80 :vel 0 0.1 0 :life 60 90 :size 1 0 :color 1 0.8 0.2 :alpha 1 1
end

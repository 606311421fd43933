# a bullet vanishes
emit "blue" 1 :life 15 20 :size 16 24 :color 0.3 0.5 1
end

# a big enemy is destroyed
emit "orange" 24 :speed 1 6 :life 25 40 :size 32 8 :color 1 0.5 0.2
emit "shock" 1 :life 25 25 :size 32 192 :color 1 0.8 0.5 :alpha 0.8 0
end

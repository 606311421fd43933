# an enemy is destroyed
emit "orange" 12 :speed 1 4 :life 15 30 :size 20 6 :color 1 0.6 0.2
emit "shock" 1 :life 15 15 :size 16 96 :color 1 0.8 0.5 :alpha 0.8 0
end

# an enemy is hit
emit "orange" 2 :speed 1 2 :life 10 20 :size 8 4 :color 1 0.1 0.1
end

# the ship is hit
emit "damage" 16 :speed 2 5 :life 20 30 :size 12 4 :color 1 0.2 0.2
end

# weak shot hit (first ship)
emit "water" 3 :speed 1 2 :vel 0 -1 0 :life 10 20 :size 12 4 :color 0.4 0.6 1
end

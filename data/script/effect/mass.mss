# strong shot hit (first ship)
emit "napalm" 6 :speed 1 3 :life 15 25 :size 24 8 :color 1 0.4 0.1
end

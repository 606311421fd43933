# strong shot hit (third ship)
emit "thunder" 5 :speed 2 5 :life 8 14 :size 12 4 :color 0.8 0.8 1
end

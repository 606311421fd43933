# weak shot hit (second ship)
emit "spirit" 3 :speed 1 2 :life 10 20 :size 12 4 :color 0.6 1 0.8
end

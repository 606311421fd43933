# weak shot hit (third ship)
emit "petal" 3 :speed 1 2 :vel 0 0.5 0 :life 20 30 :size 10 6 :color 1 0.6 0.8
end

# option hit (second ship)
emit "dec" 5 :speed 2 4 :life 10 20 :size 10 2 :color 0.8 1 0.6
end

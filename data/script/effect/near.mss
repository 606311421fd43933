# near kill
emit "near_p" 8 :speed 2 4 :life 20 20 :size 16 4 :color 0.8 0.3 1
end

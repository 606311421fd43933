# a small enemy is destroyed
emit "orange" 16 :speed 1 5 :life 20 35 :size 24 6 :color 1 0.6 0.2
emit "shock" 1 :life 20 20 :size 16 128 :color 1 0.8 0.5 :alpha 0.8 0
end

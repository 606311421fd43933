# an enemy is marked
emit "dead_on" 1 :life 20 20 :size 24 64 :color 0.8 0.2 1
end

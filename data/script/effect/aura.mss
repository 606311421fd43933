# ship aura
emit "aura" 2 :area 32 32 0 :vel 0 -1 0 :life 20 30 :size 24 8 :color 1 0.9 0.4 :alpha 0.6 0
end

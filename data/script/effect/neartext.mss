# near kill mark rising
emit "purple" 4 :area 16 16 0 :vel 0 -1 0 :life 30 30 :size 12 12 :color 1 0.5 1
end

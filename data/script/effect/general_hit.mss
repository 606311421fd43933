# a shot hits: small white sparks
emit "white" 3 :speed 1 3 :life 8 12 :size 8 2
end

# flames and smoke rising from one spot (stage 4, last part)
emit "flame" 3 :area 10 0 10 :vel 0 1 0 :speed 0 0.3 :life 30 60 :size 8 2 :color 1 0.5 0.1
emit "smoke" 1 :at 0 20 0 :area 10 0 10 :vel 0 0.8 0 :life 60 90 :size 10 30 :color 0.3 0.3 0.3 :alpha 0.5 0
end

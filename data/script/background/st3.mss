# Stage 3 background: a fenced town. Built in one run of the script.
state 0:
# camera: a start and the points it moves through (frames, position, :angle in degrees)
start 0 12 0 :angle -50 0 0
camera 600 0 12 -30 :angle -50 0 0
camera 6000 0 10 -300 :angle -45 0 0
# ground, stepping stones, models, billboards
ground "stone" :center 0 0 -100 :size 200 600
chip "soil" 0 0.05 -5 :size 3 3
chip "soil" 0 0.05 -20 :size 3 3
chip "soil" 0 0.05 -35 :size 3 3
chip "soil" 0 0.05 -50 :size 3 3
chip "soil" 0 0.05 -65 :size 3 3
chip "soil" 0 0.05 -80 :size 3 3
chip "soil" 0 0.05 -95 :size 3 3
chip "soil" 0 0.05 -110 :size 3 3
chip "soil" 0 0.05 -125 :size 3 3
chip "soil" 0 0.05 -140 :size 3 3
chip "soil" 0 0.05 -155 :size 3 3
chip "soil" 0 0.05 -170 :size 3 3
chip "soil" 0 0.05 -185 :size 3 3
chip "soil" 0 0.05 -200 :size 3 3
chip "soil" 0 0.05 -215 :size 3 3
chip "soil" 0 0.05 -230 :size 3 3
chip "soil" 0 0.05 -245 :size 3 3
chip "soil" 0 0.05 -260 :size 3 3
chip "soil" 0 0.05 -275 :size 3 3
chip "soil" 0 0.05 -290 :size 3 3
obj "house" -4 0 -10
obj "house" 4 0 -25
obj "saku" -4 0 -40
obj "saku" 4 0 -55
obj "sakur" -4 0 -70
obj "sakur" 4 0 -85
obj "step" -4 0 -100
obj "step" 4 0 -115
obj "house" -4 0 -130
obj "house" 4 0 -145
obj "saku" -4 0 -160
obj "saku" 4 0 -175
obj "sakur" -4 0 -190
obj "sakur" 4 0 -205
obj "step" -4 0 -220
obj "step" 4 0 -235
obj "house" -4 0 -250
obj "house" 4 0 -265
obj "saku" -4 0 -280
obj "saku" 4 0 -295
single "total" -7 0 -150
defaultSize "tree" 5 10
bill "tree" -6.5 5.0 -20
bill "tree" 6.5 5.0 -32
bill "tree" -6.5 5.0 -45
bill "tree" 6.5 5.0 -57
bill "tree" -6.5 5.0 -70
bill "tree" 6.5 5.0 -82
bill "tree" -6.5 5.0 -95
bill "tree" 6.5 5.0 -107
bill "tree" -6.5 5.0 -120
bill "tree" 6.5 5.0 -132
bill "tree" -6.5 5.0 -145
bill "tree" 6.5 5.0 -157
bill "tree" -6.5 5.0 -170
bill "tree" 6.5 5.0 -182
bill "tree" -6.5 5.0 -195
bill "tree" 6.5 5.0 -207
bill "tree" -6.5 5.0 -220
bill "tree" 6.5 5.0 -232
bill "tree" -6.5 5.0 -245
bill "tree" 6.5 5.0 -257
bill "tree" -6.5 5.0 -270
bill "tree" 6.5 5.0 -282
bill "tree" -6.5 5.0 -295
bill "tree" 6.5 5.0 -307
sky "dusk"
fog 0.2 0.18 0.15 180
light :dir 0.5 -1 -0.2 :color 1 0.95 0.9

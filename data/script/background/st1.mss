# Stage 1 background: a graveyard path at dusk. Built in one run of the script.
state 0:
# camera: a start and the points it moves through (frames, position, :angle in degrees)
start 0 12 0 :angle -50 0 0
camera 600 0 12 -30 :angle -50 0 0
camera 6000 0 10 -300 :angle -45 0 0
# ground, stepping stones, models, billboards
ground "soil"
chip "stone" 0 0.05 -5 :size 3 3
chip "stone" 0 0.05 -20 :size 3 3
chip "stone" 0 0.05 -35 :size 3 3
chip "stone" 0 0.05 -50 :size 3 3
chip "stone" 0 0.05 -65 :size 3 3
chip "stone" 0 0.05 -80 :size 3 3
chip "stone" 0 0.05 -95 :size 3 3
chip "stone" 0 0.05 -110 :size 3 3
chip "stone" 0 0.05 -125 :size 3 3
chip "stone" 0 0.05 -140 :size 3 3
chip "stone" 0 0.05 -155 :size 3 3
chip "stone" 0 0.05 -170 :size 3 3
chip "stone" 0 0.05 -185 :size 3 3
chip "stone" 0 0.05 -200 :size 3 3
chip "stone" 0 0.05 -215 :size 3 3
chip "stone" 0 0.05 -230 :size 3 3
chip "stone" 0 0.05 -245 :size 3 3
chip "stone" 0 0.05 -260 :size 3 3
chip "stone" 0 0.05 -275 :size 3 3
chip "stone" 0 0.05 -290 :size 3 3
obj "grave" -4 0 -10
obj "grave" 4 0 -25
obj "grave2" -4 0 -40
obj "grave2" 4 0 -55
obj "grave3" -4 0 -70
obj "grave3" 4 0 -85
obj "grave" -4 0 -100
obj "grave" 4 0 -115
obj "grave2" -4 0 -130
obj "grave2" 4 0 -145
obj "grave3" -4 0 -160
obj "grave3" 4 0 -175
obj "grave" -4 0 -190
obj "grave" 4 0 -205
obj "grave2" -4 0 -220
obj "grave2" 4 0 -235
obj "grave3" -4 0 -250
obj "grave3" 4 0 -265
obj "grave" -4 0 -280
obj "grave" 4 0 -295
single "house" -7 0 -120
single "house" 7 0 -240
defaultSize "tree" 4 8
bill "tree" -6.5 4.0 -20
bill "tree" 6.5 4.0 -32
bill "tree" -6.5 4.0 -45
bill "tree" 6.5 4.0 -57
bill "tree" -6.5 4.0 -70
bill "tree" 6.5 4.0 -82
bill "tree" -6.5 4.0 -95
bill "tree" 6.5 4.0 -107
bill "tree" -6.5 4.0 -120
bill "tree" 6.5 4.0 -132
bill "tree" -6.5 4.0 -145
bill "tree" 6.5 4.0 -157
bill "tree" -6.5 4.0 -170
bill "tree" 6.5 4.0 -182
bill "tree" -6.5 4.0 -195
bill "tree" 6.5 4.0 -207
bill "tree" -6.5 4.0 -220
bill "tree" 6.5 4.0 -232
bill "tree" -6.5 4.0 -245
bill "tree" 6.5 4.0 -257
bill "tree" -6.5 4.0 -270
bill "tree" 6.5 4.0 -282
bill "tree" -6.5 4.0 -295
bill "tree" 6.5 4.0 -307
sky "dusk"
fog 0.1 0.1 0.15 90
light :dir 0.3 -1 -0.5 :color 0.9 0.85 0.8

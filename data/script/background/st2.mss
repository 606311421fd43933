# Stage 2 background: a shrine path at night. Built in one run of the script.
state 0:
# camera: a start and the points it moves through (frames, position, :angle in degrees)
start 0 12 0 :angle -50 0 0
camera 600 0 12 -30 :angle -50 0 0
camera 6000 0 10 -300 :angle -45 0 0
# ground, stepping stones, models, billboards
ground "moss"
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
obj "torii" -4 0 -10
obj "torii" 4 0 -25
obj "toro" -4 0 -40
obj "toro" 4 0 -55
obj "toriir" -4 0 -70
obj "toriir" 4 0 -85
obj "torii" -4 0 -100
obj "torii" 4 0 -115
obj "toro" -4 0 -130
obj "toro" 4 0 -145
obj "toriir" -4 0 -160
obj "toriir" 4 0 -175
obj "torii" -4 0 -190
obj "torii" 4 0 -205
obj "toro" -4 0 -220
obj "toro" 4 0 -235
obj "toriir" -4 0 -250
obj "toriir" 4 0 -265
obj "torii" -4 0 -280
obj "torii" 4 0 -295
single "entrance" 0 0 -200
defaultSize "lamp" 1 2
bill "lamp" -6.5 1.0 -20
bill "lamp" 6.5 1.0 -32
bill "lamp" -6.5 1.0 -45
bill "lamp" 6.5 1.0 -57
bill "lamp" -6.5 1.0 -70
bill "lamp" 6.5 1.0 -82
bill "lamp" -6.5 1.0 -95
bill "lamp" 6.5 1.0 -107
bill "lamp" -6.5 1.0 -120
bill "lamp" 6.5 1.0 -132
bill "lamp" -6.5 1.0 -145
bill "lamp" 6.5 1.0 -157
bill "lamp" -6.5 1.0 -170
bill "lamp" 6.5 1.0 -182
bill "lamp" -6.5 1.0 -195
bill "lamp" 6.5 1.0 -207
bill "lamp" -6.5 1.0 -220
bill "lamp" 6.5 1.0 -232
bill "lamp" -6.5 1.0 -245
bill "lamp" 6.5 1.0 -257
bill "lamp" -6.5 1.0 -270
bill "lamp" 6.5 1.0 -282
bill "lamp" -6.5 1.0 -295
bill "lamp" 6.5 1.0 -307
sky "night"
fog 0.05 0.05 0.1 90
light :dir -0.3 -1 -0.4 :color 0.7 0.7 0.9

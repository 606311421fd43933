# Stage 1 boss: two modes (a mode ends when its life or its time runs out).
texture "kitsune_big1"
r 36
level 12
x = 200
y = -60
moveto 90 :ato 200 110
mode 1500 400 30
mode 1500 450 30
state 0:
@120..%40 fire ship 2.5 :way 5 50 :type "mid_r"
@150..%90 fire (sframe * 3) 1.8 :all 12 :type "sml_b"
state 1:
x = 200 + (dsin sframe) * 50
@60..%50 fire ship 3 :way 3 20 :type "big_r"
@90..%60 fire (sframe * 5) 1.2 :all 10 :type "fugu_b" :script "accel"

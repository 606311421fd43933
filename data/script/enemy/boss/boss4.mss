# Stage 4 boss: three modes, each opening with the aura.
texture "buddha"
r 48
level 12
x = 200
y = -80
moveto 120 :ato 200 160
mode 1500 400 30
mode 1500 450 30
mode 1500 500 30
state 0:
@0 make_aura
@150..%50 fire ship 2.5 :way 9 90 :type "mid_b"
@180..%100 fire (sframe * 3) 1.5 :all 20 :type "sml_r"
state 1:
@0 make_aura
@60..%70 laser ship 5 "straight" :way 5 80
@90..%40 fire ship 3 :line 5 1.5 :type "ndl_r"
state 2:
@0 make_aura
x = 200 + (dsin sframe) * 50
@40..%10 fire (sframe * 9) 2 :all 4 :type "fugu_b"
@60..%90 fire ship 2 :way 5 60 :type "big_r" :script "accel"

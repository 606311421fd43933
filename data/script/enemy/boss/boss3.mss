# Stage 3 boss: three modes.
texture "shiten0"
r 36
level 12
x = 200
y = -60
moveto 90 :ato 200 120
mode 1500 350 30
mode 1500 400 30
mode 1500 450 30
state 0:
@120..%60 fire ship 4 :way 3 30 :line 4 1.5 :type "ndl_r"
@150..%80 fire (sframe * 2) 1.5 :all 16 :type "sml_b"
state 1:
@30..%70 fire 90 2.5 :way 9 160 :type "fuda_b" :script "stop_aim"
state 2:
x = 200 + (dsin sframe) * 50
@40..%10 fire (sframe * 13) 2 :all 3 :type "mid_r"

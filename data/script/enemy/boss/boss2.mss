# Stage 2 boss: two modes, the first with lasers.
texture "b_nushi"
r 36
level 12
x = 200
y = -60
moveto 90 :ato 200 110
mode 1500 400 30
mode 1500 450 30
state 0:
@100..%80 laser ship 5 "straight" :way 3 40
@130..%50 fire ship 2 :way 7 70 :type "mid_b"
state 1:
x = 200 + (dsin sframe) * 50
@60..%24 fire (sframe * 11) 2 :all 6 :type "fuda_r"
@80..%70 fire ship 3.5 :line 4 1.5 :type "ndl_b"

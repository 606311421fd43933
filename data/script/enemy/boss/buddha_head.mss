# Stage 4 middle boss: two modes; level 13 raises the stage's flag0 when it is beaten.
r 40
level 13
x = 200
y = -60
moveto 90 :ato 200 120
mode 1500 350 25
mode 1500 400 25
state 0:
@120..%45 fire ship 2.5 :way 7 80 :type "mid_r"
state 1:
@60..%60 laser ship 5 "straight" :way 2 50
@90..%40 fire (sframe * 4) 1.5 :all 12 :type "sml_b" :script "accel"

#!/usr/bin/env python3
# Stands in for the missing art: writes the plain placeholder .xnb files (textures, sky cube
# textures, fonts, the boot sound, models) into data/, in the formats MonoGame 3.8 reads.
# Effects and XACT audio are made elsewhere. Run from anywhere: python3 tools/placeholders/make_xnb.py
import glob
import math
import os
import struct

ROOT = os.path.normpath(os.path.join(os.path.dirname(os.path.abspath(__file__)), '..', '..'))
DATA = os.path.join(ROOT, 'data')
SRC = os.path.join(ROOT, 'src')

# ---------------------------------------------------------------------------------------------
# What to write. Texture entries are (name, width, height) or (name, width, height, (r, g, b, a));
# without a colour the folder's colour is used. Widths must divide by the divx the code gives.
# ---------------------------------------------------------------------------------------------

FOLDER_COLOUR = {
	'system/title': (72, 88, 120, 255),
	'system/game': (84, 112, 84, 255),
	'effect': (120, 96, 140, 160),
	'effect/particle': (200, 180, 140, 255),
	'char/enemy': (150, 72, 64, 255),
	'char/ship': (64, 128, 128, 255),
	'char/bullet': (200, 200, 120, 255),
	'char/other': (176, 152, 72, 255),
	'ground': (112, 96, 72, 255),
	'bill': (72, 120, 72, 255),
}

TEXTURES = {
	'system/title': [
		('logo', 310, 300),
		('loading', 32, 32),  # BootLoader's rotating mark
		('screen_a', 640, 480, (40, 44, 56, 255)),
		('exit', 120, 24), ('config', 120, 24), ('replay', 120, 24), ('result', 120, 24),
		('practice', 120, 24), ('mappo', 120, 24), ('start', 120, 24),
		('arrow', 24, 24),
		('achievement', 180, 120),
		('masakado', 420, 420), ('nanashi', 420, 420), ('michizane02', 420, 420),
		('nameMasaka', 100, 40), ('nameNanashi', 100, 40), ('nameMichi', 100, 40),
	],
	'system/game': [
		('gameover', 640, 480, (84, 112, 84, 128)),
		('pause', 640, 480, (84, 112, 84, 128)),
		('pause_resume', 120, 24), ('pause_exit', 120, 24), ('pause_restart', 120, 24),
		('bg_blend', 400, 480, (176, 176, 184, 255)),
		('gauge', 12, 459, (170, 70, 70, 255)),
		('gauge_blend', 12, 940, (208, 208, 208, 255)),
		('lifegauge', 106, 480, (84, 112, 84, 64)),
		('lifechar', 104, 40),
		('bossframe', 400, 12),
		('bossgauge', 4, 10, (170, 70, 70, 255)),
		('space', 2, 10, (230, 230, 230, 255)),
		('end_mas', 640, 480), ('end_nan', 640, 480), ('end_mit', 640, 480),
	],
	'effect': [
		('nanashiRay', 32, 64),
		('buddha_out', 220, 300),
		('fog', 400, 480, (150, 150, 160, 96)),
	],
	# Names come from the particle project files (.efprj).
	'effect/particle': [(n, 16, 16, (255, 255, 255, 255)) for n in ('light', 'smoke', 'spark', 'fuda', 'petal')],
	'char/enemy': [
		('crow0', 32, 32), ('crow1', 32, 32), ('crow2', 32, 32),
		('stoba0', 32, 32), ('stoba1', 32, 32), ('fire0', 32, 32), ('fire1', 32, 32),
		('b_hawk', 96, 96), ('b_ghost', 96, 96), ('bit_ghost', 16, 16),
		('blue_spider', 32, 32), ('red_spider', 32, 32), ('b_skater', 96, 96), ('b_horse', 96, 96),
		('horse_head', 64, 64), ('cat1', 32, 32), ('cat2', 32, 32), ('cat3', 32, 32), ('cat4', 32, 32),
		('shika1', 32, 32), ('shika2', 32, 32), ('shiki1', 32, 32), ('shiki2', 32, 32),
		('miko1', 32, 32), ('miko2', 32, 32), ('miko3', 32, 32),
		('kitsune_big1', 96, 96), ('kitsune_big2', 96, 96), ('b_nushi', 96, 96),
		('genin1', 32, 32), ('genin2', 32, 32), ('taiko', 64, 64),
		('bushi1', 32, 32), ('bushi2', 32, 32), ('bushi3', 32, 32), ('moku1', 32, 32), ('moku2', 32, 32),
		('shiten0', 96, 96), ('shiten1', 96, 96), ('shiten2', 96, 96), ('bit_shi', 16, 16),
		('mini_buddha', 48, 48), ('rahatsu', 64, 64),
		('buddha_head', 384, 96),  # divx 4
		('buddha', 512, 160),  # divx 4
	],
	'char/ship': [
		('masakado', 32, 40), ('nanashi', 32, 40), ('nanashi_shadow', 32, 40, (64, 128, 128, 128)),
		('michizane', 32, 40),
		('nwshot', 12, 24), ('zwshot', 12, 24), ('zsshot', 12, 24),
		('wshot', 36, 24),  # divx 3
		('sshot', 32, 32),  # divx 2
		('nearcounter', 12, 12), ('sbom1', 64, 64, (64, 128, 128, 160)),
		('target', 32, 32, (64, 128, 128, 180)), ('hit', 6, 6, (240, 240, 240, 255)),
	],
	# Every file here is a bullet type (BulletManager lists the folder): no others.
	'char/bullet': [
		('big_r', 40, 40, (210, 96, 96, 255)), ('big_b', 40, 40, (96, 120, 210, 255)),
		('mid_r', 20, 20, (210, 96, 96, 255)), ('mid_b', 20, 20, (96, 120, 210, 255)),
		('fugu_r', 12, 12, (210, 96, 96, 255)), ('fugu_b', 12, 12, (96, 120, 210, 255)),
		('fuda_r', 10, 16, (210, 96, 96, 255)), ('fuda_b', 10, 16, (96, 120, 210, 255)),
		('suicide', 8, 8),
		('sml_r', 8, 8, (210, 96, 96, 255)), ('sml_b', 8, 8, (96, 120, 210, 255)),
		('ndl_r', 4, 14, (210, 96, 96, 255)), ('ndl_b', 4, 14, (96, 120, 210, 255)),
	],
	'char/other': [
		('laser', 32, 64), ('drillLaser', 32, 64), ('icon', 16, 16), ('spirit', 20, 20),
	],
	# Names come from the background scripts (ground and chip textures, billboards).
	'ground': [
		('soil', 32, 32), ('stone', 32, 32, (128, 128, 136, 255)), ('moss', 32, 32, (80, 110, 72, 255)),
	],
	'bill': [
		('tree', 32, 64), ('lamp', 16, 32, (200, 170, 90, 255)),
	],
}

# texture/sky/<name>: TextureCube, (name, face size[, colour]); names come from the background scripts.
SKY = [('dusk', 32), ('night', 32, (40, 48, 80, 255))]
SKY_COLOUR = (120, 150, 184, 255)

# Folders the code lists: one that holds no named asset still gets this one texture, so the folder
# exists and everything in it loads.
LISTED_FOLDERS = ['effect/particle', 'ground', 'bill', 'sky']
EMPTY_FOLDER_PLACEHOLDER = 'plain'

# font/<name>: (name, size in pixels).
FONTS = [
	('small', 12), ('middle', 16), ('information', 14), ('big', 24), ('score', 18), ('config', 16),
	('practice', 14), ('achievement', 12), ('small_score', 12), ('ending', 18), ('life', 14),
]
# Characters beyond ASCII 32-126 and those of the string literals in src/.
FONT_EXTRA = '％点億万'
FONT_DEFAULT = '\u25a1'

# model/<name>: a box with one textured part; its texture is model/texture/<name>, one colour of
# MODEL_COLOURS in turn. Boxes stand on y = 0, except sky, which is centred on the origin.
MODELS = [
	'sky', 'grave', 'grave2', 'grave3', 'house', 'torii', 'toriir', 'toro', 'step', 'saku', 'sakur',
	'total', 'entrance', 'build_sample', 'build_broken', 'cave', 'arcade',
]
MODEL_HALF = {'sky': 40.0}
MODEL_HALF_DEFAULT = 1.0
MODEL_COLOURS = [
	(150, 120, 90, 255), (110, 130, 150, 255), (140, 100, 120, 255), (100, 140, 100, 255),
	(160, 150, 100, 255), (120, 110, 160, 255),
]

# sound/<name>: silent PCM SoundEffect, (name, milliseconds).
SOUNDS = [('logo', 100)]

# ---------------------------------------------------------------------------------------------
# XNB writing
# ---------------------------------------------------------------------------------------------

XNA = 'Microsoft.Xna.Framework'
R_TEXTURE2D = XNA + '.Content.Texture2DReader'
R_TEXTURECUBE = XNA + '.Content.TextureCubeReader'
R_SPRITEFONT = XNA + '.Content.SpriteFontReader'
R_LIST_RECT = XNA + '.Content.ListReader`1[[' + XNA + '.Rectangle, ' + XNA + ']]'
R_RECT = XNA + '.Content.RectangleReader'
R_LIST_CHAR = XNA + '.Content.ListReader`1[[System.Char, mscorlib]]'
R_CHAR = XNA + '.Content.CharReader'
R_LIST_VEC3 = XNA + '.Content.ListReader`1[[' + XNA + '.Vector3, ' + XNA + ']]'
R_VEC3 = XNA + '.Content.Vector3Reader'
R_SOUND = XNA + '.Content.SoundEffectReader'
R_MODEL = XNA + '.Content.ModelReader'
R_STRING = XNA + '.Content.StringReader'
R_VB = XNA + '.Content.VertexBufferReader'
R_VDECL = XNA + '.Content.VertexDeclarationReader'
R_IB = XNA + '.Content.IndexBufferReader'
R_BASICEFFECT = XNA + '.Content.BasicEffectReader'


def u7(n):
	out = bytearray()
	while n >= 0x80:
		out.append((n & 0x7f) | 0x80)
		n >>= 7
	out.append(n)
	return bytes(out)


def xstr(s):
	b = s.encode('utf-8')
	return u7(len(b)) + b


def i32(*v):
	return struct.pack('<%di' % len(v), *v)


def f32(*v):
	return struct.pack('<%df' % len(v), *v)


def lz4_block(src):
	"""LZ4 block (greedy, 4-byte hash): what MonoGame's Lz4DecoderStream reads."""
	n = len(src)
	out = bytearray()
	table = {}
	anchor = 0
	i = 0
	limit = n - 12
	while i < limit:
		key = src[i:i + 4]
		j = table.get(key)
		table[key] = i
		if j is None or i - j > 65535:
			i += 1
			continue
		m = 4
		maxm = n - 5 - i
		while m + 256 <= maxm and src[j + m:j + m + 256] == src[i + m:i + m + 256]:
			m += 256
		while m < maxm and src[j + m] == src[i + m]:
			m += 1
		emit_sequence(out, src[anchor:i], i - j, m)
		i += m
		anchor = i
	emit_sequence(out, src[anchor:], 0, 0)
	return bytes(out)


def emit_sequence(out, literals, offset, match):
	lit = len(literals)
	ml = match - 4 if match else 0
	out.append((min(lit, 15) << 4) | (min(ml, 15) if match else 0))
	if lit >= 15:
		out += ext_length(lit - 15)
	out += literals
	if match:
		out += struct.pack('<H', offset)
		if ml >= 15:
			out += ext_length(ml - 15)


def ext_length(n):
	return b'\xff' * (n // 255) + bytes([n % 255])


def xnb(readers, body, shared=0):
	"""readers: type reader names (index 1 = first); body: primary object and shared resources."""
	payload = u7(len(readers)) + b''.join(xstr(r) + i32(0) for r in readers) + u7(shared) + body
	packed = lz4_block(payload)
	# 'd' = DesktopGL, version 5, flag 0x40 = LZ4; size of the whole file, then the unpacked size.
	return b'XNBd' + bytes([5, 0x40]) + i32(14 + len(packed), len(payload)) + packed


def write(rel, data):
	path = os.path.join(DATA, rel + '.xnb')
	os.makedirs(os.path.dirname(path), exist_ok=True)
	with open(path, 'wb') as f:
		f.write(data)
	WRITTEN.add(os.path.normpath(path))


def pixel(rgba):
	r, g, b, a = rgba
	# SpriteBatch blends premultiplied colour.
	return bytes([r * a // 255, g * a // 255, b * a // 255, a])


def texture_data(w, h, pixels):
	# SurfaceFormat.Color, one level.
	return i32(0, w, h, 1, len(pixels)) + pixels


def solid_texture(w, h, rgba):
	return xnb([R_TEXTURE2D], u7(1) + texture_data(w, h, pixel(rgba) * (w * h)))


def cube_texture(size, rgba):
	face = pixel(rgba) * (size * size)
	body = i32(0, size, 1) + (i32(len(face)) + face) * 6
	return xnb([R_TEXTURECUBE], u7(1) + body)


# ---------------------------------------------------------------------------------------------
# Fonts: every glyph is a box outline (narrow for ASCII, square for the rest); spaces are empty.
# ---------------------------------------------------------------------------------------------

def literal_chars():
	"""Characters inside the string and char literals of src/*.cs (comments skipped)."""
	found = set()
	for path in glob.glob(os.path.join(SRC, '**', '*.cs'), recursive=True):
		if os.sep + 'obj' + os.sep in path or os.sep + 'bin' + os.sep in path:
			continue
		with open(path, encoding='utf-8-sig') as f:
			text = f.read()
		i, n = 0, len(text)
		while i < n:
			c = text[i]
			if text.startswith('//', i):
				j = text.find('\n', i)
				i = n if j < 0 else j
			elif text.startswith('/*', i):
				j = text.find('*/', i + 2)
				i = n if j < 0 else j + 2
			elif c == '@' and text.startswith('"', i + 1):
				i += 2
				while i < n:
					if text[i] == '"':
						if text.startswith('"', i + 1):
							i += 2
							continue
						i += 1
						break
					found.add(text[i])
					i += 1
			elif c == '"' or c == "'":
				i += 1
				while i < n and text[i] != c and text[i] != '\n':
					if text[i] == '\\':
						i += 2
						continue
					found.add(text[i])
					i += 1
				i += 1
			else:
				i += 1
	return found


def font_chars():
	chars = set(chr(c) for c in range(32, 127))
	chars |= set(ch for ch in literal_chars() if ord(ch) > 126 and not 0xd800 <= ord(ch) <= 0xdfff)
	chars |= set(FONT_EXTRA) | {FONT_DEFAULT}
	return sorted(chars)


def box(w, h):
	"""Outline of a w x h box as rows of booleans."""
	return [[x in (0, w - 1) or y in (0, h - 1) for x in range(w)] for y in range(h)]


def sprite_font(size, chars):
	nw, ww, bh = max(3, size // 2), size, size
	line = size + size // 4
	# Texture: narrow box | gap | wide box | gap | empty cell.
	tw = nw + 1 + ww + 1 + ww
	rows = [[False] * tw for _ in range(bh)]
	for x0, w in ((0, nw), (nw + 1, ww)):
		for y, r in enumerate(box(w, bh)):
			for x, v in enumerate(r):
				rows[y][x0 + x] = v
	on, off = pixel((255, 255, 255, 255)), pixel((0, 0, 0, 0))
	pixels = b''.join(on if v else off for r in rows for v in r)
	narrow = (0, 0, nw, bh)
	wide = (nw + 1, 0, ww, bh)
	empty = (nw + 1 + ww + 1, 0, ww, bh)
	top = (line - bh) // 2
	bounds, crops, kerns = [], [], []
	for ch in chars:
		w = nw if ord(ch) < 128 else ww
		if ch in (' ', '\u3000'):
			b = (empty[0], 0, w, bh)
		else:
			b = narrow if ord(ch) < 128 else wide
		bounds.append(b)
		crops.append((1, top, w + 2, line))
		kerns.append((0.0, float(w + 2), 0.0))
	body = u7(1)
	body += u7(2) + texture_data(tw, bh, pixels)
	body += u7(3) + i32(len(bounds)) + b''.join(i32(*r) for r in bounds)
	body += u7(3) + i32(len(crops)) + b''.join(i32(*r) for r in crops)
	body += u7(5) + i32(len(chars)) + ''.join(chars).encode('utf-8')
	body += i32(line) + f32(0.0)
	body += u7(7) + i32(len(kerns)) + b''.join(f32(*k) for k in kerns)
	body += b'\x01' + FONT_DEFAULT.encode('utf-8')
	return xnb([R_SPRITEFONT, R_TEXTURE2D, R_LIST_RECT, R_RECT, R_LIST_CHAR, R_CHAR, R_LIST_VEC3, R_VEC3], body)


# ---------------------------------------------------------------------------------------------
# Sound: silent 16-bit mono PCM.
# ---------------------------------------------------------------------------------------------

def silent_sound(ms):
	rate = 22050
	samples = rate * ms // 1000
	header = struct.pack('<HHIIHHH', 1, 1, rate, rate * 2, 2, 16, 0)
	data = b'\x00\x00' * samples
	body = u7(1) + i32(len(header)) + header + i32(len(data)) + data + i32(0, 0, ms)
	return xnb([R_SOUND], body)


# ---------------------------------------------------------------------------------------------
# Models: one bone, one mesh, one part; VertexPositionNormalTexture, 16-bit indices, BasicEffect
# whose texture is an external reference. Faces wind clockwise seen from outside (XNA's front).
# ---------------------------------------------------------------------------------------------

FACES = [
	((1, 0, 0), (0, 0, -1), (0, 1, 0)),
	((-1, 0, 0), (0, 0, 1), (0, 1, 0)),
	((0, 1, 0), (1, 0, 0), (0, 0, -1)),
	((0, -1, 0), (1, 0, 0), (0, 0, 1)),
	((0, 0, 1), (1, 0, 0), (0, 1, 0)),
	((0, 0, -1), (-1, 0, 0), (0, 1, 0)),
]


def box_model(half, centred, tex_ref):
	cy = 0.0 if centred else half
	verts, idx = b'', []
	for k, (n, u, v) in enumerate(FACES):
		corners = [((-1, 1), (0, 0)), ((1, 1), (1, 0)), ((1, -1), (1, 1)), ((-1, -1), (0, 1))]
		for (su, sv), uv in corners:
			p = [half * (n[a] + su * u[a] + sv * v[a]) for a in range(3)]
			p[1] += cy
			verts += f32(*p) + f32(*n) + f32(*uv)
		b = 4 * k
		idx += [b, b + 1, b + 2, b, b + 2, b + 3]
	body = u7(1)
	body += struct.pack('<I', 1) + u7(2) + xstr('Root') + f32(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1)
	body += b'\x00' + struct.pack('<I', 0)  # no parent, no children
	body += i32(1)  # meshes
	body += u7(2) + xstr('Box') + b'\x01' + f32(0, cy, 0, half * math.sqrt(3)) + u7(0)
	body += i32(1)  # parts
	body += i32(0, 24, 0, 12) + u7(0) + u7(1) + u7(2) + u7(3)
	body += b'\x01' + u7(0)  # root bone, no tag
	# Shared resources: vertex buffer, index buffer, effect.
	decl = i32(32, 3) + i32(0, 2, 0, 0) + i32(12, 2, 3, 0) + i32(24, 1, 2, 0)
	body += u7(3) + decl + struct.pack('<I', 24) + verts
	ib = struct.pack('<%dH' % len(idx), *idx)
	body += u7(5) + b'\x01' + i32(len(ib)) + ib
	body += u7(6) + xstr(tex_ref) + f32(1, 1, 1) + f32(0, 0, 0) + f32(0, 0, 0) + f32(16.0, 1.0) + b'\x00'
	return xnb([R_MODEL, R_STRING, R_VB, R_VDECL, R_IB, R_BASICEFFECT], body, shared=3)


# ---------------------------------------------------------------------------------------------

WRITTEN = set()


def main():
	for folder, items in TEXTURES.items():
		if not items and folder in LISTED_FOLDERS:
			items = [(EMPTY_FOLDER_PLACEHOLDER, 32, 32)]
		for item in items:
			name, w, h = item[:3]
			colour = item[3] if len(item) > 3 else FOLDER_COLOUR[folder]
			write('texture/%s/%s' % (folder, name), solid_texture(w, h, colour))
	for item in SKY or [(EMPTY_FOLDER_PLACEHOLDER, 32)]:
		write('texture/sky/' + item[0], cube_texture(item[1], item[2] if len(item) > 2 else SKY_COLOUR))
	chars = font_chars()
	for name, size in FONTS:
		write('font/' + name, sprite_font(size, chars))
	for i, name in enumerate(MODELS):
		write('model/texture/' + name, solid_texture(16, 16, MODEL_COLOURS[i % len(MODEL_COLOURS)]))
		half = MODEL_HALF.get(name, MODEL_HALF_DEFAULT)
		write('model/' + name, box_model(half, name == 'sky', 'texture/' + name))
	for name, ms in SOUNDS:
		write('sound/' + name, silent_sound(ms))
	# Folders the code lists load every file in them: drop .xnb files this script no longer makes.
	for top in ('texture', 'font', 'model'):
		for path in glob.glob(os.path.join(DATA, top, '**', '*.xnb'), recursive=True):
			if os.path.normpath(path) not in WRITTEN:
				os.remove(path)
				print('removed', os.path.relpath(path, ROOT))
	print('wrote %d files (%d font characters)' % (len(WRITTEN), len(chars)))


if __name__ == '__main__':
	main()

#!/usr/bin/env python3
# Placeholder generator: stands in for the missing XACT audio project. Writes the settings file
# (sound.xgs), the sound banks (sound.xsb, bgm.xsb) and the wave banks (se.xwb, <track>.xwb) that
# AudioManager loads, in the layout MonoGame's AudioEngine, SoundBank and WaveBank read. Every wave
# is silent 16-bit mono PCM.
# Run from the repository root: python3 tools/placeholders/make_xact.py [output folder]

import os
import struct
import sys

OUT = sys.argv[1] if len(sys.argv) > 1 else os.path.join("data", "sound")

RATE = 22050
SE_SECONDS = 0.1
MUSIC_SECONDS = 0.25

# Category index = position here; sounds refer to categories by this index.
CATEGORIES = ["Global", "Default", "Music", "Destroy"]

# Sound-effect cue name -> category (AudioManager.Play).
SE_CUES = [
	("zako_destroy", "Destroy"),
	("small_destroy", "Destroy"),
	("middle_destroy", "Destroy"),
	("huge", "Destroy"),
	("boss_destroy", "Destroy"),
	("boss_middle", "Destroy"),
	("near", "Default"),
	("damage", "Default"),
	("mas_str_hit", "Default"),
	("mas_weak_hit", "Default"),
	("logo", "Default"),
	("menu_enter", "Default"),
	("menu_cancell", "Default"),
]

# Each name is the wave bank file, the wave bank's internal name and the cue in bgm.xsb.
TRACKS = ["title", "stage1", "stage2", "stage3", "stage4", "stage4final", "ending"]

VOLUME_0DB = 179	# byte that the readers decode to just under 0 dB (volume 0.993)
LOOP_FOREVER = 255


def silence(seconds):
	return bytes(int(RATE * seconds) * 2)


def name64(name):
	return name.encode("ascii").ljust(64, b"\0")


def write(name, data):
	with open(os.path.join(OUT, name), "wb") as f:
		f.write(data)


def xgs():
	# Header (77 bytes), then category records (10 bytes each), then category names.
	cats_offset = 77
	names_offset = cats_offset + 10 * len(CATEGORIES)
	head = b"XGSF" + struct.pack("<HHHIIB", 45, 42, 0, 0, 0, 1)
	# categories, variables, 2 unused, rpc curves, dsp presets, dsp parameters
	head += struct.pack("<7H", len(CATEGORIES), 0, 0, 0, 0, 0, 0)
	# category, variable, 4 unused, category names, variable names, rpc, unused, dsp offsets
	head += struct.pack("<11I", cats_offset, 0, 0, 0, 0, 0, names_offset, 0, 0, 0, 0)
	body = b""
	for c in CATEGORIES:
		flags = 2 | (1 if c == "Music" else 0)	# public, background music
		# max instances (255 = no limit), fade in, fade out, crossfade, parent, volume, flags
		body += struct.pack("<BHHBHBB", 255, 0, 0, 0, 0xFFFF, VOLUME_0DB, flags)
	body += b"".join(c.encode("ascii") + b"\0" for c in CATEGORIES)
	return head + body


def xsb(cues, banks):
	# cues: list of (name, sound bytes with offsets relative to the sound's own start).
	# All cues are simple cues (flags byte + sound offset).
	header_size = 74
	banks_offset = header_size
	names = b"".join(n.encode("ascii") + b"\0" for n, _ in cues)
	names_offset = banks_offset + 64 * len(banks)
	cues_offset = names_offset + len(names)
	sounds_offset = cues_offset + 5 * len(cues)
	cue_table = b""
	sounds = b""
	for _, sound in cues:
		at = sounds_offset + len(sounds)
		cue_table += struct.pack("<BI", 4, at)
		sounds += sound(at)
	head = b"SDBK" + struct.pack("<HHHIIB", 46, 43, 0, 0, 0, 1)
	# simple cues, complex cues, 2 unused, wave banks, sounds, cue name table length, unused
	head += struct.pack("<HHHHBHHH", len(cues), 0, 0, 0, len(banks), len(cues), len(names), 0)
	# simple cues, complex cues, cue names, 3 unused, wave bank names, 3 unused
	head += struct.pack("<10I", cues_offset, 0, names_offset, 0, 0, 0, banks_offset, 0, 0, 0)
	assert len(head) == header_size
	return head + b"".join(name64(b) for b in banks) + names + cue_table + sounds


def simple_sound(category, track, bank):
	def build(at):
		# flags, category, volume, pitch, priority, entry length, track, wave bank
		return struct.pack("<BHBhBHHB", 0, CATEGORIES.index(category), VOLUME_0DB, 0, 0, 12, track, bank)
	return build


def looping_sound(category, track, bank):
	def build(at):
		# A complex sound with one clip whose one event plays the wave and loops it forever.
		head = struct.pack("<BHBhBHB", 1, CATEGORIES.index(category), VOLUME_0DB, 0, 0, 0, 1)
		events_at = at + len(head) + 9
		# clip: volume, event list offset, filter flags, filter frequency
		clip = struct.pack("<BIHH", VOLUME_0DB, events_at, 0, 0)
		# event count; event: type 1 (play wave) at time 0, random offset; then two unused bytes,
		# track, wave bank, loop count, two unused values
		events = struct.pack("<BIH", 1, 1, 0)
		events += struct.pack("<BBHBBHH", 0, 0, track, bank, LOOP_FOREVER, 0, 0)
		return head + clip + events
	return build


def xwb(bank_name, waves):
	# Version 46 header: 'WBND', version, header version, five segments (offset, length):
	# bank data, entry metadata, seek tables, entry names, wave data.
	header_size = 52
	data_offset = header_size
	data_size = 4 + 4 + 64 + 12
	meta_offset = data_offset + data_size
	meta_size = 24 * len(waves)
	play_offset = meta_offset + meta_size
	meta = b""
	play = b""
	for w in waves:
		# format: codec 0 (PCM), channels, rate, block alignment
		fmt = 0 | (1 << 2) | (RATE << 5) | (2 << 23)
		# duration (samples), format, offset, length, loop start, loop length
		meta += struct.pack("<iiiiii", len(w) // 2, fmt, len(play), len(w), 0, 0)
		play += w
	head = b"WBND" + struct.pack("<ii", 46, 44)
	head += struct.pack("<10i", data_offset, data_size, meta_offset, meta_size, 0, 0, 0, 0, play_offset, len(play))
	# flags, entry count, name, metadata element size, name element size, alignment
	data = struct.pack("<ii", 0, len(waves)) + name64(bank_name) + struct.pack("<iii", 24, 64, 4)
	return head + data + meta + play


def main():
	os.makedirs(OUT, exist_ok=True)
	write("sound.xgs", xgs())
	se_cues = [(n, simple_sound(c, i, 0)) for i, (n, c) in enumerate(SE_CUES)]
	write("sound.xsb", xsb(se_cues, ["se"]))
	write("se.xwb", xwb("se", [silence(SE_SECONDS) for _ in SE_CUES]))
	bgm_cues = [(t, looping_sound("Music", 0, i)) for i, t in enumerate(TRACKS)]
	write("bgm.xsb", xsb(bgm_cues, TRACKS))
	for t in TRACKS:
		write(t + ".xwb", xwb(t, [silence(MUSIC_SECONDS)]))


main()

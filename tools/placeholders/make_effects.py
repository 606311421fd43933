#!/usr/bin/env python3
# Placeholder generator: stands in for the missing compiled shaders. Writes the effect .xnb files
# (laser, blur, blink, particle and bg/*) in the MGFX layout (version 10, OpenGL profile) that
# MonoGame's EffectReader and Effect read. Each shader is GLSL written here by hand; each effect
# declares every parameter, technique and pass the code names and draws plainly with its texture.
# Run from the repository root: python3 tools/placeholders/make_effects.py [output folder]

import os
import struct
import sys
import zlib

OUT = sys.argv[1] if len(sys.argv) > 1 else os.path.join("data", "effect")

# EffectParameterClass, EffectParameterType, VertexElementUsage, SamplerType values.
SCALAR, VECTOR, MATRIX, OBJECT = 0, 1, 2, 3
SINGLE, TEXTURE2D, TEXTURECUBE = 3, 7, 9
POSITION, COLOR, TEXCOORD, NORMAL, POINTSIZE = 0, 1, 2, 3, 10
SAMPLER2D, SAMPLERCUBE = 0, 1

# Parameter types: name -> (class, type, rows, columns).
TYPES = {
	"float": (SCALAR, SINGLE, 1, 1),
	"float2": (VECTOR, SINGLE, 1, 2),
	"float3": (VECTOR, SINGLE, 1, 3),
	"float4": (VECTOR, SINGLE, 1, 4),
	"float4x4": (MATRIX, SINGLE, 4, 4),
	"texture2D": (OBJECT, TEXTURE2D, 0, 0),
}

# Appended to every vertex shader: MonoGame sets posFixup to flip y when a render target is bound,
# and the depth goes from the 0..w range of the matrices to the -w..w range of OpenGL.
FIXUP = """	gl_Position.y = gl_Position.y * posFixup.y;
	gl_Position.xy += posFixup.zw * gl_Position.ww;
	gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
"""


class Shader:
	"""stage 'vs' or 'ps'; uniforms: parameter names packed into one vec4 array; attributes: (name,
	usage, index); sampler: (glsl type, name, parameter or None). A sampler with no parameter is left
	out of the MGFX sampler list (EffectPass.Apply would put the parameter's texture, null, in its
	slot), so it reads texture unit 0: whatever the code put in GraphicsDevice.Textures[0]."""

	def __init__(self, stage, body, uniforms=(), attributes=(), varyings=(), sampler=None):
		self.stage = stage
		self.body = body
		self.uniforms = list(uniforms)
		self.attributes = list(attributes)
		self.varyings = list(varyings)
		self.sampler = sampler


def s7(text):
	data = text.encode("utf-8")
	n = len(data)
	out = b""
	while n >= 0x80:
		out += bytes([(n & 0x7F) | 0x80])
		n >>= 7
	return out + bytes([n]) + data


def layout(shader, params):
	"""Offsets (in vec4 slots) of the shader's uniforms inside its constant buffer."""
	slots = []
	at = 0
	for name in shader.uniforms:
		slots.append((name, at))
		at += TYPES[params[name]][2] if TYPES[params[name]][0] == MATRIX else 1
	return slots, at


def glsl(asset, shader, params):
	array = shader.stage + "_uniforms_vec4"
	# The effect name keeps each shader's source, and so its hash, unique: MonoGame links one program
	# per pair of hashes and reads the attribute locations only into the shaders it linked first.
	lines = ["// %s" % asset]
	slots, count = layout(shader, params)
	if count:
		lines.append("uniform vec4 %s[%d];" % (array, count))
	for name, at in slots:
		kind = params[name]
		if kind == "float4x4":
			rows = ", ".join("%s[%d]" % (array, at + i) for i in range(4))
			lines.append("#define %s mat4(%s)" % (name, rows))
		else:
			lines.append("#define %s %s[%d]%s" % (name, array, at, {"float": ".x", "float2": ".xy", "float3": ".xyz", "float4": ""}[kind]))
	if shader.stage == "vs":
		lines.append("uniform vec4 posFixup;")
		for name, usage, index in shader.attributes:
			lines.append("attribute vec4 %s;" % name)
	if shader.sampler:
		lines.append("uniform %s %s;" % (shader.sampler[0], shader.sampler[1]))
	for name in shader.varyings:
		lines.append("varying vec4 %s;" % name)
	lines.append("")
	lines.append("void main()")
	lines.append("{")
	text = "\n".join(lines) + "\n" + shader.body
	if shader.stage == "vs":
		text += FIXUP
	return text + "}\n"


def effect(asset, params, shaders, techniques):
	"""Writes <asset>.xnb. params: [(name, type)]; shaders: [Shader]; techniques: [(name, [(pass, vs index, ps index)])]."""
	types = dict(params)
	index = {name: i for i, (name, kind) in enumerate(params)}
	body = b""

	# Constant buffers, one per shader that has uniforms.
	buffers = []
	for shader in shaders:
		slots, count = layout(shader, types)
		if count:
			entry = s7(shader.stage + "_uniforms_vec4") + struct.pack("<hi", count * 16, len(slots))
			for name, at in slots:
				entry += struct.pack("<iH", index[name], at * 16)
			buffers.append(entry)
	body += struct.pack("<i", len(buffers)) + b"".join(buffers)

	body += struct.pack("<i", len(shaders))
	buffer = 0
	for shader in shaders:
		code = glsl(asset, shader, types).encode("ascii")
		body += struct.pack("<?i", shader.stage == "vs", len(code)) + code
		if shader.sampler and shader.sampler[2]:
			kind = SAMPLERCUBE if shader.sampler[0] == "samplerCube" else SAMPLER2D
			# type, texture slot, sampler slot, no sampler state, name, parameter index
			body += struct.pack("<BBBB?", 1, kind, 0, 0, False) + s7(shader.sampler[1]) + struct.pack("<B", index[shader.sampler[2]])
		else:
			body += struct.pack("<B", 0)
		if layout(shader, types)[1]:
			body += struct.pack("<BB", 1, buffer)
			buffer += 1
		else:
			body += struct.pack("<B", 0)
		body += struct.pack("<B", len(shader.attributes))
		for name, usage, usage_index in shader.attributes:
			body += s7(name) + struct.pack("<BBh", usage, usage_index, 0)

	body += struct.pack("<i", len(params))
	for name, kind in params:
		cls, typ, rows, cols = TYPES[kind]
		# class, type, name, semantic, no annotations, rows, columns, no elements, no members
		body += struct.pack("<BB", cls, typ) + s7(name) + s7("") + struct.pack("<iBBii", 0, rows, cols, 0, 0)
		if typ == SINGLE:
			body += struct.pack("<%df" % (rows * cols), *([1.0] * (rows * cols) if kind == "float4" else [0.0] * (rows * cols)))

	body += struct.pack("<i", len(techniques))
	for name, passes in techniques:
		body += s7(name) + struct.pack("<ii", 0, len(passes))
		for pass_name, vs, ps in passes:
			# no annotations; no blend, depth-stencil or rasterizer state of its own
			body += s7(pass_name) + struct.pack("<iii???", 0, vs, ps, False, False, False)

	key = struct.unpack("<i", struct.pack("<I", zlib.crc32(body)))[0]
	mgfx = b"MGFX" + struct.pack("<BBi", 10, 0, key) + body + b"MGFX"
	write(asset, xnb(struct.pack("<i", len(mgfx)) + mgfx))


def xnb(content):
	reader = s7("Microsoft.Xna.Framework.Content.EffectReader, MonoGame.Framework")
	# one type reader (version 0), no shared resources, then the object with reader index 1
	data = b"\x01" + reader + struct.pack("<i", 0) + b"\x00" + b"\x01" + content
	return b"XNBd" + struct.pack("<BBi", 5, 0, 10 + len(data)) + data


def write(name, data):
	path = os.path.join(OUT, name + ".xnb")
	os.makedirs(os.path.dirname(path), exist_ok=True)
	with open(path, "wb") as f:
		f.write(data)


# Pixel shader shared by most effects: the texture in unit 0 times the interpolated colour.
def textured_ps(sampler=("sampler2D", "Texture", None)):
	return Shader("ps", """	gl_FragColor = texture2D(%s, vTexCoord.xy) * vColor;
""" % sampler[1], varyings=["vColor", "vTexCoord"], sampler=sampler)


# Vertex shader: position through one matrix, white colour, texture coordinate 0.
def matrix_vs(matrix):
	return Shader("vs", """	gl_Position = vec4(position.xyz, 1.0) * %s;
	vColor = vec4(1.0);
	vTexCoord = texCoord;
""" % matrix, uniforms=[matrix],
		attributes=[("position", POSITION, 0), ("texCoord", TEXCOORD, 0)], varyings=["vColor", "vTexCoord"])


# Vertex shader for VertexPositionColorTexture through one matrix.
def coloured_vs(matrix):
	return Shader("vs", """	gl_Position = vec4(position.xyz, 1.0) * %s;
	vColor = color;
	vTexCoord = texCoord;
""" % matrix, uniforms=[matrix],
		attributes=[("position", POSITION, 0), ("color", COLOR, 0), ("texCoord", TEXCOORD, 0)], varyings=["vColor", "vTexCoord"])


FOG = [("FogColor", "float3"), ("FogDist", "float")]

# Lasers: VertexPositionColorTexture in pixels of the 400x480 field, no matrix; texture in `tex`.
effect(
	"laser",
	[("tex", "texture2D")],
	[Shader("vs", """	gl_Position = vec4(position.x / 200.0 - 1.0, 1.0 - position.y / 240.0, 0.0, 1.0);
	vColor = color;
	vTexCoord = texCoord;
""", attributes=[("position", POSITION, 0), ("color", COLOR, 0), ("texCoord", TEXCOORD, 0)], varyings=["vColor", "vTexCoord"]),
		textured_ps(("sampler2D", "tex", "tex"))],
	[("Laser", [("Laser", 0, 1)])])

# Blur: a clip-space VertexPositionTexture quad over the texture in Textures[0]. The passes copy the
# texture; PassY tints it by Color. `size` (one texel) is declared for the code and not used.
clip_vs = Shader("vs", """	gl_Position = vec4(position.xyz, 1.0);
	vTexCoord = texCoord;
""", attributes=[("position", POSITION, 0), ("texCoord", TEXCOORD, 0)], varyings=["vTexCoord"])
copy_ps = Shader("ps", """	gl_FragColor = texture2D(Texture, vTexCoord.xy);
""", varyings=["vTexCoord"], sampler=("sampler2D", "Texture", None))
tint_ps = Shader("ps", """	gl_FragColor = clamp(texture2D(Texture, vTexCoord.xy) * Color, 0.0, 1.0);
""", uniforms=["Color"], varyings=["vTexCoord"], sampler=("sampler2D", "Texture", None))
blur_passes = [("PassX", 0, 1), ("PassY", 0, 2), ("Normal", 0, 1)]
effect(
	"blur",
	[("size", "float2"), ("Color", "float4")],
	[clip_vs, copy_ps, tint_ps],
	[("AlphaTeq", blur_passes), ("ColorTeq", blur_passes)])

# Blink: a SpriteBatch effect with a pixel shader only, so SpriteBatch's own vertex shader (and its
# varyings vFrontColor, vTexCoord0) stays bound. The vertex colour's RGB is added to the sprite, its
# alpha is the opacity; the sprite's colours are premultiplied by its alpha.
effect(
	"blink",
	[],
	[Shader("ps", """	vec4 c = texture2D(Texture, vTexCoord0.xy);
	c.rgb += vFrontColor.rgb * c.a;
	gl_FragColor = clamp(c, 0.0, 1.0) * vFrontColor.a;
""", varyings=["vFrontColor", "vTexCoord0"], sampler=("sampler2D", "Texture", None))],
	[("Blink", [("Blink", -1, 0)])])

# Particles: VertexPositionColorTexture through WorldViewProjection; texture in Textures[0]; one
# pass per ParticleMode.
effect(
	"particle",
	[("WorldViewProjection", "float4x4")],
	[coloured_vs("WorldViewProjection"), textured_ps()],
	[("Particle", [("Normal", 0, 1), ("ScreenPosition", 0, 1), ("BackGround", 0, 1)])])

# Sky: the sky model seen from its centre; its position is the cube-map direction. Translation is
# left out of View so the sky follows the camera, and the depth is put on the far plane so the
# model's size never matters.
effect(
	"bg/sky",
	FOG + [("View", "float4x4"), ("Projection", "float4x4"), ("Color", "float4")],
	[Shader("vs", """	vec4 view = vec4(position.xyz, 0.0) * View;
	gl_Position = vec4(view.xyz, 1.0) * Projection;
	gl_Position.z = gl_Position.w * 0.9999;
	vColor = Color;
	vTexCoord = vec4(position.xyz, 0.0);
""", uniforms=["View", "Projection", "Color"], attributes=[("position", POSITION, 0)], varyings=["vColor", "vTexCoord"]),
		Shader("ps", """	gl_FragColor = textureCube(Texture, vTexCoord.xyz) * vColor;
""", varyings=["vColor", "vTexCoord"], sampler=("samplerCube", "Texture", None))],
	[("Sky", [("Sky", 0, 1)])])

# Ground: VertexPositionTexture through ViewProjection.
effect(
	"bg/ground",
	FOG + [("ViewProjection", "float4x4")],
	[matrix_vs("ViewProjection"), textured_ps()],
	[("Ground", [("Ground", 0, 1)])])

# Billboards: stream 0 is the unit-square corner (TEXCOORD0), stream 1 one billboard per instance:
# centre (POSITION0), size (PSIZE0) and the rows of its 2x2 rotation (NORMAL0, NORMAL1). The corner
# offset is added in view space, through Projection alone.
effect(
	"bg/billboard",
	FOG + [("ViewProjection", "float4x4"), ("Projection", "float4x4")],
	[Shader("vs", """	vec2 local = (corner.xy - 0.5) * size.xy;
	vec2 offset = local.x * rotate0.xy + local.y * rotate1.xy;
	gl_Position = vec4(center.xyz, 1.0) * ViewProjection + vec4(offset, 0.0, 0.0) * Projection;
	vColor = vec4(1.0);
	vTexCoord = vec4(corner.x, 1.0 - corner.y, 0.0, 0.0);
""",
		uniforms=["ViewProjection", "Projection"],
		attributes=[("corner", TEXCOORD, 0), ("center", POSITION, 0), ("size", POINTSIZE, 0), ("rotate0", NORMAL, 0), ("rotate1", NORMAL, 1)],
		varyings=["vColor", "vTexCoord"]),
		textured_ps()],
	[("BillBoard", [("BillBoard", 0, 1)])])

# Instanced models: stream 0 the model part, stream 1 the world matrix per instance as TEXCOORD1-4
# (the columns of the matrix). The light is declared for the code and not used.
effect(
	"bg/textureInstance",
	FOG + [("ViewProjection", "float4x4"), ("LightDir", "float3"), ("LightColor", "float3")],
	[Shader("vs", """	vec4 p = vec4(position.xyz, 1.0);
	gl_Position = vec4(dot(p, world0), dot(p, world1), dot(p, world2), dot(p, world3)) * ViewProjection;
	vColor = vec4(1.0);
	vTexCoord = texCoord;
""", uniforms=["ViewProjection"],
		attributes=[("position", POSITION, 0), ("texCoord", TEXCOORD, 0), ("world0", TEXCOORD, 1), ("world1", TEXCOORD, 2), ("world2", TEXCOORD, 3), ("world3", TEXCOORD, 4)],
		varyings=["vColor", "vTexCoord"]),
		textured_ps()],
	[("Instance", [("Instance", 0, 1)])])

# Single models: the model part through WorldViewProjection; World and the light are not used.
effect(
	"bg/nonInstanced",
	FOG + [("World", "float4x4"), ("WorldViewProjection", "float4x4"), ("LightDir", "float3"), ("LightColor", "float3")],
	[matrix_vs("WorldViewProjection"), textured_ps()],
	[("NonInstanced", [("NonInstanced", 0, 1)])])

# Ground chips: VertexPositionNormalTexture through ViewProjection; light and eye are not used.
effect(
	"bg/groundChip",
	FOG + [("LightVector", "float3"), ("LightColor", "float3"), ("EyeVector", "float3"), ("ViewProjection", "float4x4")],
	[matrix_vs("ViewProjection"), textured_ps()],
	[("Chip", [("Chip", 0, 1)])])

// Stands in for the maker's particle library (Masa.ParticleEngine): particle kinds read from a
// plain .efprj file, effects and effect makers driven by scripts, particles drawn as textured quads.
//
// .efprj format (ours): one particle kind per line, "name texture [add|alpha]" (blend defaults to
// alpha); blank lines are skipped.
//
// Effect scripts (effect/, title_effect/, bgparticle/) run on an EffectEmitter: strings in them are
// particle kind names. Members:
//   emit kind count :at dx dy dz :area w h d :speed min max :vel vx vy vz :life min max
//        :size start end :color r g b :alpha start end
//     emits count particles of kind (nothing if the kind is disabled) at the effect's position
//     plus at, spread at random over the box w*h*d around that, moving at vel plus a random
//     direction (x-y plane in 2D modes, any direction in BackGround mode) at a speed in [min, max],
//     living a random number of frames in [min, max]; size and alpha go from start to end over
//     the life (defaults: life 30, size 16, colour 1 1 1, alpha 1 to 0).
//   end   the effect stops running (particles it made live on).
//   arg0 arg1 arg2   the arguments given to Set (0 when not given).
// Effect maker scripts (effectmaker/) run on a ScriptEffectMaker: strings in them are keys of
// ScriptEffectMaker.Table. Members: set key :at dx dy dz (Set of that effect at Position plus the
// offset), end (Update returns true from then on).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Masa.ScriptEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Masa.ParticleEngine
{
	public enum ParticleMode
	{
		Normal,
		ScreenPosition,
		BackGround,
	}

	public class PMI
	{
		public string Name;
		public Texture2D Texture;
		public BlendState Blend;
	}

	public class PMIData
	{
		public string Name;
		public string TextureName;
		public bool Additive;

		static readonly BlendState AddBlend = new BlendState()
		{
			ColorSourceBlend = Blend.One,
			AlphaSourceBlend = Blend.One,
			ColorDestinationBlend = Blend.One,
			AlphaDestinationBlend = Blend.One,
		};

		public PMI CreatePMI(Func<string, Texture2D> texture)
		{
			return new PMI() { Name = Name, Texture = texture(TextureName), Blend = Additive ? AddBlend : BlendState.AlphaBlend };
		}
	}

	public static class ParticleManagerInitializerManager
	{
		public static IEnumerable<PMIData> LoadPMIDatas(string path)
		{
			foreach (var line in File.ReadAllLines(path))
			{
				var s = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (s.Length == 0)
				{
					continue;
				}
				yield return new PMIData() { Name = s[0], TextureName = s[1], Additive = s.Length > 2 && s[2] == "add" };
			}
		}

		public static IEnumerable<PMI> LoadPMIFromFile(string path, Func<string, Texture2D> texture)
		{
			return LoadPMIDatas(path).Select(i => i.CreatePMI(texture));
		}
	}

	class Particle
	{
		public Vector3 Position;
		public Vector3 Velocity;
		public float Age;
		public float Life;
		public float Size0, Size1;
		public Vector3 Color;
		public float Alpha0, Alpha1;
	}

	public class ScriptEffectManager
	{
		internal readonly ScriptManager Script;
		readonly GraphicsDevice device;
		readonly Effect effect;
		readonly ParticleMode mode;
		readonly Matrix screen;
		internal readonly Random Random;
		readonly PMI[] kinds;
		internal readonly string[] KindNames;
		readonly bool[] enabled;
		readonly List<Particle>[] particles;
		readonly List<EffectEmitter> emitters = new List<EffectEmitter>();
		VertexPositionColorTexture[] vertices = new VertexPositionColorTexture[6 * 64];

		public Matrix Projection { get; set; }

		internal bool Is3D
		{
			get { return mode == ParticleMode.BackGround; }
		}

		public ScriptEffectManager(ScriptManager script, GraphicsDevice device, Effect effect, ParticleMode mode, float width, float height, PMI[] pmi, Random random)
			: this(script, device, effect, mode, pmi, random)
		{
			screen = Matrix.CreateOrthographicOffCenter(0, width, height, 0, -1, 1);
		}

		public ScriptEffectManager(ScriptManager script, GraphicsDevice device, Effect effect, ParticleMode mode, Matrix projection, Vector2 size, PMI[] pmi, Random random)
			: this(script, device, effect, mode, pmi, random)
		{
			Projection = projection;
		}

		ScriptEffectManager(ScriptManager script, GraphicsDevice device, Effect effect, ParticleMode mode, PMI[] pmi, Random random)
		{
			Script = script;
			this.device = device;
			this.effect = effect;
			this.mode = mode;
			Random = random;
			kinds = pmi;
			KindNames = pmi.Select(i => i.Name).ToArray();
			enabled = pmi.Select(i => true).ToArray();
			particles = pmi.Select(i => new List<Particle>()).ToArray();
		}

		public void LoadDirectoryScript(string dir)
		{
			Script.LoadFromDirectory(dir, typeof(EffectEmitter), KindNames);
		}

		public void SetParticleEnable(string name, bool enable)
		{
			enabled[Array.IndexOf(KindNames, name)] = enable;
		}

		public void SetAllParticleEnable(bool enable)
		{
			for (int i = 0; i < enabled.Length; i++)
			{
				enabled[i] = enable;
			}
		}

		public void Set(string key, Vector2 pos)
		{
			Set(key, new Vector3(pos, 0), 0, 0, 0);
		}

		public void Set(string key, Vector2 pos, float arg0, float arg1, float arg2)
		{
			Set(key, new Vector3(pos, 0), arg0, arg1, arg2);
		}

		public void Set(string key, Vector3 pos)
		{
			Set(key, pos, 0, 0, 0);
		}

		void Set(string key, Vector3 pos, float arg0, float arg1, float arg2)
		{
			var e = new EffectEmitter(this, pos, arg0, arg1, arg2);
			e.Runner = Script.GetScript(e, key);
			if (!e.Ended)
			{
				emitters.Add(e);
			}
		}

		internal void Emit(int kind, Particle p)
		{
			if (enabled[kind])
			{
				particles[kind].Add(p);
			}
		}

		public void ClearParticle()
		{
			emitters.Clear();
			foreach (var list in particles)
			{
				list.Clear();
			}
		}

		public void Update()
		{
			for (int i = 0; i < emitters.Count; i++)
			{
				emitters[i].Runner.Update();
			}
			emitters.RemoveAll(e => e.Ended);
			foreach (var list in particles)
			{
				foreach (var p in list)
				{
					p.Position += p.Velocity;
					p.Age++;
				}
				list.RemoveAll(p => p.Age >= p.Life);
			}
		}

		public void Draw()
		{
			Draw(screen, Vector3.UnitX, -Vector3.UnitY);
		}

		public void Draw(Matrix view)
		{
			var inv = Matrix.Invert(view);
			Draw(view * Projection, inv.Right, inv.Up);
		}

		void Draw(Matrix wvp, Vector3 right, Vector3 up)
		{
			var blend = device.BlendState;
			var depth = device.DepthStencilState;
			var raster = device.RasterizerState;
			device.DepthStencilState = Is3D ? DepthStencilState.DepthRead : DepthStencilState.None;
			device.RasterizerState = RasterizerState.CullNone;
			device.SamplerStates[0] = SamplerState.LinearClamp;
			effect.Parameters["WorldViewProjection"].SetValue(wvp);
			for (int k = 0; k < kinds.Length; k++)
			{
				var list = particles[k];
				if (!enabled[k] || list.Count == 0)
				{
					continue;
				}
				if (vertices.Length < list.Count * 6)
				{
					vertices = new VertexPositionColorTexture[list.Count * 6];
				}
				int n = 0;
				foreach (var p in list)
				{
					float t = p.Age / p.Life;
					float h = MathHelper.Lerp(p.Size0, p.Size1, t) / 2;
					float a = MathHelper.Lerp(p.Alpha0, p.Alpha1, t);
					var c = new Color(new Vector4(p.Color * a, a));
					var lt = new VertexPositionColorTexture(p.Position + (up - right) * h, c, new Vector2(0, 0));
					var rt = new VertexPositionColorTexture(p.Position + (up + right) * h, c, new Vector2(1, 0));
					var lb = new VertexPositionColorTexture(p.Position - (up + right) * h, c, new Vector2(0, 1));
					var rb = new VertexPositionColorTexture(p.Position - (up - right) * h, c, new Vector2(1, 1));
					vertices[n++] = lt;
					vertices[n++] = rt;
					vertices[n++] = lb;
					vertices[n++] = rt;
					vertices[n++] = rb;
					vertices[n++] = lb;
				}
				device.BlendState = kinds[k].Blend;
				device.Textures[0] = kinds[k].Texture;
				effect.CurrentTechnique.Passes[(int)mode].Apply();
				device.DrawUserPrimitives(PrimitiveType.TriangleList, vertices, 0, list.Count * 2);
			}
			device.BlendState = blend;
			device.DepthStencilState = depth;
			device.RasterizerState = raster;
		}
	}

	/// <summary>
	/// The target of an effect script: one running effect at one position.
	/// </summary>
	public class EffectEmitter
	{
		readonly ScriptEffectManager manager;
		readonly Vector3 position;
		internal ScriptRunner Runner;
		internal bool Ended;

		[ScriptMember("arg0")]
		public float Arg0 { get; private set; }
		[ScriptMember("arg1")]
		public float Arg1 { get; private set; }
		[ScriptMember("arg2")]
		public float Arg2 { get; private set; }

		internal EffectEmitter(ScriptEffectManager manager, Vector3 position, float arg0, float arg1, float arg2)
		{
			this.manager = manager;
			this.position = position;
			Arg0 = arg0;
			Arg1 = arg1;
			Arg2 = arg2;
		}

		[ScriptMember("end")]
		void End()
		{
			Ended = true;
		}

		[ScriptMember("emit",
			OptionName = new string[] { "at", "area", "speed", "vel", "life", "size", "color", "alpha" },
			OptionArgNum = new int[] { 3, 3, 2, 3, 2, 2, 3, 2 })]
		void Emit(float kind, float count,
			float x, float y, float z,
			float w, float h, float d,
			float speed0, float speed1,
			float vx, float vy, float vz,
			float life0, float life1,
			float size0, float size1,
			float r, float g, float b,
			float alpha0, float alpha1)
		{
			for (int i = 0; i < (int)count; i++)
			{
				var p = new Particle();
				p.Position = position + new Vector3(Or(x, 0), Or(y, 0), Or(z, 0)) + new Vector3(Or(w, 0) * Rand(-0.5f, 0.5f), Or(h, 0) * Rand(-0.5f, 0.5f), Or(d, 0) * Rand(-0.5f, 0.5f));
				p.Velocity = new Vector3(Or(vx, 0), Or(vy, 0), Or(vz, 0)) + RandomDirection() * Rand(Or(speed0, 0), Or(speed1, 0));
				p.Life = (float)Math.Round(Rand(Or(life0, 30), Or(life1, 30)));
				p.Size0 = Or(size0, 16);
				p.Size1 = Or(size1, p.Size0);
				p.Color = new Vector3(Or(r, 1), Or(g, 1), Or(b, 1));
				p.Alpha0 = Or(alpha0, 1);
				p.Alpha1 = Or(alpha1, 0);
				manager.Emit((int)kind, p);
			}
		}

		static float Or(float v, float def)
		{
			return float.IsNaN(v) ? def : v;
		}

		float Rand(float min, float max)
		{
			return min + (float)manager.Random.NextDouble() * (max - min);
		}

		Vector3 RandomDirection()
		{
			float a = Rand(0, MathHelper.TwoPi);
			if (!manager.Is3D)
			{
				return new Vector3((float)Math.Cos(a), (float)Math.Sin(a), 0);
			}
			float z = Rand(-1, 1);
			float s = (float)Math.Sqrt(1 - z * z);
			return new Vector3(s * (float)Math.Cos(a), s * (float)Math.Sin(a), z);
		}
	}

	/// <summary>
	/// Runs an effect maker script that keeps setting effects at Position.
	/// </summary>
	public class ScriptEffectMaker
	{
		public static string[] Table;

		public Vector3 Position { get; set; }

		readonly ScriptEffectManager manager;
		readonly ScriptRunner runner;
		bool ended;

		public ScriptEffectMaker(ScriptEffectManager manager, string key, Vector3 pos)
		{
			this.manager = manager;
			Position = pos;
			runner = manager.Script.GetScript(this, key);
		}

		/// <summary>
		/// Returns true once the maker is finished (its script called end).
		/// </summary>
		public bool Update()
		{
			runner.Update();
			return !ended;
		}

		[ScriptMember("set", OptionName = new string[] { "at" }, OptionArgNum = new int[] { 3 })]
		void Set(float key, float dx, float dy, float dz)
		{
			var at = float.IsNaN(dx) ? Vector3.Zero : new Vector3(dx, dy, dz);
			manager.Set(Table[(int)key], Position + at);
		}

		[ScriptMember("end")]
		void End()
		{
			ended = true;
		}
	}
}

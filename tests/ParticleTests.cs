/*
 * Runs the effect scripts under data/script through a ScriptEffectManager that has no graphics,
 * and counts live particles by reading its non-public "particles" field through reflection. One
 * test checks that a "bomb" emits particles which survive one update and are all gone within 61
 * updates. The other checks that disabled particle kinds are skipped and that enabling one kind
 * again lets the bomb emit.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Masa.ParticleEngine;
using Masa.ScriptEngine;
using Microsoft.Xna.Framework;
using Xunit;

namespace Tests
{
	public class ParticleTests
	{
		/// <summary>
		/// The tests need the shipped script data to be present under the test binaries' directory.
		/// </summary>
		static readonly string ScriptDir = Path.Combine(AppContext.BaseDirectory, "data", "script");

		// As GameEffectManager.InitScriptEffect sets it up, with the shipped data; no drawing, so no
		// device, effect or textures.
		static ScriptEffectManager MakeGameEffects()
		{
			var sm = new ScriptManager(ScriptDir + "/");
			var datas = ParticleManagerInitializerManager.LoadPMIDatas(Path.Combine(ScriptDir, "efprj.efprj"))
				.Select(i => i.CreatePMI(s => null)).ToArray();
			// Random is seeded with 0 so that emission repeats from run to run.
			var manager = new ScriptEffectManager(sm, null, null, ParticleMode.Normal, 400, 480, datas, new Random(0));
			manager.LoadDirectoryScript("effect");
			return manager;
		}

		static int Count(ScriptEffectManager manager)
		{
			// The field holds an array of lists, and the count is the sum of the entries across
			// all of them.
			var lists = (IList[])typeof(ScriptEffectManager).GetField("particles", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
			return lists.Sum(l => l.Count);
		}

		[Fact]
		public void BombEmitsParticlesThatAreRemovedAfterTheirLife()
		{
			var manager = MakeGameEffects();
			manager.Set("bomb", new Vector2(200, 240));
			int emitted = Count(manager);
			Assert.True(emitted > 0);
			manager.Update();
			// The first update after emission removes none of the particles.
			Assert.Equal(emitted, Count(manager));
			// The first update plus these 60 make 61 in all, and every bomb particle must have
			// expired by then.
			for (int i = 0; i < 60; i++)
			{
				manager.Update();
			}
			Assert.Equal(0, Count(manager));
		}

		[Fact]
		public void DisabledKindsAreNotEmitted()
		{
			var manager = MakeGameEffects();
			manager.SetAllParticleEnable(false);
			manager.Set("bomb", new Vector2(200, 240));
			Assert.Equal(0, Count(manager));
			// Enabling "orange" alone is enough for the bomb to emit something.
			manager.SetParticleEnable("orange", true);
			manager.Set("bomb", new Vector2(200, 240));
			Assert.True(Count(manager) > 0);
		}
	}
}

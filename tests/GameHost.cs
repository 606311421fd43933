using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework.Input;
using ObdaDor.Onryo;
using ObdaDor.Onryo.Engine;
using ObdaDor.Onryo.Engine.Status;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	// Runs the real Game (under Xvfb in CI) a frame at a time, as fast as it can, on a thread of its own, where its GL
	// context lives. Keys are held by putting them in MonoGame's keyboard list, as SDL's key events do.
	public sealed class GameHost : IDisposable
	{
		readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
		readonly List<Keys> keys;
		readonly MethodInfo threadingRun = typeof(Keyboard).Assembly.GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
		public Game Game;

		public GameHost()
		{
			new Thread(() => { foreach (var a in work.GetConsumingEnumerable()) a(); }) { IsBackground = true }.Start();
			Do(() =>
			{
				Environment.CurrentDirectory = AppContext.BaseDirectory;
				_.Logger = new Logger();
				Game = new Game();
				Game.RunOneFrame();
				// Xvfb has no window manager to give the window focus.
				var platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game);
				platform.GetType().GetProperty("IsActive").SetValue(platform, true);
			});
			keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		}

		public void Do(Action a)
		{
			ExceptionDispatchInfo error = null;
			using (var done = new ManualResetEventSlim())
			{
				work.Add(() =>
				{
					try { a(); }
					catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
					done.Set();
				});
				done.Wait();
			}
			error?.Throw();
		}

		// Runs frames with the given keys held until cond holds; false if it never did.
		public bool RunUntil(Func<bool> cond, int maxFrames, params Keys[] held)
		{
			bool met = false;
			Do(() =>
			{
				keys.Clear();
				keys.AddRange(held);
				for (int i = 0; i < maxFrames && !(met = cond()); i++)
				{
					// One Update and one Draw a call, without waiting for the frame's time.
					Game.IsFixedTimeStep = false;
					Game.Tick();
					// Runs the GL work the loading thread queued for this thread, as MonoGame's loop does.
					threadingRun.Invoke(null, null);
				}
				keys.Clear();
			});
			return met;
		}

		// Data loads in the background (twice): frames run until the title is up and loading is over.
		Dictionary<FieldInfo, object> booted;

		public bool Boot()
		{
			var watch = System.Diagnostics.Stopwatch.StartNew();
			var flags = BindingFlags.Instance | BindingFlags.NonPublic;
			var loader = typeof(Game).GetField("loader", flags);
			var loading = typeof(Game).GetField("cancell", flags);
			while (!RunUntil(() => loader.GetValue(Game) == null && loading.GetValue(Game) == null && _.Engine.Title != null, 10))
			{
				if (watch.Elapsed.TotalSeconds > 120) return false;
				Thread.Sleep(20);
			}
			// Tests outside this collection put their own objects in the globals: the game's are
			// put back.
			var globals = typeof(_).GetFields(BindingFlags.Static | BindingFlags.Public).Where(f => !f.IsInitOnly);
			booted = booted ?? globals.ToDictionary(f => f, f => f.GetValue(null));
			foreach (var g in booted) g.Key.SetValue(null, g.Value);
			_.STG = _.Engine.STG;
			_.Title = _.Engine.Title;
			// The title may come back with the windows of the last game's start on top.
			for (int i = 0; i < 30 && !(Top is MainTitle); i++) Press(Keys.X);
			return Top is MainTitle;
		}

		// Runs frames until no screen transition is running.
		public bool Settle()
		{
			var shifter = typeof(GameEngine).GetField("Shifter", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			return RunUntil(() => shifter.GetValue(_.Engine) == null, 600);
		}

		// The window on top of the title's window stack.
		public object Top
		{
			get
			{
				var windows = (System.Collections.IEnumerable)typeof(TitleEngine).GetField("SubWindow", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_.Title);
				return windows.Cast<object>().Last();
			}
		}

		// Moves the title menu's cursor to index and chooses it.
		public void Choose(int index)
		{
			var field = typeof(TitleEngine).GetField("mainIndex", BindingFlags.Instance | BindingFlags.NonPublic);
			for (int i = 0; i < 7 && (int)field.GetValue(_.Title) != index; i++)
			{
				Press((int)field.GetValue(_.Title) < index ? Keys.Down : Keys.Up);
			}
			Press(Keys.Z);
		}

		public void Frames(int n, params Keys[] held)
		{
			int i = 0;
			RunUntil(() => i++ >= n, n + 1, held);
		}

		// A key pressed for one frame, with a few frames free of keys around it (a window ignores
		// keys for its first frames).
		public void Press(Keys key)
		{
			Frames(5);
			Frames(1, key);
			Frames(5);
		}

		// The game is left as it is: disposing it would close the sound device that the tests after
		// this collection still use.
		public void Dispose()
		{
			work.CompleteAdding();
		}
	}

	[CollectionDefinition("Game")]
	public class GameCollection : ICollectionFixture<GameHost>
	{
	}
}

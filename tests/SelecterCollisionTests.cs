using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Config;
using Masa.Util;
using Masa.Util.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ObdaDor.Onryo;
using ObdaDor.Onryo.Chara;
using ObdaDor.Onryo.Engine;
using Xunit;

namespace Tests
{
	public class SelecterCollisionTests
	{
		// Keyboard only, as the game sets it up.
		static InputManager MakeInput()
		{
			var config = new ConfigManager();
			config.SetDefault();
			var input = new InputManager(null, ActiveDevice.Keyboard, config.LeverDead);
			input.PadConfig = config.GetPadConfig();
			input.KeyConfig = config.GetKeyboardConfig();
			return input;
		}

		// One press of key: a frame with it down, then one with it up.
		static void Press(InputManager input, SelecterBase s, Keys key)
		{
			input.Update(new KeyboardState(key));
			s.Update();
			input.Update(new KeyboardState());
			s.Update();
		}

		// Holds key for the given frames; lists "frame:Index" for each frame Update reported a move.
		static string Hold(InputManager input, SelecterBase s, Keys key, int frames, Func<string> extra = null)
		{
			var moves = "";
			for (int f = 1; f <= frames; f++)
			{
				input.Update(new KeyboardState(key));
				if (s.Update()) moves += f + ":" + (extra == null ? s.Index.ToString() : extra()) + " ";
			}
			input.Update(new KeyboardState());
			return moves.Trim();
		}

		[Fact]
		public void ConfigOptionWritesConfigOnEachMoveAndRepeatsWhileHeld()
		{
			_.Input = MakeInput();
			_.Config = new ConfigManager();
			_.Config.SetDefault();
			_.Config.ShowHitRect = false;
			// Only Title.Input is read by the option selecters; the title screen itself is not built.
			_.Title = (TitleEngine)RuntimeHelpers.GetUninitializedObject(typeof(TitleEngine));
			// As ConfigWindow builds it: labels for true, false.
			var option = (SelecterBase)Activator.CreateInstance(
				typeof(TitleEngine).Assembly.GetType("ObdaDor.Onryo.Engine.Status.BoolOptionSelecter"),
				"当たり判定表示", new[] { "あり", "なし" }, "ShowHitRect");
			Assert.Equal(1, option.Index);
			// Right from the last wraps to the first; with no separate delay it repeats every 30 frames.
			Assert.Equal("1:True 31:False 61:True", Hold(_.Input, option, Keys.Right, 61, () => _.Config.ShowHitRect.ToString()));
			Assert.Equal("1:False", Hold(_.Input, option, Keys.Left, 10, () => _.Config.ShowHitRect.ToString()));
		}

		[Fact]
		public void LinearSelecterWrapsBothWaysAndRepeatsAfterDelay()
		{
			var input = MakeInput();
			// As ConfigWindow's main list: repeat 15, delay 30, up/down.
			var s = new LinearSelecter(input.ControlState, 3, 15, 30, SelectDirection.Portrait);
			Press(input, s, Keys.Up);
			Assert.Equal(2, s.Index);
			Press(input, s, Keys.Left);
			Assert.Equal(2, s.Index);
			Assert.Equal("1:0 31:1 46:2 61:0", Hold(input, s, Keys.Down, 61));
		}

		[Fact]
		public void PlaneSelecterMovesInRowsAndColumnsOfTheGrid()
		{
			var input = MakeInput();
			// As AchievementWindow: 10 items, 4 a row (rows 0-3, 4-7, 8-9).
			var s = new PlaneSelecter(input.ControlState, 10, 15, 30, 4, SelectDirection.Horizontal);
			var path = "";
			foreach (var key in new[] { Keys.Left, Keys.Up, Keys.Left, Keys.Left, Keys.Down, Keys.Right, Keys.Down })
			{
				Press(input, s, key);
				path += s.Index + " ";
			}
			Assert.Equal("3 7 6 5 9 8 0", path.Trim());
		}

		[Fact]
		public void ItemSelecterReadsItsItemsOnceAndSelectsWithTheCursor()
		{
			var input = MakeInput();
			int reads = 0;
			string chosen = null;
			// As PracticeWindow: a lazy list of (label, action), left/right.
			var items = new[] { "a", "b", "c" }.Select(n => { reads++; return new Tuple<string, Action>(n, () => chosen = n); });
			var s = new ItemSelecter<string, Action>(input.ControlState, items, 15, 30, SelectDirection.Horizontal);
			Press(input, s, Keys.Left);
			s.SelectedItem.Item2();
			Assert.Equal("c", chosen);
			Assert.Equal("a- b- c+", string.Join(" ", s.EnumrateKeys().Select(k => k.Item + (k.Selected ? "+" : "-"))));
			Assert.Equal(3, reads);
		}

		class Body : CharaBase
		{
			public Body(float x, float y)
			{
				Existance = true;
				Position = new Vector2(x, y);
				Update();
			}

			public Body Circle(float r)
			{
				SetCircle(r);
				return this;
			}

			public Body Rect(float w, float h)
			{
				SetRect(w, h);
				return this;
			}

			public Vector2 HitPointOn(CharaBase target)
			{
				return GetHitPoint(target);
			}
		}

		// The hit test gives the same answer in either order.
		static bool Hits(CharaBase a, CharaBase b)
		{
			bool r = a.CheckHit(b);
			Assert.Equal(r, b.CheckHit(a));
			return r;
		}

		[Fact]
		public void CircleHitsCirclesAndRectsInEitherOrder()
		{
			var ship = new Body(0, 0).Circle(3);
			Assert.True(Hits(ship, new Body(6, 0).Circle(4)));
			Assert.False(Hits(ship, new Body(8, 0).Circle(4)));
			// A 20 x 10 rect centred at (12, 0): its left edge is at x = 2.
			var rect = new Body(12, 0).Rect(20, 10);
			Assert.True(Hits(ship, rect));
			Assert.Equal(new Vector2(2, 0), ship.HitPointOn(rect));
			Assert.False(Hits(ship, new Body(14, 0).Rect(20, 10)));
			// Corner at (2.5, 2.5): within the circle's box, outside the circle.
			Assert.False(Hits(ship, new Body(12.5f, 7.5f).Rect(20, 10)));
		}

		[Fact]
		public void CircleHitsTheLaserChainOnlyOnItsCountedPoints()
		{
			var ship = new Body(30, 20).Circle(3);
			// As Laser.Set: circles of the laser's width on the first `length` points.
			var pts = new[] { new Vector2(0, 20), new Vector2(10, 20), new Vector2(20, 20), new Vector2(30, 20) };
			var laser = new Body(0, 0);
			laser.Collision.SetAsChainCircle(4, pts, 3);
			Assert.False(Hits(ship, laser));
			Assert.True(Hits(new Body(20, 14).Circle(3), laser));
			// As Laser.Update: the points move in place, then the chain is updated.
			for (int i = 0; i < 3; i++)
			{
				pts[i] += new Vector2(5, 0);
			}
			laser.Collision.SetChainCirclePosition(pts, 3);
			Assert.True(Hits(ship, laser));
		}
	}
}

// Stands in for the maker's Masa.Util library (math helpers, text centring, list helpers and the
// menu cursors), written from how the game calls it.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Masa.Util.Input;

namespace Masa.Util
{
	public static class MathUtil
	{
		public static bool IsNan(this float f)
		{
			return float.IsNaN(f);
		}

		public static bool IsNan(double d)
		{
			return double.IsNaN(d);
		}

		public static float ValueOr0(this float f)
		{
			return float.IsNaN(f) ? 0 : f;
		}

		public static Vector2 GetVector(float length, float angle)
		{
			return new Vector2(length * Cos(angle), length * Sin(angle));
		}

		public static float Angle(Vector2 v)
		{
			return Atan2(v.Y, v.X);
		}

		public static float Atan2(float y, float x)
		{
			return (float)System.Math.Atan2(y, x);
		}

		public static float Sin(this float a)
		{
			return (float)System.Math.Sin(a);
		}

		public static float Cos(this float a)
		{
			return (float)System.Math.Cos(a);
		}

		// target - current, wrapped to (-pi, pi]
		public static float GetAngleDistance(float target, float current)
		{
			double x = (System.Math.PI - (target - current)) % (2 * System.Math.PI);
			if (x < 0)
			{
				x += 2 * System.Math.PI;
			}
			return (float)(System.Math.PI - x);
		}

		// (X = angle, Y = length)
		public static Vector2 ToPolar(Vector2 v)
		{
			return new Vector2(Angle(v), v.Length());
		}

		public static int PositiveMod(int a, int n)
		{
			return ((a % n) + n) % n;
		}

		public static float Vibrate(float t, float period, float amp)
		{
			return amp * (float)System.Math.Sin(2 * System.Math.PI * t / period);
		}

		// Box-Muller: two draws
		public static double NextNormal(Random rand, double mean, double sd)
		{
			double u1 = 1 - rand.NextDouble();
			double u2 = rand.NextDouble();
			return mean + sd * System.Math.Sqrt(-2 * System.Math.Log(u1)) * System.Math.Cos(2 * System.Math.PI * u2);
		}

		// one draw, in [0, max), bunched towards 0 for a > 1
		public static float NextDistorted(Random rand, float max, float a)
		{
			return max * (float)System.Math.Pow(rand.NextDouble(), a);
		}

		// one draw, 1 or -1
		public static float NextPN(Random rand)
		{
			return rand.Next(2) * 2 - 1;
		}

		public static float Pow(float x, int n)
		{
			return (float)System.Math.Pow(x, n);
		}
	}

	public static class GraphicUtil
	{
		public static void DrawStringCenter(SpriteBatch sprite, SpriteFont font, string text, Vector2 center, Color color)
		{
			sprite.DrawString(font, text, center - font.MeasureString(text) / 2, color);
		}
	}

	public static class Utility
	{
		// Calls f on each element; removes those for which f returns false.
		public static void ForAllWithRemove<T>(this LinkedList<T> list, Func<T, bool> f)
		{
			var node = list.First;
			while (node != null)
			{
				var next = node.Next;
				if (!f(node.Value))
				{
					list.Remove(node);
				}
				node = next;
			}
		}

		public static void ForAll<T>(this IEnumerable<T> items, Action<T> f)
		{
			foreach (var i in items)
			{
				f(i);
			}
		}

		// per channel, saturating (the int constructor clamps to 255)
		public static Color Add(this Color a, Color b)
		{
			return new Color(a.R + b.R, a.G + b.G, a.B + b.B, a.A + b.A);
		}
	}

	// Horizontal and Landscape: left/right; Vertical and Portrait: up/down.
	public enum SelectDirection
	{
		Horizontal,
		Vertical,
		Landscape = Horizontal,
		Portrait = Vertical,
	}

	public abstract class SelecterBase
	{
		protected ControlState control;
		protected int repeat, repeatDelay;
		protected SelectDirection direction;

		public int Index { get; set; }

		protected SelecterBase(ControlState control, int repeat, int repeatDelay, SelectDirection direction)
		{
			this.control = control;
			this.repeat = repeat;
			this.repeatDelay = repeatDelay;
			this.direction = direction;
		}

		public abstract bool Update();

		// A button moves the cursor when just pushed, then while held: repeatDelay frames after
		// the push and every repeat frames after that (PushTime is 1 on the push frame).
		bool Fires(bool justPush, int pushTime)
		{
			return justPush || (pushTime > repeatDelay && (pushTime - 1 - repeatDelay) % repeat == 0);
		}

		// -1, 0 or 1 along left/right (horizontal) or up/down
		protected int Step(bool horizontal)
		{
			if (horizontal)
			{
				return (Fires(control.Right.JustPush, control.Right.PushTime) ? 1 : 0) - (Fires(control.Left.JustPush, control.Left.PushTime) ? 1 : 0);
			}
			return (Fires(control.Down.JustPush, control.Down.PushTime) ? 1 : 0) - (Fires(control.Up.JustPush, control.Up.PushTime) ? 1 : 0);
		}

		// moves Index in [0, count), wrapping; true when it changed
		protected bool MoveLinear(int count)
		{
			int old = Index;
			Index = MathUtil.PositiveMod(Index + Step(direction == SelectDirection.Horizontal), count);
			return Index != old;
		}
	}

	public class LinearSelecter : SelecterBase
	{
		int count;

		public LinearSelecter(ControlState input, int count, int repeat, SelectDirection direction = SelectDirection.Vertical)
			: this(input, count, repeat, repeat, direction)
		{
		}

		public LinearSelecter(ControlState input, int count, int repeat, int repeatDelay, SelectDirection direction = SelectDirection.Vertical)
			: base(input, repeat, repeatDelay, direction)
		{
			this.count = count;
		}

		public override bool Update()
		{
			return MoveLinear(count);
		}
	}

	// A grid, lineLength items a line (Horizontal: a line is a row, left/right moves within it).
	// Moves wrap within the line and within the column.
	public class PlaneSelecter : SelecterBase
	{
		int count, lineLength;

		public PlaneSelecter(ControlState input, int count, int repeat, int repeatDelay, int lineLength, SelectDirection direction)
			: base(input, repeat, repeatDelay, direction)
		{
			this.count = count;
			this.lineLength = lineLength;
		}

		public override bool Update()
		{
			int old = Index;
			bool horizontal = direction == SelectDirection.Horizontal;
			int along = Step(horizontal);
			int across = Step(!horizontal);
			int line = Index / lineLength;
			int pos = Index % lineLength;
			if (along != 0)
			{
				int start = line * lineLength;
				pos = MathUtil.PositiveMod(pos + along, System.Math.Min(lineLength, count - start));
			}
			if (across != 0)
			{
				int lines = (count - pos + lineLength - 1) / lineLength;
				line = MathUtil.PositiveMod(line + across, lines);
			}
			Index = line * lineLength + pos;
			return Index != old;
		}
	}

	public class SelecterItem<T>
	{
		public T Item;
		public bool Selected;

		public SelecterItem(T item, bool selected)
		{
			Item = item;
			Selected = selected;
		}
	}

	public class ItemSelecter<TKey, TValue> : SelecterBase
	{
		Tuple<TKey, TValue>[] items;

		public ItemSelecter(ControlState input, IEnumerable<Tuple<TKey, TValue>> items, int repeat, int repeatDelay, SelectDirection direction)
			: base(input, repeat, repeatDelay, direction)
		{
			this.items = items.ToArray();
		}

		public int OptionCount
		{
			get { return items.Length; }
		}

		public Tuple<TKey, TValue> SelectedItem
		{
			get { return items[Index]; }
		}

		public override bool Update()
		{
			return MoveLinear(items.Length);
		}

		public IEnumerable<SelecterItem<TKey>> EnumrateKeys()
		{
			return items.Select((t, i) => new SelecterItem<TKey>(t.Item1, i == Index));
		}

		public IEnumerable<SelecterItem<TValue>> EnumrateValues()
		{
			return items.Select((t, i) => new SelecterItem<TValue>(t.Item2, i == Index));
		}
	}
}

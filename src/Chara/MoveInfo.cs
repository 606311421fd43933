/*
 * Turns a displacement into a per-frame velocity profile. Process speeds up for AccelTime calls,
 * holds speed, then slows for AccelTime calls. Over TotalTime calls the returned velocities add up
 * to the target displacement.
 */
using System;
using Microsoft.Xna.Framework;

namespace ObdaDor.Onryo.Chara
{
	/// <summary>
	/// オプションの動きを処理するクラス
	/// </summary>
	class MoveInfo
	{
		static readonly int DefaultCount = int.MaxValue;
		int Count = DefaultCount;   // なるべく動かないように．
		public void Set(Vector2 to, int tTime, int aTime)
		{
			Count = 0;
			if (tTime < aTime * 2)
			{
				throw new Exception("移動時間と加速時間の関係が不正");
			}
			vel = Vector2.Zero;
			// The velocities add up to accel × aTime × (tTime − aTime), so this division makes the
			// sum equal to. For example, to (0, 100) with tTime 10 and aTime 5 gives accel (0, 4).
			accel = to / ((tTime - aTime) * aTime);
			TotalTime = tTime;
			AccelTime = aTime;
		}

		public void Clear()
		{
			Count = DefaultCount;
			TotalTime = 0;
			vel = Vector2.Zero;
		}

		int AccelTime;
		int TotalTime;

		Vector2 accel;
		Vector2 vel;

		public bool IsMoving()
		{
			return Count < TotalTime;
		}

		public Vector2 Process()
		{
			++Count;

			if (Count <= AccelTime)
			{
				vel += accel;
			}
			else if (Count > TotalTime - AccelTime)
			{
				vel -= accel;
			}

			return vel;
		}
	}
}

/*
 * A pickup that stays still for its first 30 updates and then homes on Engine.Ship, with a speed
 * that drops every update and a constant downward pull added. Set must be called on each reuse,
 * because it resets the counter, position, velocity and speed that Update and Draw read.
 */
using Masa.Util;

namespace ObdaDor.Onryo.Chara
{
	/// <summary>
	/// アイテム
	/// </summary>
	public class Item : CharaBase
	{
		/// <summary>
		/// 初期スピード
		/// </summary>
		float Speed;
		/// <summary>
		/// 最大スピード
		/// </summary>
		static readonly float MaxSpeed = 4.5f;
		/// <summary>
		/// ホーミング解除までの時間
		/// </summary>
		static readonly float HomingTime = 120;
		/// <summary>
		/// 減速値
		/// </summary>
		static readonly float DecSpeed;

		/// <summary>
		/// 重力
		/// </summary>
		static readonly float G = 1.6f;
		/// <summary>
		/// 採点用ゲージ
		/// </summary>
		public float Gauge;
		/// <summary>
		/// 色
		/// </summary>
		static readonly Microsoft.Xna.Framework.Color color = Microsoft.Xna.Framework.Color.White * 0.5f;
		int count;

		static Item()
		{
			// This runs in the static constructor so both source values are already set: 4.5 / 120
			// = 0.0375, so Speed falls to about zero after 120 moving updates.
			DecSpeed = MaxSpeed / HomingTime;
		}

		public Item()
		{
			SetCircle(24);
			SetTexture(@_.Texture.Chara["icon"]);
		}

		/// <summary>
		/// 配置時の設定
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public void Set(float x, float y)
		{
			Set();
			count = 0;
			Position.X = x;
			Position.Y = y;
			Velocity.X = 0;
			Velocity.Y = 0;
			Speed = MaxSpeed;
			if (@_.Difficulty == Difficulty.Extreme)
			{
				// Extreme gives a larger Rank of 0.006 against 0.0025, while Gauge is the same
				// either way.
				Rank = 0.006f;
				Gauge = -0.05f;
			}
			else
			{
				Rank = 0.0025f;
				Gauge = -0.05f;
			}
		}

		/// <summary>
		/// ホーミング処理
		/// </summary>
		void Homing()
		{
			var angle = GetAngle(Engine.Ship);
			Velocity.X = MathUtil.Cos(angle) * Speed;
			Velocity.Y = MathUtil.Sin(angle) * Speed + G;
		}

		public override void Update()
		{
			count++;
			if (count > 30)
			{
				// Once Speed is no longer positive, Homing is skipped and the last Velocity keeps
				// carrying the item.
				Speed -= DecSpeed;
				if (Speed > 0)
				{
					Homing();
				}
				Position += Velocity;
			}
			base.Update();
		}

		public override void Draw()
		{
			float alpha = 1;
			if (count < 30)
			{
				// This gives about 2.43 at count 0 and falls to 1 at count 30.
				alpha = (float)System.Math.Pow(1.03f, 30 - count);
			}
			Texture.Draw(Position, color, float.NaN, alpha);
		}
	}
}

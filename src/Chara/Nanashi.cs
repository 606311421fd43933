/*
 * Player ship whose strong attack is a homing option rather than fired shots. Entering strong mode
 * summons the option above the ship, and leaving that mode or taking a hit sends it away. Life
 * drains by the option's cost on every frame it is out. Weak fire is a seven-shot fan, and the
 * bomb hooks do nothing. The constructor sets life, rank and near-attack tuning by difficulty and
 * adds the option to the engine's shot collection. The ray is updated each frame and drawn between
 * ship and option while the option is visible.
 */
using System;
using Masa.Util;
using Microsoft.Xna.Framework;
using ObdaDor.Onryo.Engine;

namespace ObdaDor.Onryo.Chara
{
	/// <summary>
	/// 自機「ナナシ」のクラスです．
	/// </summary>
	public class Nanashi : Ship
	{
		NanashiOption Option;
		AttackState lastAttackState;

		int count;

		public Nanashi()
		{
			Texture = new AnimeTexture(@_.Texture.Ship["nanashi"]);

			if (@_.Difficulty == Difficulty.Extreme)
			{
				// A hit takes LifeDecDamage × LifeMax life: 1/(5/2) = 0.4 costs 40 of 100, and 1/7
				// below costs about 14.3.
				LifeDecDamage = 1.0 / (5.0 / 2.0);
			}
			else
			{
				LifeDecDamage = 1.0 / 7.0;
			}
			LifeDecBomb = LifeDecDamage;
			// With LifeMax 100 the cap is 0.01/100/50 = 2e-6 per unit of life. The per-frame step
			// is 1/2400 of that, so at steady life RankRate reaches the cap after 2400 frames.
			RankIncMaxRate = 0.01f / LifeMax / 50;
			RankIncRateRate = RankIncMaxRate / 2400;

			if (@_.Difficulty == Difficulty.Extreme)
			{
				FireTimeWeak = 6;
				RankDecDamage = 0.9f;
				RankDecBomb = RankDecDamage;
			}
			else
			{
				FireTimeWeak = 9;
				RankDecDamage = 0.4f;
				RankDecBomb = RankDecDamage;
			}

			SpeedHigh = 4.2f;
			SpeedSlow = 1.9f;
			FireTimeStrong = 1;

			FireSustain = 10;

			NearAttackRange = 132;
			NearAttackTime = 150;
			NearPower = 150;
			NearCost = 4;
			NearRank = 1;

			Option = new NanashiOption();
			Engine.Shots.AddShot(Option);

			ray = new NanashiRay();
		}

		public override void Update()
		{
			base.Update();
			Option.Update();
			ray.Update();
		}

		public override void Draw()
		{
			Option.Draw();
			base.Draw();
		}

		NanashiRay ray;

		public void DrawRay()
		{
			if (Option.State != OptionState.Hidden)
			{
				ray.Draw(Position, Option.Position);
			}
		}

		protected override void FireStrong()
		{
			// 強射撃なし
		}

		protected override void ShotProcess()
		{
			base.ShotProcess();

			// Both checks compare against the previous frame's state, so the option only appears
			// on the frame strong mode starts and only leaves on the frame it ends.
			if (AttackState == AttackState.Strong && lastAttackState != AttackState)
			{
				Option.Appear(Position);
			}

			if (lastAttackState == AttackState.Strong && AttackState != lastAttackState)
			{
				Option.Disappear();
			}

			lastAttackState = AttackState;

			// Runs once per frame from ShotProcess, so Cost is a per-frame drain, e.g. 0.009 × 60
			// = 0.54 life per second of 60 frames.
			if (Option.State != OptionState.Hidden)
			{
				Life -= Option.Cost;
				count++;
			}
		}

		protected override void Damage()
		{
			// Resetting to Wait makes the next Strong frame count as a fresh transition, so the
			// option comes back after revival.
			lastAttackState = AttackState.Wait;
			Option.Disappear();
			base.Damage();
		}

		protected override void FireWeak()
		{
			for (int i = -3; i <= 3; i++)
			{
				// Shots for i from −3 to 3 give seven shots spread 0.0654 rad apart around
				// straight up (−π/2), spanning about ±0.196 rad.
				@_.Engine.STG.Shots.Set(Position.X, Position.Y, ShotType.N_Weak, (float)(-Math.PI / 2.0 + 0.06544985f * i));
			}
		}

		protected override void BeginBombChara()
		{
		}

		protected override void BeginBomb()
		{
		}

		protected override void Bomb()
		{
		}
	}
}

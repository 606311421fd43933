/*
 * Michizane ship: its constructor sets difficulty-dependent life, rank and firing values on top of
 * the base Ship, and its overrides supply the firing patterns and the bomb. The bomb's work
 * happens in BeginBombChara, while Bomb itself does nothing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ObdaDor.Onryo.Engine;

namespace ObdaDor.Onryo.Chara
{
	/// <summary>
	/// 道真機体
	/// </summary>
	public class Michizane : Ship
	{
		public Michizane() : base()
		{
			this.Texture = new AnimeTexture(@_.Texture.Ship["michizane"]);

			if (@_.Difficulty == Difficulty.Extreme)
			{
				this.LifeDecDamage = 1.0 / 1.2f;
				this.LifeDecBomb = 1.0 / 3.0;
			}
			else
			{
				this.LifeDecDamage = 2.0 / 7.0;
				this.LifeDecBomb = 1.0 / 9.0;
			}

			// LifeMax must already be set by the base constructor, since both rank rates scale
			// inversely with it; the second rate is the first divided by 2100.
			this.RankIncMaxRate = 0.01f / this.LifeMax / 45;
			this.RankIncRateRate = this.RankIncMaxRate / 2100;

			if (@_.Difficulty == Difficulty.Extreme)
			{
				this.FireTimeWeak = 12;
				this.RankDecBomb = 0.9;
				this.RankDecDamage = 0.9;
			}
			else
			{
				this.FireTimeWeak = 20;
				this.RankDecBomb = 0.25;
				this.RankDecDamage = 0.6;
			}

			this.SpeedHigh = 5.5f;
			this.SpeedSlow = 2f;

			this.FireTimeStrong = 2;

			this.FireSustain = 10;
			this.NearAttackRange = 160;
			this.NearAttackTime = 90;
			this.NearPower = 230;
			this.NearCost = 3;
			this.NearRank = 1.2f;
		}

		protected override void Bomb()
		{
		}

		const float BombPower = 50f;
		const float BombRank = -0.5f;

		protected override void BeginBombChara()
		{
			this.Engine.Bullets.ConvertAllBullet();
			this.Engine.Laser.ConvertAllBullet();
			this.PlaySound(SoundEffect.HitNear);

			foreach (var enemy in this.Engine.Enemys.ActiveAllEnemy())
			{
				// Bomb power and rank shrink by the enemy's BombDefence: a defence of 0.5 gives 50
				// * 0.5 = 25 power and -0.5 * 0.5 = -0.25 rank.
				enemy.NearAttacked(BombPower * (1f - enemy.BombDefence), BombRank * (1f - enemy.BombDefence));
			}

			this.SetNearAvailable();
			this.BombCount = 1;

			this.SetNonHitTime(5);
		}

		protected override void NearAttack()
		{
			base.NearAttack();
			foreach (var enemy in this.NearEnemy)
			{
				// After the base behaviour runs, one Z_Near shot is placed at each enemy in
				// NearEnemy.
				this.Engine.Shots.Set(enemy.Position.X, enemy.Position.Y, ShotType.Z_Near);
			}
		}

		protected override void FireStrong()
		{
			this.Engine.Shots.Set(this.Position.X + @_.Random.Next(-16, 16), this.Position.Y, ShotType.Z_Strong, -(float)Math.PI / 2);
		}

		protected override void FireWeak()
		{
			@_.Engine.STG.Shots.Set(this.Position.X, this.Position.Y, ShotType.Z_Weak, -(float)Math.PI / 2);
			// The side shots start 4 units left and right of centre and are turned by -π/24 and
			// +π/24 (7.5 degrees) from the centre shot's -π/2.
			@_.Engine.STG.Shots.Set(this.Position.X - 4.0f, this.Position.Y, ShotType.Z_Weak, -(float)Math.PI / 2 - (float)Math.PI / 24);
			@_.Engine.STG.Shots.Set(this.Position.X + 4.0f, this.Position.Y, ShotType.Z_Weak, -(float)Math.PI / 2 + (float)Math.PI / 24);
		}
	}
}

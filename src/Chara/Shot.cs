/*
 * Player projectiles reused from a pool. Set resets every per-shot field, then fills power, cost,
 * rank, size, speed and behaviour from the shot type. Update removes shots that leave the window,
 * runs the type's per-frame action, then moves by Velocity. Hit runs the type's hit action, plays
 * effects and sound, and removes the shot unless it pierces. Some types chain: a Masakado strong
 * shot spawns a stationary piercing burst on hit.
 */
using System;
using Masa.Util;
using Microsoft.Xna.Framework;
using ObdaDor.Onryo.Engine;

namespace ObdaDor.Onryo.Chara
{
	/// <summary>
	/// 自機の弾を扱います．見た目的に弾と呼ばないだけで，弾の派生クラスです．
	/// </summary>
	public class Shot : CharaBase
	{
		/// <summary>
		/// 体力ゲージの消費量．
		/// </summary>
		public float Cost;

		/// <summary>
		/// 本来の自機の攻撃ダメージ．
		/// </summary>
		public float Power;

		/// <summary>
		/// 弾が近接スペル中の自機から発射されたものならtrue．
		/// </summary>
		public bool IsBomb { get; private set; }

		/// <summary>
		/// 発射された弾の種類．
		/// </summary>
		private ShotType Type;

		/// <summary>
		/// 趣味用の演出領域．
		/// </summary>
		protected Action UpdateAction;

		/// <summary>
		/// 趣味用のヒット演出領域．
		/// </summary>
		protected Action HitAction;

		/// <summary>
		/// よくわからないもの
		/// </summary>
		private float Value;

		/// <summary>
		/// 弾の属性を指定する列挙型
		/// </summary>
		public ShotAttribute Attribute;


		private string particleName;

		private SoundEffect sound;

		public override void Update()
		{
			if (CheckOverWindow())
			{
				Extinct();
			}

			if (UpdateAction != null)
			{
				UpdateAction();
			}

			Position.X += Velocity.X;
			Position.Y += Velocity.Y;

			base.Update();
		}

		/// <summary>
		/// 与えられた情報を元に弾を設定します．
		/// </summary>
		/// <param name="x">座標</param>
		/// <param name="y">座標</param>
		/// <param name="type">弾の種類</param>
		/// <param name="ang">いじられる速度の角度</param>
		public void Set(float x, float y, ShotType type, float ang)
		{
			float angVel;
			// Everything a previous use could have set is cleared here first, since instances are
			// reused and a type case only sets what it needs.
			HitAction = null;
			UpdateAction = null;
			Type = type;
			Existance = true;
			Position.X = x;
			Position.Y = y;
			Velocity.X = 0;
			Velocity.Y = 0;
			Scale = 1.0f;

			Value = 0;
			particleName = null;
			Attribute = ShotAttribute.Normal;
			sound = SoundEffect.No;
			IsBomb = false;

			switch (Type)
			{
				// 機体「マサカド」影響弾群
				case ShotType.M_Weak:
					Power = 1.1f;
					SetTexture(@_.Texture.Ship["wshot"]);
					angVel = 8.0f;
					Velocity = MathUtil.GetVector(angVel, ang);
					Cost = 0.010f;
					Rank = 0.0015f;
					SetCircle(4);
					particleName = "masw";
					sound = SoundEffect.HitMasakadoWeak;
					break;
				case ShotType.M_Strong:
					// This type ignores ang and always flies straight up at 5.5 per frame.
					Power = 12.0f;
					SetCircle(12);
					SetTexture(@_.Texture.Ship["sshot"]);
					Velocity.Y = -5.5f;
					Cost = 0.30f;
					Rank = 0.05f;
					HitAction = MasakadoShotStrHit;
					sound = SoundEffect.HitMasakadoStrong;
					break;
				case ShotType.M_Strong_N:
					// A stationary piercing area of radius 48 that MasakadoShotStrNapUpdate
					// removes after 15 updates; it reads no angle, so the NaN passed by
					// MasakadoShotStrHit is never used.
					Power = 0.05f * 32 / 3f;
					SetCircle(48);
					Texture = null;
					Engine.MakeEffect("mass", Position);
					Velocity.Y = 0.0f;
					Cost = 0.0f;
					Rank = 0.0026666666f;
					Attribute = ShotAttribute.Pierce;
					UpdateAction = MasakadoShotStrNapUpdate;
					break;
				case ShotType.M_Bom:
					Power = 2.67f;
					Cost = 0.00f;
					Rank = -0.0025f;
					SetCircle(1);
					Scale = Radius / 120;
					SetTexture(@_.Texture.Ship["sbom1"]);
					UpdateAction = MasakadoBomStrUpdate;
					// The radius grows by Value each frame while Value drops 0.12. Starting at
					// 7.2, it peaks near 213 after 60 frames and falls below zero after about 120,
					// when the bomb is extinguished.
					Value = 0.06f * 120;
					Attribute = ShotAttribute.Pierce | ShotAttribute.AntiBullet;
					IsBomb = true;
					break;

				// 機体「ナナシ」影響弾群
				case ShotType.N_Weak:
					Power = 1;
					SetTexture(@_.Texture.Ship["nwshot"]);
					angVel = 10.0f;
					Velocity = MathUtil.GetVector(angVel, ang);
					Cost = 0.006f;
					Rank = 0.0009f;
					SetCircle(4);
					particleName = "nanw";
					sound = SoundEffect.HitNanashiWeak;
					break;

				// 機体「ミチザネ」影響弾群
				case ShotType.Z_Weak:
					Power = 1.7f;
					SetTexture(@_.Texture.Ship["zwshot"]);
					angVel = 12.0f;
					Velocity = MathUtil.GetVector(angVel, ang);
					Cost = 0.04f;
					Rank = 0.0012f;
					SetCircle(7);
					particleName = "zanw";
					sound = SoundEffect.HitNanashiWeak;
					// Piercing keeps the shot alive through enemies, and each hit cuts its power
					// to 0.8 of the previous value.
					Attribute = ShotAttribute.Pierce | ShotAttribute.Once;
					HitAction = MichizaneShotWeakHit;
					break;
				case ShotType.Z_Strong:
					SetTexture(@_.Texture.Ship["zsshot"]);
					angVel = 10;
					Velocity = MathUtil.GetVector(angVel, ang);
					if (@_.Difficulty == Difficulty.Extreme)
					{
						Power = 2.6f;
						Cost = 0.05f;
						Rank = 0.01f;
					}
					else
					{
						Power = 1.8f;
						Cost = 0.025f;
						Rank = 0.005f;
					}
					SetCircle(4);
					particleName = "zans";
					sound = SoundEffect.HitNanashiStrong;
					break;

				// その他
				case ShotType.Z_Near:
					Power = 0.0f;
					SetCircle(1);
					Texture = null;
					Velocity.Y = 0.0f;
					Cost = 0.0f;
					Rank = -0.30f;
					particleName = "mass";
					sound = SoundEffect.HitMasakadoStrong;

					UpdateAction = () =>
					{
						// Value starts at 0, so the shot is removed on its third update.
						Value++;
						if (Value > 2)
						{
							Existance = false;
						}
					};
					break;
			}
			// Syncs the collision shape with the new position before the first Update.
			Collision.Position = Position;
		}

		/// <summary>
		/// ショットが敵に衝突したときに実行されます．
		/// </summary>
		/// <param name="target">衝突した敵キャラ</param>
		public virtual void Hit(CharaBase target)
		{
			if (HitAction != null)
			{
				HitAction();
			}

			Vector2 eff = GetHitPoint(target);
			if (particleName != null)
			{
				Engine.MakeEffect(particleName, eff);
			}
			Engine.MakeEffect("general_hit", eff);
			@_.Audio.Play(sound);
			// Without the Pierce flag a shot is spent on its first hit.
			if ((Attribute & ShotAttribute.Pierce) == 0)
			{
				Existance = false;
			}
		}

		// メソッド化して読みやすさ改善
		private void MasakadoShotStrHit()
		{
			Engine.Shots.Set(Position.X, Position.Y, ShotType.M_Strong_N, float.NaN);
		}

		// メソッド化して読みやすさ改善
		private void MichizaneShotWeakHit()
		{
			Power *= 0.8f;
		}

		// メソッド化して読みやすさ改善
		private void MasakadoShotStrNapUpdate()
		{
			Value++;
			if (Value == 15)
			{
				Existance = false;
			}
		}

		// メソッド化して読みやすさ改善
		private void MasakadoBomStrUpdate()
		{
			Value -= 0.12f;
			SetCircle(Radius + Value);
			Scale = Radius / 120;
			if (Radius < 0)
			{
				Extinct();
			}
		}

		protected override void Extinct()
		{
			base.Extinct();
			Existance = false;
		}
	}
}

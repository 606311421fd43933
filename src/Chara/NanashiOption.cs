/*
 * Homing strong attack for the Nanashi ship, kept as a shot that the ship shows and hides. On each
 * visible frame Update re-picks a target when the current one is gone or off screen. Homing then
 * flies it 8 units per frame toward that target, or back to its rest spot above the ship. Once
 * within a step it snaps and bobs, and after AttackWaitTime settled frames it switches to Attack.
 * The State setter makes Existance true only in Attack, and Hit plays effects and a throttled
 * sound.
 */
using ObdaDor.Onryo.Engine;
using Masa.Util;
using Microsoft.Xna.Framework;
using System;

namespace ObdaDor.Onryo.Chara
{
	class NanashiOption : Shot
	{
		OptionState state;
		internal OptionState State
		{
			get
			{
				return state;
			}
			private set
			{
				state = value;
				// Every state change goes through this setter, so Existance follows State: true
				// only while attacking.
				if (state == OptionState.Attack)
				{
					Existance = true;
				}
				else
				{
					Existance = false;
				}
			}
		}

		Vector2 ParentPosition
		{
			get
			{
				return Engine.Ship.Position;
			}
		}

		readonly Vector2 DefaultPosition = new Vector2(0, -45);

		readonly float MaxSpeed = 8;
		/// <summary>
		/// The square of MaxSpeed, compared against LengthSquared so Homing snaps once the target
		/// is within one 8-unit step and needs no square root.
		/// </summary>
		readonly float MaxSpeedPow2 = 64;

		readonly int AttackWaitTime;

		int count;

		readonly int HitSoundTime = 10;
		int HitTimeCount;

		int AttackWaitCount;

		EnemyBase TargetEnemy;

		AnimeTexture shadowTexture;

		public NanashiOption()
		{
			Texture = new AnimeTexture(@_.Texture.Ship["nanashi"]);
			shadowTexture = new AnimeTexture(@_.Texture.Ship["nanashi_shadow"]);
			SetCircle(12);
			State = OptionState.Hidden;
			if (@_.Difficulty == Difficulty.Extreme)
			{
				AttackWaitTime = 6;
				Rank = 0.004f;
				Power = 1.45f;
				Cost = 0.015f;
			}
			else
			{
				AttackWaitTime = 10;
				Rank = 0.002f;
				Power = 1;
				Cost = 0.009f;
			}
		}

		public void Appear(Vector2 pos)
		{
			Position = pos + DefaultPosition;
			State = OptionState.Wait;
		}

		public void Disappear()
		{
			State = OptionState.Hidden;
			Existance = false;
			TargetEnemy = null;
		}

		public override void Hit(CharaBase target)
		{
			Engine.MakeEffect("general_hit", Position);
			Engine.MakeEffect("nans", Position);
			++HitTimeCount;

			// HitTimeCount starts at 0 on each retarget, so the sound plays on hits 1, 11, 21 and
			// so on against one target.
			if (HitTimeCount % HitSoundTime == 1)
			{
				@_.Audio.Play(SoundEffect.HitNanashiStrong);
			}
		}

		private void GetEnemy() 
		{
			EnemyBase setEnemy = null;
			float minDistance = float.MaxValue;
			double maxLife = 0;

			// The boss wins whenever it exists and can be targeted. Otherwise enemies off window
			// or not targetable are skipped.
			if (Engine.Enemys.IsBossExist && Engine.Enemys.Boss.TargetEnable)
			{
				// ボスを優先
				setEnemy = Engine.Enemys.Boss;
			}
			else
			{
				// 最大体力が最も大きく，その中で最も近い敵
				foreach (Enemy enemy in Engine.Enemys.ActiveItem())
				{
					if (enemy.CheckOverWindow() || !enemy.TargetEnable)
					{
						continue;
					}

					// maxLife starts at 0 and minDistance at float.MaxValue. An enemy with MaxLife
					// 0 can still be chosen through the tie branch when no larger MaxLife has been
					// seen.
					if (maxLife < enemy.MaxLife)
					{
						maxLife = enemy.MaxLife;
						setEnemy = enemy;
						minDistance = (Position - enemy.Position).LengthSquared();
					}
					else if (maxLife == enemy.MaxLife)
					{
						float distance = (Position - enemy.Position).LengthSquared();
						if (distance < minDistance)
						{
							minDistance = distance;
							setEnemy = enemy;
						}
					}
				}
			}

			if (setEnemy != null)
			{
				// Whether or not a target is found the option returns to Wait; with a target it
				// must settle again for AttackWaitTime frames before attacking.
				AttackWaitCount = AttackWaitTime;
				TargetEnemy = setEnemy;
				State = OptionState.Wait;
			}
			else
			{
				TargetEnemy = null;
				State = OptionState.Wait;
			}
		}

		private void Homing()
		{
			Vector2 targetPos;
			if (TargetEnemy == null)
			{
				// 自機位置へ
				targetPos = ParentPosition + DefaultPosition;
			}
			else
			{
				// ターゲットへ
				targetPos = TargetEnemy.Position;
			}

			// Within one step the option snaps to the target plus a bob from count. Otherwise
			// count is zeroed and the option moves a full MaxSpeed step along the normalised
			// direction.
			if ((targetPos - Position).LengthSquared() <= MaxSpeedPow2)
			{
				count++;
				Position = targetPos + new Vector2(0, MathUtil.Vibrate(count, 90, 3));
				// With AttackWaitTime 10, Attack starts on the tenth settled frame. Later frames
				// skip this block, since State is no longer Wait, until GetEnemy resets to Wait.
				if (State == OptionState.Wait && TargetEnemy != null)
				{
					if (AttackWaitCount > 0)
					{
						AttackWaitCount--;
						if (AttackWaitCount <= 0)
						{
							State = OptionState.Attack;
						}
					}

					if (AttackWaitCount <= 0)
					{
						BeginAttack();
					}
				}
			}
			else
			{
				count = 0;
				Position += Vector2.Normalize(targetPos - Position) * MaxSpeed;
			}
		}

		private void BeginAttack()
		{
			AttackWaitCount = AttackWaitTime;
		}

		private void UpdateTarget()
		{
			if (TargetEnemy == null
				|| !TargetEnemy.Existance
				|| TargetEnemy.CheckOverWindow())
			{
				GetEnemy();
				HitTimeCount = 0;
			}
		}

		public override void Update()
		{
			base.Update();
			// A hidden option skips targeting and movement and is forced out of existence each
			// frame.
			if (State == OptionState.Hidden)
			{
				Existance = false;
				return;
			}

			UpdateTarget();
			Homing();
			Position += new Vector2(0, MathUtil.Vibrate(count, 40, 0.1f));
		}

		/// <summary>
		/// Returning false means Shot.Update never extinguishes the option for leaving the screen.
		/// </summary>
		public override bool CheckOverWindow()
		{
			return false;
		}

		public override void Draw()
		{
			if (State != OptionState.Hidden)
			{
				Color color = Color.Gray;
				if (State == OptionState.Attack)
				{
					color *= 0.8f;
				}
				if (State == OptionState.Wait)
				{
					color *= 0.3f;
				}

				Texture.Draw(Position, color);

				if (State == OptionState.Attack)
				{
					// Over each 50-frame cycle of count the white multiplier falls from 4 toward
					// 0.08 and the last argument rises from −1 to 3.9. count only stays growing
					// while the option holds position.
					shadowTexture.Draw(Position, Color.White * (4 - (count % 50) / 12.5f), 0, (count % 50) / 10.0f - 1);
				}
			}
		}
	}
}

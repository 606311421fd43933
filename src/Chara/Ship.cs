/*
 * Base class for a player ship. Each frame Update moves it from input, rebuilds the list of
 * enemies in near-attack range, and runs firing, near attack and bomb. During the death countdown
 * it plays that countdown instead. It then picks up items and spirits. CheckDamage is a separate
 * per-frame step that counts down invulnerability or applies one hit. AfterProcess samples, clamps
 * and checks life before updating rank. Life is the shared resource: shots, near attacks, bombs
 * and hits spend it, items and spirits add to it, and rank grows from it. Subclasses supply the
 * tuning fields and the weak, strong and bomb actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Masa.Util;
using Masa.Util.Input;
using Microsoft.Xna.Framework;
using ObdaDor.Onryo.Engine;

namespace ObdaDor.Onryo.Chara
{
	/// <summary>
	/// 自機の基本クラスです．
	/// </summary>
	public abstract class Ship : CharaBase
	{

		/// <summary>
		/// A sample every 10 frames into 60 slots keeps 600 frames of life history.
		/// </summary>
		private const int GaugeGetTime = 10;
		private const int GaugeGetLength = 60;

		/// <summary>
		/// Frames left in the death sequence; while above zero Update runs DeadAction instead of
		/// movement and attacks.
		/// </summary>
		private int DeadCount;
		/// <summary>
		/// Invulnerable frames left, counted down in CheckDamage rather than in Update.
		/// </summary>
		private int NonHit = 0;

		int Count;


		/// <summary>
		/// 自機の最大体力．
		/// </summary>
		public readonly double LifeMax = 100;

		/// <summary>
		/// スコアへ加算される，ゲージに対する倍率．
		/// </summary>
		/// <remarks>
		/// 10000だと10000点/ゲージ．
		/// </remarks>
		private readonly double ScoreRate = 10000;

		/// <summary>
		/// 現在の体力．
		/// </summary>
		public double Life;

		/// <summary>
		/// 自機の，現在の体力に対する順位の変化比率．
		///　0から現在の体力に対する順位の上昇限度までで変化する．
		/// </summary>
		public double RankRate { get; private set; }

		/// <summary>
		/// 自機が得られる順位の最低値．この値からランクは変化する．
		/// </summary>
		private double RankMinimam;

		/// <summary>
		/// 自機の攻撃処理に関する状態．
		/// </summary>
		protected AttackState AttackState { get; private set; }

		/// <summary>
		/// 次の発射までの残り時間．
		/// </summary>
		private int FireCount;

		/// <summary>
		/// 自動連射中である状態を継続する時間．
		/// </summary>
		protected int FireSustain = 10;
		private int FireSustainCount;

		/// <summary>
		/// 低速移動・強攻撃へ切り替わるまでの押下時間．
		/// </summary>
		protected int FireChangeCount = 10;

		/// <summary>
		/// 自動連射中の弱攻撃が有効である時間．
		/// </summary>
		protected int FireTimeWeak;

		/// <summary>
		/// 自動連射中の強攻撃が有効である時間．
		/// </summary>
		protected int FireTimeStrong;

		/// <summary>
		/// ボスが出現中の場合，1フレームで増加できる順位の比率．
		/// </summary>
		protected double RankBossLimitRate = 0.5;

		/// <summary>
		/// 近接スペルの有効範囲．
		/// </summary>
		protected int NearAttackRange;

		/// <summary>
		/// 近接スペルの無敵，攻撃時間．
		/// </summary>
		protected int NearAttackTime;

		/// <summary>
		/// 近接スペルの体力コスト．
		/// </summary>
		protected double NearCost;

		/// <summary>
		/// 近接スペルで与える，敵のHPへのダメージ．
		/// </summary>
		protected double NearPower;

		/// <summary>
		/// 近接スペルで与える，敵のランクへの暗算値．
		/// </summary>
		protected double NearRank;

		/// <summary>
		/// 近接スペルの残り時間．
		/// </summary>
		int NearCount;

		/// <summary>
		/// ボムの残り時間．
		/// </summary>
		protected int BombCount;
		private Action BombUpdate;

		/// <summary>
		/// 撃ち返しを封じる距離．これより近くで倒した敵は撃ち返しません．
		/// </summary>
		public readonly float RevengeSeal = 140f;

		/// <summary>
		/// 近接スペルを行える敵のリストです．
		/// </summary>
		protected List<EnemyBase> NearEnemy;

		/// <summary>
		/// 自機の高速移動時の移動速度．
		/// </summary>
		protected float SpeedHigh;

		/// <summary>
		/// 自機の低速移動時の移動速度．
		/// </summary>
		protected float SpeedSlow;

		/// <summary>
		/// 被ダメージ時に減少する体力の比率．
		/// </summary>
		protected double LifeDecDamage;

		/// <summary>
		/// ボム発動コスト．いわゆる，ボムで消費できる体力の比率．
		/// </summary>
		protected double LifeDecBomb;

		/// <summary>
		/// 毎フレーム増加できる順位の比率．
		/// </summary>
		protected double RankIncRateRate;

		/// <summary>
		/// 現在の体力のまま継続すると，得ることができる順位の最大．
		/// </summary>
		protected double RankIncMaxRate;

		/// <summary>
		/// 被ダメージ時減少する，順位の比率．
		/// </summary>
		protected double RankDecDamage;

		/// <summary>
		/// ボム発動時に減少する，順位の比率．
		/// </summary>
		protected double RankDecBomb;

		private readonly int MaxDeadCount = 60;

		/// <summary>
		/// Ring buffers indexed from GaugeHistoryTopIndex, the newest slot. GaugeDeltaOver collects
		/// life clipped at LifeMax between samples.
		/// </summary>
		private double[] GaugeHistory;
		private double[] GaugeDeltaHistory;
		private int GaugeHistoryTopIndex;
		private double GaugeDeltaOver;

		Color DrawColor;

		private int BlinkCounter;

		protected double MissEnemyDamage = 10;
		protected double MissEnemyRankDec = -0.2;

		public int StageBombCount { get; private set; }
		public int StageMissCount { get; private set; }

		public int TotalBombCount { get; private set; }
		public int TotalMissCount { get; private set; }


		float MarkerAngle;

		public Ship()
		{
			SetCircle(3.0f);
			Existance = true;
			Life = 60;
			SetNonHitTime(30);
			Position = new Vector2(200, 400);
			RankRate = 0;

			if (@_.Difficulty == Difficulty.Extreme)
			{
				RankMinimam = 1.0;
			}
			else
			{
				RankMinimam = 1.0;
			}
			Rank = RankMinimam;

			DrawColor = Color.White;
			NearEnemy = new List<EnemyBase>();

			MarkerAngle = 0;

			GaugeHistory = new double[GaugeGetLength];
			GaugeDeltaHistory = new double[GaugeGetLength];

			// Both histories start filled with the starting life and zero change, so the first
			// graphs are flat rather than dropping from 0.
			for (int i = 0; i < GaugeGetLength; i++)
			{
				GaugeHistory[i] = Life;
				GaugeDeltaHistory[i] = 0;
			}
		}


		public override void Update()
		{
			Count++;
			MarkerAngle += (float)(Math.PI / 60.0);
			
			if (DeadCount > 0)
			{
				DeadAction();
			}
			else
			{
				Move();
				SetNearEnemy();
				Attack();
			}
			CheckItem();

			base.Update();
			// Blink only runs once invulnerability is over, so it does not overwrite the grey set
			// by SetNonHitTime.
			if (NonHit == 0)
			{
				Blink();
			}

			// The interval is int(5 / Rank) + 1 frames: rank 1 gives an aura every 6 frames, rank
			// 2.5 every 3, and rank above 5 every frame.
			if (Count % ((int)(5.0 / Rank) + 1) == 0)
			{
				Engine.MakeEffect("aura", Position);
			}
		}

		public double[] GetGaugeHistory()
		{
			return MakeGaugeGraph(GaugeHistory);
		}

		public double[] GetGaugeDeltaHistory()
		{
			return MakeGaugeGraph(GaugeDeltaHistory);
		}

		private double[] MakeGaugeGraph(double[] gauge)
		{
			var newGauge = new double[gauge.Length];
			for (int i = 0; i < newGauge.Length; ++i)
			{
				// Rotates the ring buffer so element 0 is the oldest sample, the one after
				// GaugeHistoryTopIndex, and the newest comes last.
				newGauge[i] = gauge[(i + GaugeHistoryTopIndex + 1) % newGauge.Length];
			}
			return newGauge;
		}

		private void SaveGaugeHistory()
		{
			var last = GaugeHistory[GaugeHistoryTopIndex];
			++GaugeHistoryTopIndex;
			if (GaugeHistoryTopIndex >= GaugeGetLength)
			{
				GaugeHistoryTopIndex -= GaugeGetLength;
			}
			// Example: life going from 50 to 53 with no clipping stores log10(3) ≈ 0.48.
			GaugeHistory[GaugeHistoryTopIndex] = Life;
			// Stores the base-10 log of the change plus any overflow clipped since the last
			// sample; a gain of 1 or less, no change or a drop stores 0.
			GaugeDeltaHistory[GaugeHistoryTopIndex] = Math.Log(Math.Max(Life - last + GaugeDeltaOver, 1), 10);
			GaugeDeltaOver = 0;
		}

		public void AfterProcess()
		{
			// Clamping life first means RankUpdate never sees life above LifeMax.
			ProcessGauge();
			RankUpdate();
		}

		public void ProcessGauge()
		{
			if (Count % GaugeGetTime == 0)
			{
				SaveGaugeHistory();
			}

			if (Life <= 0)
			{
				// The unlock happens only if the ship still exists when life runs out.
				if (Existance)
				{
					Engine.UnlockPlayAchievement(10);
				}
				Engine.GameOver();
			}

			// Life above the cap is cut back, but the excess goes to GaugeDeltaOver so the next
			// delta sample still counts the gain.
			if (Life > LifeMax)
			{
				double over = Life - LifeMax;
				GaugeDeltaOver += over;
				Life = LifeMax;
			}
		}

		public void OverStage()
		{
			StageBombCount = 0;
			StageMissCount = 0;
		}

		private void Move()
		{
			// Velocity briefly holds the old position so the real clamped movement can be taken as
			// a difference below.
			Velocity = Position;

			ControlState con = Engine.Input;
			float speed = SlowMove ? SpeedSlow : SpeedHigh;

			int inputX = 0, inputY = 0;

			if (con.Up.Push)
			{
				inputY--;
			}
			if (con.Down.Push)
			{
				inputY++;
			}
			if (con.Left.Push)
			{
				inputX--;
			}
			if (con.Right.Push)
			{
				inputX++;
			}

			// 斜め移動調整
			if (inputY * inputX != 0)
			{
				speed /= (float)Math.Sqrt(2);
			}
			Position.X += inputX * speed;
			Position.Y += inputY * speed;

			// 移動制限
			Position.X = MathHelper.Clamp(
				Position.X,
				@_.STG.Field.RealField.Left + 16,
				@_.STG.Field.RealField.Right - 16);
			Position.Y = MathHelper.Clamp(
				Position.Y,
				@_.STG.Field.RealField.Top + 16,
				@_.STG.Field.RealField.Bottom - 16);

			// The clamped difference feeds the scroll, then Velocity is stored in polar form.
			Velocity = Position - Velocity;
			SideScroll(Velocity.X);

			Velocity = MathUtil.ToPolar(Velocity);
		}

		/// <summary>
		/// 画面をスクロールさせます．
		/// </summary>
		/// <param name="vx">スクロールさせる量</param>
		private void SideScroll(float vx)
		{
			Engine.Field.ScrollX(vx / 5);
		}

		/// <summary>
		/// 攻撃を行います．
		/// </summary>
		private void Attack()
		{
			ShotProcess();

			// A near attack is only offered when its countdown has ended, the ship is not
			// invulnerable and at least one enemy is in range.
			if (NearCount != 0)
			{
				NearCount--;
			}
			else if (NonHit == 0 && NearEnemy.Count != 0)
			{
				if (Engine.Input.X.JustPush)
				{
					NearAttack();
				}
			}

			if (BombCount != 0)
			{
				BombCount--;
				BombUpdate();
			}
			else
			{
				// A bomb needs more life than it costs, e.g. above 100 × 1/7 ≈ 14.3 for Nanashi on
				// Normal, so it cannot take life to zero by itself. BombCount is set elsewhere,
				// and while it runs, Bomb is called each frame.
				if (Engine.Input.B.JustPush && Life > LifeMax * LifeDecBomb)
				{
					BeginBomb();
				}
			}
		}

		/// <summary>
		/// <see cref="NearAttack"/>メソッドを即座に行えるように設定します．
		/// </summary>
		protected void SetNearAvailable()
		{
			NearCount = 0;
		}

		protected virtual void ShotProcess()
		{
			Attack_Cave();
			// FireCount was just decremented in Attack_Cave. A held A gives strong fire every
			// FireTimeStrong frames; otherwise weak fire runs only while the sustain count is
			// positive.
			if (SlowMove)
			{
				if (FireCount <= 0)
				{
					FireCount = FireTimeStrong;
					FireStrong();
					AttackState = AttackState.Strong;
				}
			}
			else
			{
				if (FireSustainCount > 0)
				{
					if (FireCount <= 0)
					{
						FireCount = FireTimeWeak;
						FireWeak();
						AttackState = AttackState.Weak;
					}
				}
				else
				{
					AttackState = AttackState.Wait;
				}
			}
		}

		/// <summary>
		/// 各攻撃の処理を行います．
		/// </summary>
		void Attack_Cave()
		{
			// FireSustainCount keeps falling below zero while idle. Its value tells how long ago
			// sustained fire ended.
			FireSustainCount--;

			// Holding Y pins the count at 1, firing weak shots for as long as it is held.
			if (Engine.Input.Y.Push && AttackState != AttackState.Strong)
			{
				FireSustainCount = 1;
			}

			if (Engine.Input.A.JustRelease && AttackState != AttackState.Strong)
			{
				// After release the count is 10 and reaches −20 thirty frames later. Releasing A
				// within about 30 frames of the last release grants FireSustain frames of fire,
				// and a later release grants one frame.
				if (FireSustainCount < -(FireSustain * 2))
				{
					FireSustainCount = 1;
				}
				else
				{
					FireSustainCount = FireSustain;
				}
			}
			FireCount--;
		}

		private bool SlowMove
		{
			get
			{
				// A held for more than FireChangeCount frames, 10 by default, switches to slow
				// movement and strong fire.
				return Engine.Input.A.PushTime > FireChangeCount;
			}
		}

		protected abstract void FireWeak();
		protected abstract void FireStrong();

		protected virtual void NearAttack()
		{
			// The countdown also blocks a new near attack and drives DrawNearCounter. It uses the
			// NearEnemy list rebuilt earlier this frame.
			NearCount = NearAttackTime;
			Life -= NearCost;
			PlaySound(SoundEffect.HitNear);

			if (NearEnemy.Count >= 10)
			{
				Engine.UnlockPlayAchievement(14);
			}

			if (NearEnemy.Count >= 20)
			{
				Engine.UnlockPlayAchievement(25);
			}

			for (int i = 0; i < NearEnemy.Count; i++)
			{
				NearEnemy[i].NearAttacked(NearPower, NearRank);
			}
		}

        /// <summary>
		/// 範囲内の敵のリストをNearEnemyに設定します．
		/// </summary>
		protected void SetNearEnemy()
		{
			// Squared distances avoid square roots: a range of 132 compares against 17424.
			float radiusSquared = (NearAttackRange * NearAttackRange);
			NearEnemy.Clear();

			foreach (EnemyBase enemy in @_.STG.Enemys.ActiveAllEnemy().Where(i => i.NearEnable))
			{
				if ((Position - enemy.Position).LengthSquared() <= radiusSquared)
				{
					NearEnemy.Add(enemy);
				}
			}
		}

		protected virtual void BeginBomb()
		{
			// Life drops by a fixed share of LifeMax and rank by a share of itself, e.g. 0.4 of
			// rank 3 leaves 1.8. RankRate restarts its build-up from zero.
			Life -= LifeDecBomb * LifeMax;
			Rank -= RankDecBomb * Rank;
			RankRate = 0;
			BombUpdate = Bomb;
			StageBombCount++;
			TotalBombCount++;

			BeginBombChara();
		}

		/// <summary>
		/// 死亡時の演出
		/// </summary>
		private void DeadAction()
		{
			AttackState = AttackState.Wait;
			DeadCount--;
			// Set to 60 on a hit, the ship revives on the 59th countdown frame. It clears all
			// bullets and lasers and gets 60 invulnerable frames; movement resumes two frames
			// later.
			if (DeadCount == 1)
			{
				Existance = true;

				AttackAllEnemyByResurrection();
				Engine.Bullets.VanishAllBullet();
				Engine.Laser.VanishAllBullet();
				SetNonHitTime(60);
			}
		}

		private void AttackAllEnemyByResurrection()
		{
			foreach (var enemy in Engine.Enemys.ActiveAllEnemy())
			{
				Engine.MakeEffect("dead_on", enemy.Position);
				// Damage and rank loss scale by 1 − BombDefence, e.g. defence 0.5 gives 5 damage
				// and −0.1 rank.
				enemy.NoEffectDamage(MissEnemyDamage * (1 - enemy.BombDefence), MissEnemyRankDec * (1 - enemy.BombDefence));
			}
		}

		protected void SetNonHitTime(int time)
		{
			// A shorter time never cuts an invulnerability period already running.
			if (NonHit > time)
			{
				return;
			}

			NonHit = time;
			DrawColor = Color.Gray;
		}

		protected abstract void BeginBombChara();
		protected abstract void Bomb();

		public override void Draw()
		{
			if (Existance)
			{
				if (SlowMove)
				{
					DrawSlowEffect();
				}

				Texture.Draw(Position, DrawColor);

				if (NearCount != 0)
				{
					DrawNearCounter();
				}
			}
		}

		public void DrawHitArea()
		{
			@_.Texture.Ship["hit"].Draw(Position, 0, Color.White * MathUtil.Vibrate(Count, 60, 0.6f));
		}

		private void DrawSlowEffect()
		{

		}

		private void DrawNearCounter()
		{
			// With NearAttackTime 150, NearCount 150 gives 149 × 12 / 150 + 1 = 12 marks and
			// NearCount 1 gives 1. The marks are placed 30° apart, starting straight up.
			int nearCount = (NearCount - 1) * (360 / 30) / NearAttackTime + 1;

			for (int i = 0; i < nearCount; i++)
			{
				@_.Texture.Ship["nearcounter"].Draw(Position + MathUtil.GetVector(36, (float)((-Math.PI / 2.0) + ((Math.PI / 6.0) * i))));
			}
		}

		/// <summary>
		/// 近接スペルが可能な敵の上に，目印を描きます．
		/// </summary>
		public void DrawNearMarker()
		{
			if (NearCount == 0 && NonHit == 0 && Existance)
			{
				foreach (EnemyBase enemy in NearEnemy)
				{
					@_.Texture.Ship["target"].DrawCenterRotate(enemy.Position, 0, MarkerAngle);
				}
			}
		}

		private void Blink()
		{
			// lowLife means one more hit would leave life below zero. When a bomb is also
			// unaffordable, a second 10-in-15-frame red phase is added to the 8-in-30 one.
			bool lowLife = Life < LifeMax * LifeDecDamage;
			bool bombDisabled = Life < LifeMax * LifeDecBomb;

			if (lowLife)
			{
				BlinkCounter++;

				if (BlinkCounter % 30 < 8 || (BlinkCounter % 15 < 10 && bombDisabled))
				{
					DrawColor = new Color(0.8f, 0.3f, 0.3f);
				}
				else
				{
					DrawColor = Color.White;
				}
			}
			else
			{
				DrawColor = Color.White;
			}
		}

        /// <summary>
		/// 順位を更新します．
		/// </summary>
		protected void RankUpdate()
		{
			float lifeRate;

			if (Life > 0)
			{
				// lifeRate is √(Life/LifeMax) × LifeMax: 25 life gives 50, so rank growth falls
				// off slower than life.
				lifeRate = (float)(Math.Sqrt(Life) / Math.Sqrt(LifeMax) * LifeMax);
			}
			else
			{
				lifeRate = 0;
			}

			float rankUp = ((@_.Difficulty == Difficulty.Extreme) ? 5 : 1);
			// The per-frame growth and its cap both scale with lifeRate. rankUp multiplies here
			// and again when added, so Extreme gains 25 times Normal. At full life on Normal,
			// Nanashi's rank rises by at most 2e-4 per frame.
			RankRate += RankIncRateRate * lifeRate * rankUp;

			if (RankRate > RankIncMaxRate * lifeRate * rankUp)
			{
				RankRate = RankIncMaxRate * lifeRate * rankUp;
			}

			// ボスが出現中の場合の制限
			if (Engine.Enemys.IsBossExist)
			{
				Rank += RankRate * RankBossLimitRate * rankUp;
			}
			else
			{
				Rank += RankRate * rankUp;
			}

			// Rank losses from hits and bombs are undone down to RankMinimam here, once per frame.
			if (Rank < RankMinimam)
			{
				Rank = RankMinimam;
			}

			if (@_.Difficulty == Difficulty.Normal)
			{
				if (Rank > 2)
				{
					Engine.UnlockPlayAchievement(11);
				}
				if (Rank > 3)
				{
					Engine.UnlockPlayAchievement(12);
				}
				if (Rank > 4)
				{
					Engine.UnlockPlayAchievement(13);
				}
			}
			if (Rank > 6.66)
			{
				Engine.UnlockPlayAchievement(24);
			}
		}

		/// <summary>
		/// 体力ゲージを得ます．
		/// </summary>
		/// <param name="d">得る体力ゲージ</param>
		public void GetGauge(double d)
		{
			Life += d;
			if (d > 0)
			{
				// Score is gauge × rank × 10000, e.g. 0.5 gauge at rank 2 scores 10000. Negative
				// amounts reduce life with no score.
				@_.STG.Status.AddScore(d * Rank * ScoreRate);
			}
		}

		/// <summary>
		/// 体力ゲージを得ます．スコア演出，魂を放出します．
		/// </summary>
		/// <param name="d">得る体力ゲージ</param>
		/// <param name="pos">演出，放出の中心座標</param>
		public void GetGauge(double d, Vector2 pos)
		{
			// Non-positive amounts are ignored entirely here, unlike the single-argument overload,
			// which applies them to life.
			if (d <= 0)
			{
				return;
			}

			GetGauge(d);
			Engine.AddScoreEffect(pos, d * Rank * ScoreRate);
			Engine.Spirit.Make(pos, d);
		}

		/// <summary>
		/// 順位を得ます．
		/// </summary>
		/// <param name="d">得る順位</param>
		public void GetRank(double d)
		{
			Rank += d;
		}

		/// <summary>
		/// 自機のダメージ判定の処理を行います．
		/// </summary>
		public void CheckDamage()
		{
			// While invulnerable, only the countdown runs, and the grey draw colour is cleared
			// when it ends.
			if (NonHit > 0)
			{
				NonHit--;
				if (NonHit == 0)
				{
					DrawColor = Color.White;
				}
				return;
			}
			for (int i = 0; i < Engine.Bullets.Length; i++)
			{
				// At most one hit is applied per frame; the first colliding bullet or laser ends
				// the check.
				if (CheckHit(Engine.Bullets.Chara[i]))
				{
					Damage();
					return;
				}
			}
			for (int i = 0; i < Engine.Laser.Length; i++)
			{
				if (CheckHit(Engine.Laser.Chara[i]))
				{
					Damage();
					return;
				}
			}
		}

		/// <summary>
		/// 被弾時に体力と順位を減少させます．
		/// </summary>
		protected virtual void Damage()
		{
			Life -= LifeDecDamage * LifeMax;
			// Example: RankDecDamage 0.4 at rank 3 leaves rank 1.8. DamageProcess then starts the
			// 60-frame death sequence.
			Rank -= RankDecDamage * Rank;
			DamageProcess();

			StageMissCount++;
			TotalMissCount++;

			if (Life <= 0)
			{
				Engine.GameOver();
			}
			else
			{
				PlaySound(SoundEffect.Damage);
			}

			Engine.Death.Make(Position);
		}

		/// <summary>
		/// 被弾時に演出を行います．
		/// </summary>
		protected void DamageProcess()
		{
			NearCount = 0;
			RankRate = 0;
			Engine.MakeEffect("damage", Position);
			Existance = false;
			DeadCount = MaxDeadCount;
		}

		/// <summary>
		/// アイテムを取得できるかどうか設定します．
		/// </summary>
		private void CheckItem()
		{
			for (int i = 0; i < Engine.Item.Length; i++)
			{
				if (CheckHit(Engine.Item.Chara[i]))
				{
					GetItem(Engine.Item.Chara[i]);
				}
			}

			Spirit spirit = null;
			for (int i = 0; i < Engine.Spirit.Length; i++)
			{
				spirit = Engine.Spirit.Chara[i];
				// Spirits are collected by their own collision shape and existence, not through
				// CheckHit.
				if (spirit.Existance && Collision.GetHit(spirit.Collision))
				{
					Engine.Spirit.Chara[i].Get();
				}
			}
		}

		/// <summary>
		/// アイテムを取得して処理を行います．
		/// </summary>
		/// <param name="item">取得したアイテム</param>
		private void GetItem(Item item)
		{
			item.Existance = false;
			GetGauge(item.Gauge);
			GetRank(item.Rank);
		}
	}
}

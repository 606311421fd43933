/*
 * Adds bullet and laser firing to CharaBase. Script calls such as fire and laser arrive with NaN
 * for omitted options and are converted from degrees and table indices. They are then dispatched
 * to pattern methods that all end in Engine.Bullets.Set or Engine.Laser.Set, with the enemy from
 * ThisParent as owner. Counts, speeds and spreads scale with AttackRank, the product of this Rank
 * and the ship's Rank, through static rates that SetRankParams can replace. Update advances the
 * counters scripts read as ac, lac, sac and slac, and Set resets them.
 */
using System;
using Masa.Util;
using Masa.ScriptEngine;
using Microsoft.Xna.Framework;
using ObdaDor.Onryo.Engine;

namespace ObdaDor.Onryo.Chara {
	/// <summary>
	/// 弾撃つくん基底クラス
	/// </summary>
	public abstract class Shooter : CharaBase {
		// 弾文字列用テーブル
		public static string[] ScriptStringTable;

		protected ScriptRunner Script;	// 動き制御スクリプト	
		/// <summary>
		/// Grows by the rank-scaled rate each Update, so it runs faster than one per frame when
		/// AttackRank is above 1.
		/// </summary>
		protected double AttackCount;	// 発動してからの時間
		protected double LastAttackCount;	// 一時刻前のAttackCount
		protected double StateAttackCount;	// ステート開始からの時間

		protected double StateLastAttackCount;	// 一時刻前のステート開始からの時間
		protected float[] Args;		// スクリプト用パラメータ

		// スクリプトから見れるようにしないンメンバ変数とかver2.0
		private readonly int ArgLength = 3;

		// 弾の最小速度
		protected readonly double BULLET_MIN_SPEED = 0.08;

		// 自機の強さを反映した攻撃力
		protected double AttackRank { get { return Rank * _.STG.Ship.Rank; } }
		/// <summary>
		/// Uses rankEffectAttackPace when it holds a number and falls back to RankEffect otherwise;
		/// Set puts it back to NaN.
		/// </summary>
		protected double RankEffectAttackPace {
			get {
				if(double.IsNaN(rankEffectAttackPace)) { return RankEffect; }
				return rankEffectAttackPace;
			}
		}

		protected static double RankVelRate = 0.03;
		protected static double RankNumRate = 0.04;
		protected static double RankWidthRate = 0.015;
		protected static double RankPaceRate = 0.04;
		private double rankEffectAttackPace;

		/// <summary>
		/// The passed rates are applied first. Each is then replaced by the matching engine
		/// RankParams value unless that value is NaN.
		/// </summary>
		public static void SetRankParams(double vel, double num, double width, double pace) {
			RankVelRate = vel;		// 弾速上昇の割合
			RankNumRate = num;		// 発射数・大きさ上昇の割合
			RankWidthRate = width;	// 角度の広がり広がりやすさ
			RankPaceRate = pace;	// 連射数上昇の割合
			var p = _.STG.RankParams;
			if(!MathUtil.IsNan(p.Velocity)) { RankVelRate = p.Velocity; }
			if(!MathUtil.IsNan(p.Number)) { RankNumRate = p.Number; }
			if(!MathUtil.IsNan(p.Width)) { RankWidthRate = p.Width; }
			if(!MathUtil.IsNan(p.Pace)) { RankPaceRate = p.Pace; }
		}

		/// <summary>
		/// Restores the default rates, which are still subject to the RankParams overrides.
		/// </summary>
		public static void SetRankParams() {
			SetRankParams(0.03, 0.04, 0.015, 0.04);
		}

		// 対応する文字列
		protected override string LookUp(float id) {
			if(MathUtil.IsNan(id)) { return null; }
			// Handles NaN and truncation like the base LookUp but reads ScriptStringTable. As a
			// result, efset names on a shooter also come from this table.
			return ScriptStringTable[(int)id];
		}

		// 弾生成を発動
		[ScriptMember("fire", 
			OptionName = new string[]{"way", "all", "line", "from", "afrom", "se", "ne", "type", "script"}, 
			OptionArgNum = new int[]{2, 1, 2, 2, 2, 1, 1, 1, 1})]                        // 弾の若干の拡張名用
		protected void _Fire(float ang, float vel, 
			float way, float width, float away, 
			float len, float min, 
			float rx, float ry, 
			float ax, float ay, 
			float se, float ne, 
			float type, float script) {

			// 座標のセット
			float x = Position.X, y = Position.Y;
			if(!MathUtil.IsNan(rx)) { x += rx; y += ry; }
			// An absolute afrom point overrides any from offset, unlike efset, where the offset is
			// added to the afrom point.
			if(!MathUtil.IsNan(ax)) { x = ax; y = ay; }

			// 角度調整
			ang = MathHelper.ToRadians(ang);

			// スクリプトカスタム用パラメータの変換
			string scriptName = this.LookUp(script);
			string bulletName = this.LookUp(type);

			// 他の単位を隠す（利便性）
			if(!MathUtil.IsNan(away)) { way = away; }
			// 条件分岐は項目が増えたら関数ポインタとかにした方がいいかも
			if(MathUtil.IsNan(len)) {	// 等速～
				if(MathUtil.IsNan(way)) {	// 単発～
					Fire(ang, vel, x, y, se, bulletName, scriptName);
				} else if(MathUtil.IsNan(width)) {	// 円状～
					FireAll(ang, vel, (int)way, x, y, se, ne, bulletName, scriptName);
				} else {	// 扇状～
					FireWay(ang, vel, (int)way, MathHelper.ToRadians(width), x, y, se, ne, bulletName, scriptName);
				}
			} else {	// 加速～
				if(MathUtil.IsNan(way)) {	// 直線～
					FireLine(ang, vel, len, min, x, y, se, ne, bulletName, scriptName);
				} else if(MathUtil.IsNan(width)) {	// 円柱～
					FireAllFan(ang, vel, (int)way, len, min, x, y, se, ne, bulletName, scriptName);
				} else {	// 扇柱状～
					FireFan(ang, vel, (int)way, MathHelper.ToRadians(width), len, min, x, y, se, ne, bulletName, scriptName);
				}
			}
		}

		// レーザーをセット
		[ScriptMember("laser", 
			OptionName = new string[]{"way", "arg", "ne"}, 
			OptionArgNum = new int[]{2, 2, 1})]
		protected void _Laser(float ang, float spd, float script, float way, float width, float a0, float a1, float ne) {
			string scriptName = LookUp(script);
			a0 = MathUtil.ValueOr0(a0);
			a1 = MathUtil.ValueOr0(a1);
			// The laser count effect defaults to RankEffect, while laser speed is always ranked
			// with RankEffect.
			if(MathUtil.IsNan(ne)) { ne = RankEffect; }
			float a = MathHelper.ToRadians(ang);
			if(MathUtil.IsNan(way)) {
				FireLaser(a, spd, scriptName, a0, a1);
			} else if(!MathUtil.IsNan(width)) {
				FireLaserWay(a, spd, scriptName, way, MathHelper.ToRadians(width), a0, a1, ne);
			} else {
				FireLaserAll(a, spd, scriptName, way, a0, a1, ne);
			}
		}

		// 狙う用の角度を取得
		[ScriptMember("aim", 
			OptionName = new string[]{"from", "afrom"}, 
			OptionArgNum = new int[]{2, 2})]
		protected float _Aim(float v, float rx, float ry, float ax, float ay) {
			// from is checked before afrom, so afrom is ignored when both are given. The radian
			// result is converted to degrees.
			if(!MathUtil.IsNan(rx)) { return Aim(Position.X + rx, Position.Y + ry, v) / MathHelper.TwoPi * 360; }
			if(!MathUtil.IsNan(ax)) { return Aim(ax, ay, v) / MathHelper.TwoPi * 360; }
			return Aim(Position.X, Position.Y, v) / MathHelper.TwoPi * 360 ;
		}

		// 自機方向への角度を取得
		[ScriptMember("ship", 
			OptionName = new string[]{"from", "afrom"}, 
			OptionArgNum = new int[]{2, 2})]
		protected float _Ship(float rx, float ry, float ax, float ay) {
			if(!MathUtil.IsNan(rx)) { return GetShip(Position.X + rx, Position.Y + ry) / MathHelper.TwoPi * 360; }
			if(!MathUtil.IsNan(ax)) { return GetShip(ax, ay) / MathHelper.TwoPi * 360; }
			return GetShip() / MathHelper.TwoPi * 360;
		}

		// 任意に角度取得
		[ScriptMember("angleto", 
			OptionName = new string[]{"from", "afrom"}, 
			OptionArgNum = new int[]{2, 2})]
		protected float GetAngle(float tx, float ty,
			float rx, float ry, float ax, float ay) {
				Vector2 p = Position;
				if(!MathUtil.IsNan(ax)) { p = new Vector2(ax, ay); }
				// Unlike aim and ship, afrom and from combine here: the offset is added to the
				// absolute point.
				if(!MathUtil.IsNan(rx)) { p += new Vector2(rx, ry); }
				return MathUtil.Angle(new Vector2(tx, ty) - p) / MathHelper.TwoPi * 360;
		}

		// 自機の座標取得
		[ScriptMember("shipx")]
		protected float _ShipX {
			get { return Engine.Ship.Position.X; }
		}
		// 自機の座標取得
		[ScriptMember("shipy")]
		protected float _ShipY {
			get { return Engine.Ship.Position.Y; }
		}

		// 今の速度を取得・設定
		[ScriptMember("speed")]
		protected float _Speed {
			get { return Velocity.Length(); }
			// A still character has no direction to scale, so it stays still.
			set { if (Velocity != Vector2.Zero) Velocity = Vector2.Normalize(Velocity) * value; }
		}

		[ScriptMember("ac")]
		protected float AC { get { return (float)AttackCount; } }
		[ScriptMember("lac")]
		protected float LAC { get { return (float)LastAttackCount; } }
		[ScriptMember("sac")]
		protected float SAC { get { return (float)StateAttackCount; } }
		[ScriptMember("slac")]
		protected float SLAC { get { return (float)StateLastAttackCount; } }

		[ScriptMember("effect")]
		protected float RankEffect { get; set; }
		[ScriptMember("arg0")]
		protected float Arg0 { get { return Args[0]; } }
		[ScriptMember("arg1")]
		protected float Arg1 { get { return Args[1]; } }
		[ScriptMember("arg2")]
		protected float Arg2 { get { return Args[2]; } }

		// 自機の強さを取得
		[ScriptMember("rank")]
		protected float _Rank{
			get { return (float)AttackRank; }
		}

		// ステートが変更されたかどうかを判定（派生クラスのスクリプト用）
		private bool StateChanged() {
			// True on frame 0 of a script state, which Update uses to restart the state counters;
			// with no script it is false.
			return Script != null && Script.Environment.StateFrame == 0;
		}

		// 表示画面外に消えたら死ぬか
		[ScriptMember("over")]
		protected float Over {
			// Any nonzero value turns deletion on and 0 turns it off; Set turns it back on.
			set { OverDelete = value != 0 ; }
		}
		protected bool OverDelete;

		// コンストラクタ
		public Shooter() {
			// スクリプト用のメンバの生成
			Args = new float[ArgLength];
		}

		// 生成時（派生クラスでオーバーライド）
		protected override void Set() {
			base.Set();
			OverDelete = true;
			rankEffectAttackPace = double.NaN;
			AttackCount = 0;
			LastAttackCount = 0;
			StateAttackCount = 0;
			StateLastAttackCount = 0;
		}

		// 更新処理
		public override void Update() {
			// 弾幕カウンタ更新
			if(StateChanged()) {
				// The state counters restart before this frame's increment, so on a state change
				// sac reads exactly one rate.
				StateLastAttackCount = 0;
				StateAttackCount = 0;
			} else {
				StateLastAttackCount = StateAttackCount;
			}
			// lac keeps the previous value, so scripts can test whether a threshold was crossed
			// between lac and ac.
			LastAttackCount = AttackCount;
			// With AttackRank 2, pace 1 and RankPaceRate 0.04, every counter grows by 1.04 per
			// Update. At AttackRank 1 it grows by exactly 1.
			double rate = 1 + RankEffectAttackPace * (AttackRank - 1) * RankPaceRate;
			StateAttackCount += rate;
			AttackCount += rate;

			// 親クラスの更新処理
			base.Update();
		}

		protected float GetShip(float x, float y) {
			return MathUtil.Atan2(Engine.Ship.Position.Y - y, Engine.Ship.Position.X - x);
		}

		// 相手を狙った動きの予測（現在位置から より近いと思われる敵キャラクターの位置を指定）
		protected float Aim(float x, float y, float v) {
			// With no vertical ship velocity, the direct angle is returned. Otherwise an arcsine
			// term built from the ship velocity and bullet speed v is added, and Math.Asin gives
			// NaN once its argument leaves -1 to 1.
			if(_.STG.Ship.Velocity.Y == 0) { return GetShip(x, y); }
			float sin = MathUtil.Sin(GetShip(x, y) - MathHelper.Pi - Engine.Ship.Velocity.X) * Engine.Ship.Velocity.Y / v;
			return (float)Math.Asin(sin) + GetShip(x, y);
		}

		// ランク発動における速度
		protected double GetRankedSpeedRate(double effect){
			if(double.IsNaN(effect)) { effect = RankEffect; }
			// Linear in rank above 1 and floored at BULLET_MIN_SPEED. Effect 1, AttackRank 3 and
			// RankVelRate 0.03 give 1.06, and a negative effect can lower the rate down to 0.08.
			double rate = effect * (AttackRank - 1) * RankVelRate + 1;
			if(rate < BULLET_MIN_SPEED) { rate = BULLET_MIN_SPEED; }
			return rate;
		}
		// ランク発動における数
		protected int GetRankedWay(double effect, int way) {
			if(double.IsNaN(effect)) { effect = RankEffect; }
			// The extra count is truncated toward zero and added twice, which keeps the parity of
			// way. With effect 1, AttackRank 3 and rate 0.04, way 10 gets 0.8 and stays 10, while
			// way 20 gets 1.6 and becomes 22.
			int hosei = (int)(effect * (AttackRank - 1) * RankNumRate * way);
			return way + hosei * 2;
		}
		// ランク発動における数2
		protected int GetRankedLength(double effect, double length) {
			if(double.IsNaN(effect)) { effect = RankEffect; }
			// Computed on twice the length instead of doubled after truncation. Length 10 at
			// AttackRank 3 and rate 0.04 gives 1.6, truncated to 1, so 11.
			double hosei = (int)(effect * (AttackRank - 1) * RankNumRate * length * 2);
			return (int)(length + hosei);
		}
		// ランク発動する場合の範囲
		protected double GetRankedWidth(double effect, double width) {
			if(double.IsNaN(effect)) { effect = RankEffect; }
			double width2 = (effect * (AttackRank - 1) * RankWidthRate + 1) * width;
			// Widened by a linear rank factor and capped at a full turn.
			if(width2 > MathHelper.TwoPi) { width2 = MathHelper.TwoPi; }
			return width2;
		}

		// この弾幕キャラクターが敵なのか
		private EnemyBase ThisParent() {
			// Bullets are attributed to the firing enemy or, when a bullet fires, to that bullet's
			// parent enemy; any other shooter passes null.
			if(this is EnemyBase) {
				return (EnemyBase)this;
			} else if(this is BulletBase) {
				return ((BulletBase)this).ParentEnemy;
			} else {
				return null;
			}
		}

		// 敵弾の生成（弾名とスクリプトは任意）
		protected void Fire(double angle, double vel,
			double speedEffect = double.NaN, string name = null, string script = null) {
				// Speed is ranked before being split into x and y components at the own position.
				vel *= GetRankedSpeedRate(speedEffect);
				Engine.Bullets.Set(Position.X, Position.Y, 
					(float)(Math.Cos(angle) * vel), (float)(Math.Sin(angle) * vel), ThisParent(), name, script);
		}

		protected void Fire(double angle, double vel, float x, float y, 
			double speedEffect = double.NaN, string name = null, string script = null) {
				vel *= GetRankedSpeedRate(speedEffect);
				Engine.Bullets.Set(x, y, (float)(Math.Cos(angle) * vel), (float)(Math.Sin(angle) * vel), ThisParent(), name, script);
		}

		// 弾を前方に指定した数、生成する
		protected void FireWay(double angle, double vel, int way, double width, float x, float y,
			double speedEffect = double.NaN, double numberEffect = double.NaN, string name = null, string script = null) {
				int way2 = GetRankedWay(numberEffect, way);
				// A ranked count of 0 or less fires nothing. A count of 1 fires along angle, which
				// avoids dividing by zero in way2 - 1.
				if(way2 <= 0) { return; }	// 発動しない
				if(way2 == 1) {	// 予想外
					Fire(angle, vel, x, y, speedEffect, name, script);
					return;
				}
				// Width is ranked with the number effect. Bullets span angle - width/2 to angle +
				// width/2, e.g. 3 over 60 degrees go at -30, 0 and +30.
				width = GetRankedWidth(numberEffect, width);
				double rad = width / (way2 - 1);
				angle -= width / 2;
				vel *= GetRankedSpeedRate(speedEffect);
				for(int i = 0; i < way2; i++) {
					Engine.Bullets.Set(x, y, (float)(Math.Cos(angle) * vel), (float)(Math.Sin(angle) * vel), ThisParent(), name, script);
					angle += rad;
				}
		}

		// 弾を全方向指定した数、生成する
		protected void FireAll(double angle, double vel, int way, float x, float y,
			double speedEffect = double.NaN, double numberEffect = double.NaN, string name = null, string script = null) {
				int way2 = GetRankedWay(numberEffect, way);
				if(way2 <= 0) { return; }	// 発動しない
				if(way2 == 1) {	// 予想外
					Fire(angle, vel, x, y, speedEffect, name, script);
					return;
				}
				double rad = MathHelper.TwoPi / way2;
				// The start lies half a step past the opposite direction. Three bullets go at
				// -120, 0 and +120 degrees from angle, so they include angle; four go at -135,
				// -45, 45 and 135, straddling it.
				angle -= MathHelper.Pi - rad / 2;
				vel *= GetRankedSpeedRate(speedEffect);
				for(int i = 0; i < way2; i++) {
					Engine.Bullets.Set(x, y, 
						(float)(Math.Cos(angle) * vel), (float)(Math.Sin(angle) * vel), ThisParent(), name, script);
					angle += rad;
				}
		}

		// 徐々に加速する弾を一直線に生成（速度を上下逆にして多重起動すると小技ができる）
		protected void FireLine(double angle, double vel,
			double length, double min, float x, float y, double speedEffect = double.NaN, double numberEffect = double.NaN, string name = null, string script = null) {
				int length2 = GetRankedLength(numberEffect, length);
				if(length2 <= 0) { return; }		// 発動しない
				if(length2 == 1) {	// 予想外
					Fire(angle, vel, x, y, speedEffect, name, script);
					return;
				}
				// vel is the fastest speed and min the slowest. The effect is split so that rank
				// raises vel and lowers min, widening the line.
				if(double.IsNaN(speedEffect)) { speedEffect = RankEffect; }
				vel *= GetRankedSpeedRate(speedEffect / 2);
				min *= GetRankedSpeedRate(-speedEffect / 2);
				// Speeds grow geometrically: min 1, vel 4 and 3 bullets give ratio 2, so speeds 1,
				// 2 and 4 along one angle from one point.
				float rate = (float)Math.Pow(vel / min, 1f / (length2 - 1));
				for(int i = 0; i < length2; i++) {
					Engine.Bullets.Set(x, y, 
						(float)(Math.Cos(angle) * min), (float)(Math.Sin(angle) * min), ThisParent(), name, script);
					min *= rate;
				}
		}

		// 徐々に加速する弾のトラックを扇状に生成
		protected void FireFan(double angle, double vel, int way, double width,
			double length, double min, float x, float y, double speedEffect = double.NaN, double numberEffect = double.NaN,
			string name = null, string script = null) {
				int way2 = GetRankedWay(numberEffect, way), length2 = GetRankedLength(numberEffect, length);
				// Degenerate counts fall back to a line or a fan. The unranked way and length are
				// passed on because those methods rank them again.
				if(way2 <= 1) { FireLine(angle, vel, length, min, x, y, speedEffect, numberEffect, name, script); return; }
				if(length2 <= 1) { FireWay(angle, vel, way, width, x, y, speedEffect, numberEffect, name, script); return; }
				width = GetRankedWidth(numberEffect, width);
				if(double.IsNaN(speedEffect)) { speedEffect = RankEffect; }
				vel *= GetRankedSpeedRate(speedEffect / 2);
				min *= GetRankedSpeedRate(-speedEffect / 2);
				double 
					arg_rad = width / (way2 - 1),
					arg_ang = angle - width /2;
				// Each of the length2 rows repeats the same fan of way2 angles at the next speed
				// of the geometric series.
				float rate = (float)Math.Pow(vel / min, 1f / (length2 - 1));
				for(int j = 0; j < length2; j++) {
					angle = arg_ang;
					for(int i = 0; i < way2; i++) {
						Engine.Bullets.Set(x, y, 
							(float)(Math.Cos(angle) * min), (float)(Math.Sin(angle) * min), ThisParent(), name, script);

						angle += arg_rad;
					}
					min *= rate;
				}
		}

		// 徐々に加速する弾のトラックを全方位に生成
		protected void FireAllFan(double angle, double vel, int way, double length, double min, float x, float y,
			double speedEffect = double.NaN, double numberEffect = double.NaN, string name = null, string script = null) {
				int way2 = GetRankedWay(numberEffect, way), length2 = GetRankedLength(numberEffect, length);
				if(way2 <= 1) { FireLine(angle, vel, length, min, x, y, speedEffect, numberEffect, name, script); return; }
				// Uses the same fallbacks and rows as FireFan, with the FireAll angle layout.
				if(length2 <= 1) { FireAll(angle, vel, way, x, y, speedEffect, numberEffect, name, script); return; }
				if(double.IsNaN(speedEffect)) { speedEffect = RankEffect; }
				vel *= GetRankedSpeedRate(speedEffect / 2);
				min *= GetRankedSpeedRate(-speedEffect / 2);
				double 
					arg_rad = MathHelper.TwoPi / way2,
					arg_ang = angle - MathHelper.Pi - arg_rad / 2;
				double rate = (float)Math.Pow(vel / min, 1d / (length2 - 1));
				for(int j = 0; j < length2; j++) {
					angle = arg_ang;
					for(int i = 0; i < way2; i++) {
						Engine.Bullets.Set(x, y, 
							(float)(Math.Cos(angle) * min), (float)(Math.Sin(angle) * min), ThisParent(), name, script);

						angle += arg_rad;
					}
					min *= rate;
				}
		}

		// 厄介だなぁレーザーは
		private void SetLaser(float spd, float ang, string script, float a0, float a1) {
			// Every laser starts at the own position.
			Engine.Laser.Set(Position, spd, ang, ThisParent(), script, a0, a1);
		}

		// レーザーあーまれーべる
		protected void FireLaser(float ang, float spd, string script, float a0, float a1) {
			// Only the speed is ranked, always with RankEffect.
			spd *= (float)GetRankedSpeedRate(RankEffect);	// 速度にのみ反映
			SetLaser(spd, ang, script, a0, a1);
		}
		protected void FireLaserWay(float ang, float spd, string script, float way, double width, float a0, float a1, float ne) {
			int way2 = GetRankedWay(ne, (int)way);
			// Fewer than two ranked lasers fall back to one. Otherwise the angles span the ranked
			// width as in FireWay.
			if(way2 <= 1) { FireLaser(ang, spd, script, a0, a1); return; }
			spd *= (float)GetRankedSpeedRate(RankEffect);

			width = GetRankedWidth(ne, width);
			double
				arg_rad = width / (way2 - 1),
				arg_ang = ang - width /2;
			LaserLoop(way2, spd, arg_ang, arg_rad, script, a0, a1);
		}
		protected void FireLaserAll(float ang, float spd, string script, float way, float a0, float a1, float ne) {
			int way2 = GetRankedWay(ne, (int)way);
			if(way2 <= 1) { FireLaser(ang, spd, script, a0, a1); return; }
			spd *= (float)GetRankedSpeedRate(RankEffect);

			// 面倒なんで共用
			double 
				arg_rad = (Math.PI * 2 / way2),
				arg_ang = ang - Math.PI - arg_rad / 2;
			LaserLoop(way2, spd, arg_ang, arg_rad, script, a0, a1);
		}
		private void LaserLoop(int way, float spd, double angle, double step, string script, float a0, float a1) {
			// Emits way lasers, adding step to the angle after each one.
			for(int i = 0; i < way; i++) {
				SetLaser(spd, (float)angle, script, a0, a1);
				angle += step;
			}
		}
	}
}

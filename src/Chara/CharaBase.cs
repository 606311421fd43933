/*
 * Provides the shared base for script-driven characters. It holds position, velocity, an animated
 * texture and a collision shape, and exposes them and helper functions to the script engine under
 * ScriptMember names. Scripts work in degrees while the class stores radians, so the accessors
 * convert with ANGLE_CONVERT. A NaN argument marks an option the script left out. Set resets Rank,
 * Existance, Angle and Scale, Update keeps the collision shape on Position, and Draw renders the
 * texture with Angle and Scale.
 */
using System;
using Masa.Util;
using Masa.Util.Collision;
using Masa.ScriptEngine;
using Microsoft.Xna.Framework;
using ObdaDor.Onryo.Engine;

namespace ObdaDor.Onryo.Chara {
	// 動き系の情報
	public class ModeSet {
		public int Time;            // 持続時間（０は無限）
		public double Life;         // 残機（０はそのまま死亡）
		public float Gauge;         // ASゲージ「の量」
		public readonly float GaugeDecRate;

		public ModeSet(int time, double life, float gauge) {
			this.Time = time;
			this.Life = life;
			this.Gauge = gauge;
			// Per-tick decrease that empties Gauge over Time ticks, e.g. gauge 300 over 600 ticks
			// gives 0.5. Because this is float division, Time 0 yields infinity (NaN if Gauge is
			// also 0) instead of throwing.
			GaugeDecRate = Gauge / Time;
		}
	}
	// キャラクター共通の基底クラス
	public abstract class CharaBase : ICharacter {

		// 角度定数
		public const float ANGLE_CONVERT = 0.017453292f;

		public Vector2 Position;                // 位置
		public Vector2 Velocity;                // 移動速度
		protected AnimeTexture Texture;         // 画像
		public LiteCollision Collision;         // 当たり判定
		public double Rank;

		// 対応する文字列
		public static string[] Table { get; set; }
		// 与えられたスクリプト用のパラメーターからテーブルを引いて該当する文字列を得る
		protected virtual string LookUp(float index) {
			// A NaN index means no string was given, so null is returned. Otherwise the float is
			// truncated, so 2.7 reads entry 2, and an index outside Table throws.
			if(MathUtil.IsNan(index)) { return null; }
			return Table[(int)index];
		}

		// 存在フラグ
		public bool Existance { get; set; }

		// 半径（とりあえず、Collisionを見て円なら半径、矩形なら小さい方の半分を返す）
		protected float Radius {
			get {
				if(Collision.Type == CollisionType.CIRCLE) {
					return Collision.Radius;
				} else if(Collision.Type == CollisionType.RECT) {
					// For a rectangle this is half the smaller side, so a 20 by 10 rectangle gives
					// 5.
					return MathHelper.Min(Collision.Width / 2, Collision.Height / 2);
				} else {
					// NaN makes every comparison in CheckOverWindow false, so such a character is
					// never reported as off screen.
					return float.NaN;
				}
			}
		}

		/// <summary>
		/// Read from _.STG at construction, so reassigning _.STG later does not update this field.
		/// </summary>
		protected STGEngine Engine = _.STG;

		// スクリプト用のメンバ値
		protected float Angle = float.NaN;		// 向いている角度（ラジアン）
		protected float Scale = 1;              // 拡大率

		public CharaBase() {
			Collision = new LiteCollision();
		}

		//
		// スクリプトから呼び出されるプロパティ
		//

		[ScriptMember("x")]
		protected float _X {
			get { return Position.X; }
			set { Position.X = value; }
		}
		[ScriptMember("y")]
		protected float _Y {
			get { return Position.Y; }
			set { Position.Y = value; }
		}
		[ScriptMember("vx")]
		protected float _VX {
			get { return Velocity.X; }
			set { Velocity.X = value; }
		}
		[ScriptMember("vy")]
		protected float _VY {
			get { return Velocity.Y; }
			set { Velocity.Y = value; }
		}
		[ScriptMember("velangle")]
		protected float VelAngle{
			get { return this.ToScrAngle(MathUtil.Angle(Velocity)); }
		}
		[ScriptMember("angle")]
		protected float _Angle{
			get { return this.ToScrAngle(Angle); }
			set { this.Angle = this.FromScrAngle(value); }
		}
		[ScriptMember("r")]
		protected float _R {
			// Write-only: assigning r replaces the collision shape with a circle of that radius.
			set { this.SetCircle(value); }
		}

		//
		// スクリプトから呼び出される各種関数
		//
		
		[ScriptMember("rtod")]
		public float ToScrAngle(float a){
			return a / ANGLE_CONVERT;
		}
		[ScriptMember("dtor")]
		public float FromScrAngle(float a){
			return a * ANGLE_CONVERT;
		}
		[ScriptMember("rand", OptionName = new string[]{"max", "min"}, OptionArgNum = new int[]{1, 1})]
		public float Rand(float max, float min){
			// Each omitted option is NaN. With neither, Next() is called bare; with only min, min
			// is added to Next(); with only max, Next((int)max) is used. With both, Next((int)min,
			// (int)max) is used, which truncates the bounds.
			if(MathUtil.IsNan(max) && MathUtil.IsNan(min)) { return _.Random.Next(); }
			if(MathUtil.IsNan(max)) { return _.Random.Next() + min; }
			if(MathUtil.IsNan(min)) { return _.Random.Next((int)max); }
			return _.Random.Next((int)min, (int)max);
		}
		[ScriptMember("randdis")]
		public float RandDis(float max, float a){
			return MathUtil.NextDistorted(_.STG.Random, max, a);
		}
		[ScriptMember("randpm")]
		public float RandPM(){
			return MathUtil.NextPN(_.STG.Random);
		}
		[ScriptMember("randnml")]
		protected float NormalRand(float average, float div) {
			return (float)MathUtil.NextNormal(_.Random, average, div);
		}
		[ScriptMember("dcos")]
		protected float DCos(float a) {
			return MathUtil.Cos(FromScrAngle(a));
		}
		[ScriptMember("dsin")]
		protected float DSin(float a) {
			return MathUtil.Sin(FromScrAngle(a));
		}
		[ScriptMember("sangle", OptionName = new string[]{"a"}, OptionArgNum = new int[]{1})]
		public void SAngle(float a) {
			if(MathUtil.IsNan(a)) { AdjustAngle(); return; }
			AdjustAngle(this.FromScrAngle(a));		// 角度調整
		}
		[ScriptMember("circle")]
		protected void SetCircle(float r){		// 円形での当たり判定を設定
			Collision.SetAsCicle(r);
		}
		[ScriptMember("rect")]
		protected void SetRect(float w, float h){	// 矩形での当たり判定を設定
			Collision.SetAsRect(w, h);
		}
		// エフェクトを発生
		[ScriptMember("efset", 
			OptionName = new string[]{"from", "afrom", "arg"}, 
			OptionArgNum= new int[]{2, 2, 3})]
		protected void MakeEffect(float name, float rx, float ry, float ax, float ay, float a0, float a1, float a2) {
			Vector2 p = Position;
			// An absolute afrom point replaces the own position, and the from offset is then added
			// to either. Missing offsets and effect arguments count as 0.
			if(!MathUtil.IsNan(ax)) { p = new Vector2(ax, ay); }
			p.X += MathUtil.ValueOr0(rx);
			p.Y += MathUtil.ValueOr0(ry);
			Engine.MakeEffect(LookUp(name), p, MathUtil.ValueOr0(a0), MathUtil.ValueOr0(a1), MathUtil.ValueOr0(a2));
		}

		// 生成時の処理（派生クラスでオーバーライド）
		protected virtual void Set() {
			// Shooter.Set calls this first, so these defaults are in place before its own values.
			Rank = 1;
			Existance = true;
			Angle = float.NaN;
			Scale = 1;
		}

		// 移動方向に進行方向を合わせる
		public void AdjustAngle() {
			// Angle is stored a quarter turn behind the given direction, so a direction of 0
			// stores -pi/2. Draw passes Angle to the texture unchanged.
			Angle = MathUtil.Angle(Velocity) - MathHelper.PiOver2;
		}

		// 移動方向に関わらず進行方向を指定した方向に
		public void AdjustAngle(float a) {
			Angle = a - MathHelper.PiOver2;
		}

		// 自機へのベクトル角度
		protected float GetShip() {
			return MathUtil.Atan2(Engine.Ship.Position.Y - Position.Y, Engine.Ship.Position.X - Position.X);
		}

		// ホーミング
		[ScriptMember("homing", OptionName = new string[]{"to"},	OptionArgNum=new int[]{1})]
		protected void Homing(float v, float limit, float to) {
			float a;
			// A missing to option aims at the ship. to is in degrees, while limit is used as
			// given, so limit is in radians.
			if(MathUtil.IsNan(to)) { a = GetShip(); } else { a = FromScrAngle(to); }
			float na = MathUtil.Angle(Velocity);
			float d = MathUtil.GetAngleDistance(a, na);
			// The new velocity always has speed v. Within limit, the target angle is taken
			// exactly. Otherwise the heading turns by limit toward the sign of d, e.g. limit 0.1
			// and d 0.5 turn it by +0.1.
			if(Math.Abs(d) <= limit) {
				Velocity = MathUtil.GetVector(v, a);
			} else if(d > 0) {
				Velocity = MathUtil.GetVector(v, na + limit);
			} else {
				Velocity = MathUtil.GetVector(v, na - limit);
			}
		}

		// アニメーション画像のセット
		protected void SetTexture(GameTexture tex) {
			Texture = new AnimeTexture(tex);
		}

		// 更新処理
		public virtual void Update() {
			// 画像アニメーションの更新
			if(Texture != null) { Texture.Update(); }

			// 当たり判定追従
			Collision.Position = Position;
		}

		// 描画処理
		public virtual void Draw() {
			// 画像表示
			if(Texture != null) { Texture.Draw(Position, Angle, Scale); }
		}

		// ターゲットへの角度
		protected float GetAngle(CharaBase target) {
			return MathUtil.Atan2(target.Position.Y - Position.Y, target.Position.X - Position.X);
		}

		// ターゲットへの距離
		protected float GetLength(CharaBase target) {
			return (target.Position - Position).Length();
		}

		// ターゲットへの距離（２乗）
		protected float GetLengthSquared(CharaBase target) {
			return (target.Position - Position).LengthSquared();
		}

		// 消滅時間
		protected virtual void Extinct() {

		}

		// 画面外への判定
		public virtual bool CheckOverWindow() {
			// A character counts as outside once it is more than twice Radius past an edge. The
			// left and top edges are 0; the right and bottom come from RealField.
			return Position.X - Radius * 2 > _.STG.Field.RealField.Right || Position.X + Radius * 2 < 0
			|| Position.Y - Radius * 2 > _.STG.Field.RealField.Bottom || Position.Y + Radius * 2 < 0;
		}

		// 相手キャラクターに当たっているかを判定する
		public virtual bool CheckHit(CharaBase target) {
			// Both characters must exist before the shapes are tested, so a character with
			// Existance false never registers a hit.
			return 
				target.Existance && Existance
				&& 
				Collision.GetHit(target.Collision);
		}

		// 相手キャラクターとの当たり判定位置を返す
		protected Vector2 GetHitPoint(CharaBase target) {
			return Collision.GetHitPoint(target.Collision);
		}

		// 音を再生
		protected void PlaySound(SoundEffect sound) {
			_.Audio.Play(sound);
		}
	}
}

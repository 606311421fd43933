/*
 * Shared behaviour for enemies: scripted movement, spawning, damage reduced by defence, rank, and
 * child management. Each Update advances any scripted move, moves by Velocity, runs the script and
 * the base update, then drags relative children by however far this enemy moved that frame. Hits
 * from shots, close attacks and direct calls all go through GainRank and then Damage, which scales
 * by Defence and hands the result to the derived ActualDamage. Extinct runs the derived DeadAction
 * first and only then removes children and their bullets.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Masa.ScriptEngine;
using ObdaDor.Onryo.Engine;
using ObdaDor.Onryo.Engine.Graphic;

namespace ObdaDor.Onryo.Chara
{
	public abstract class EnemyBase : Shooter
	{
		public int Index;		//親から参照できる子の番号。親のもとで使う.
		protected int Count;		//出現からの実質行動時間

		protected int Level;
		protected List<Enemy> Children;	//子機
		public System.Action DeadEvent;

		/// <summary>
		/// Holds the position before this frame's movement, then the frame's displacement, which
		/// Update applies to relative children.
		/// </summary>
		private Vector2 PosDif;	//自分の位置移動を検出するため用
		protected float Defence;	//ダメージに対する防御力。値が大きいほどダメージが入らない

		public bool NearEnable;		//近接攻撃を有効化するかどうか
		public bool TargetEnable;	//誘導を有効化するかどうか

		protected int Flag;		//倒したときに立てるフラグ

		private int flashCount;
		private MoveInfo moveInfo;

		/// <summary>
		/// A hit sets flashCount to FlashInterval, and each Update counts it down. The sprite is
		/// tinted red while the count is above FlashTime, so a hit tints for about four updates and
		/// cannot re-arm until the count drops below zero.
		/// </summary>
		private readonly int FlashInterval = 10;
		private readonly int FlashTime = 6;

		// スクリプトから扱うためのプロパティで表現された値群.

		[ScriptMember("def")]
		protected float _Defence { set { Defence = value; } }
		[ScriptMember("bomb")]
		public float BombDefence { get; protected set;}
		[ScriptMember("blood")]
		protected float BloodEffect { get; set; } //非0のとき血のエフェクトが入る。0は入らない

		[ScriptMember("near")]
		protected float _Near {
			set { NearEnable = (value != 0); }
		}
		[ScriptMember("target")]
		protected float _Target {
			set { TargetEnable = (value != 0); }
		}

		// スクリプトから呼べるメソッド群.

		[ScriptMember("moveto", OptionName = new[] { "ato", "rto", "accel" }, OptionArgNum = new[] { 2, 2, 1 })]
		protected void MoveTo(float total, float ax, float ay, float rx, float ry, float ac) {
			// ax,ayへの移動（ato）、現在位置からの相対距離（rto）、加速度のオプション（accel）
			Vector2 dif;

			// An absolute target wins over a relative one when both are given; with neither, dif
			// is NaN and the call throws. Example: at (100, 50), ato 160 50 gives dif (60, 0). A
			// missing accel defaults to 8.
			if (!Masa.Util.MathUtil.IsNan(ax)) {
				dif = new Vector2(ax, ay) - Position;
			} else {
				dif = new Vector2(rx, ry);
			}
			if (Masa.Util.MathUtil.IsNan(dif.X) || Masa.Util.MathUtil.IsNan(dif.Y)) {
				throw new ArgumentException();
			}

			moveInfo.Set(dif, (int)total, (int)(Masa.Util.MathUtil.IsNan(ac) ? 8 : ac));
		}

		[ScriptMember("clamp")]
		protected void Clamp() {
			Position.X = MathHelper.Clamp(Position.X, Engine.Field.RealField.Left, Engine.Field.RealField.Right);
			Position.Y = MathHelper.Clamp(Position.Y, Engine.Field.RealField.Top, Engine.Field.RealField.Bottom);
		}

		[ScriptMember("make", OptionName = new[] { "from", "afrom", "arg" }, OptionArgNum = new[] { 2, 2, 3 })]
		protected void _Make(float name, float rx, float ry, float ax, float ay, float a0, float a1, float a2) {
			float x = Position.X;
			float y = Position.Y;

			// The from option offsets the current position, then afrom overrides it outright, so
			// afrom wins if both are given; missing args become 0.
			if (!Masa.Util.MathUtil.IsNan(rx)) {
				x += rx; y += ry;
			}
			if (!Masa.Util.MathUtil.IsNan(ax)) {
				x = ax; y = ay;
			}

			MakeEnemy(x, y, LookUp(name), Masa.Util.MathUtil.ValueOr0(a0), Masa.Util.MathUtil.ValueOr0(a1), Masa.Util.MathUtil.ValueOr0(a2));
		}

		[ScriptMember("part", OptionName = new[] { "from", "afrom", "arg" }, OptionArgNum = new[] { 2, 2, 3 })]
		protected float _Part(float name, float rx, float ry, float ax, float ay, float a0, float a1, float a2) {
			float x = Position.X;
			float y = Position.Y;

			if (!Masa.Util.MathUtil.IsNan(rx)) {
				x += rx; y += ry;
			}
			if (!Masa.Util.MathUtil.IsNan(ax)) {
				x = ax; y = ay;
			}

			// Returns the new child's index in Children; indices restart after Children is
			// cleared.
			return MakeChild(x, y, LookUp(name), Masa.Util.MathUtil.ValueOr0(a0), Masa.Util.MathUtil.ValueOr0(a1), Masa.Util.MathUtil.ValueOr0(a2));
		}

		[ScriptMember("make_effect")]
		protected void MakeEffect(float name) {
			Engine.MakeEffect(LookUp(name), Position);
		}

		[ScriptMember("level")]
		protected float _Level { set { Level = (int)value; } }

		[ScriptMember("texture")]
		protected float _Texture {
			set {
				SetTexture(_.Texture.Enemy0[LookUp(value)]);
			}
		}

		[ScriptMember("alpha")]
		protected float Alpha { get; set; }


		/*あるランクによって使われるスクリプト名を返す。
		 *敵の名前はスクリプトからセットされるため、他の敵の名前も、
		 *スクリプトから何らかの方法で利用できるようにしておくことは必須。
		 */
		protected abstract override string LookUp(float id);

		public EnemyBase() {
			Children = new List<Enemy>();
			moveInfo = new MoveInfo();
		}

		protected override void Set() {
			base.Set();
			BloodEffect = 0;
			Children.Clear();
			Defence = 0F;
			BombDefence = 0F;
			NearEnable = true;
			TargetEnable = true;
			Alpha = 1;
			moveInfo.Clear();
		}

		protected void SetFlag() {
			_.STG.Stage.SetFlag(Flag);
		}

		public override void Update() {
			Count++;
			flashCount--;
			PosDif = Position;
			if (moveInfo.IsMoving()) {
				Velocity = moveInfo.Process();
			}
			Position += Velocity;
			Script.Update();
			base.Update();

			PosDif = Position - PosDif;

			ProcessRank();

			// Only existing children flagged relative follow, by the displacement measured across
			// movement, script and base update.
			for (int i = 0; i < Children.Count; i++) {
				if (Children[i].Existance && Children[i].isRelative) {
					Children[i].Position += PosDif;
				}
			}
		}

		protected virtual void ProcessRank() {
			// Rank never stays below 1; both Update and CheckShot reapply this clamp.
			if (Rank < 1) {
				Rank = 1;
			}
		}

		public override void Draw() {
			Color composition;
			if (flashCount > FlashTime) {
				composition = new Color(0.6F, 0.2F, 0.2F, Alpha);
			} else {
				composition = new Color(0F, 0F, 0F, Alpha);
			}
			if (Texture != null) {
				Texture.Draw(Position, composition, Angle, Scale);
			}
			DrawRank();
		}

		public void DrawRank() {
			// 振動演出
			float base_scale = 0.7F + Masa.Util.MathUtil.Vibrate(Count, 60, 0.6F);
			Masa.Util.GraphicUtil.DrawStringCenter(_.Sprite, _.Font[FontType.Small], (int)(AttackRank * 100.0) + "%", Position, Color.White * base_scale);
		}

		protected void MakeEnemy(float x, float y, string name, float arg1, float arg2, float arg3) {
			Engine.Enemys.Set(name, x, y, -1, arg1, arg2, arg3);
		}

		protected int MakeChild(float x, float y, string name, float arg1, float arg2, float arg3) {
			Enemy child = Engine.Enemys.SetChild(this, name, x, y, arg1, arg2, arg3);
			Children.Add(child);
			return Children.Count - 1;
		}

		public void ChangeState(float st) {
			((SimpleEnvironment)Script.Environment).State = st;
		}

		public void CheckShot() {
			// Every active shot is tested; a hit notifies the shot before the damage is applied.
			foreach (var shot in Engine.Shots.ActiveAllShot()) {
				if (CheckHit(shot)) {
					shot.Hit(this);
					HitShot(shot);
				}
			}
			ProcessRank();
		}

		protected void HitShot(Shot s) {
			double damrank = s.Rank;
			float dam = s.Power;

			// BombDefence scales both rank gain and damage for bomb shots: at 0.5, a bomb with
			// power 10 and rank 0.2 gives 5 damage and 0.1 rank.
			if (s.IsBomb) {
				damrank *= 1 - BombDefence;
				dam *= 1 - BombDefence;
			}

			GainRank(damrank);
			Damage(dam, false);
		}

		public void NearAttacked(double damage, double rank) {
			// Close attacks always show the two near effects, then damage with neared true, which
			// Boss uses to convert bullets instead of vanishing them.
			Engine.MakeEffect("neartext", Position);
			Engine.MakeEffect("near", Position);
			GainRank(rank);
			Damage(damage, true);
		}

		public void NoEffectDamage(double damage, double rank) {
			GainRank(rank);
			Damage(damage, false);
		}

		public virtual void GainRank(double r) {
			Rank += r;
		}

		public void Damage(double dam, bool neared) {
			// Example: Defence 0.25 turns 10 into 7.5; at Defence 1 or more nothing reaches
			// ActualDamage and the flash is not triggered.
			double actDam = dam * (1 - Defence);
			if (actDam > 0) {
				ActualDamage(actDam, neared);
				if (flashCount < 0) {
					flashCount = FlashInterval;
				}
			}
		}

		protected void ConvertAllBullet() {
			Engine.Laser.ConvertAllBullet();
			Engine.Bullets.ConvertAllBullet();
		}

		protected void VanishAllBullet() {
			Engine.Bullets.VanishAllBullet();
			Engine.Laser.VanishAllBullet();
		}

		protected void ConvertChildBullet() {
			Engine.Bullets.ConvertChildBullet(this);
			Engine.Laser.ConvertChildBullet(this);
		}

		protected void UnchainChildBullet() {
			Engine.Bullets.UnchainChildBullet(this);
			Engine.Laser.UnchainChildBullet(this);
		}

		//死亡した際は、エフェクトの追加や、視聴者コメの追加
		//アイテムの追加を行った上で必ずこれを呼ぶ
		protected override void Extinct() {
			Extinct(false);
		}

		/// <summary>
		/// Children and bullets are removed only after DeadAction runs, so DeadAction can still use
		/// them.
		/// </summary>
		public virtual void Extinct(bool neared) {
			//DeadActionを継承先で死亡時の動作を記述させる
			//ここで、Rankを参照して死亡時のエフェクトを追加させる
			DeadAction(neared);
			UnchainChildren();
			UnchainChildBullet();
			// Blood needs both a nonzero script value and the config option.
			if (BloodEffect != 0 && _.Config.BloodEffect) {
				Engine.MakeEffect("blood", Position);
			}
		}

		/// <summary>
		/// このオブジェクトと子オブジェクトの弾丸を変換する。
		/// </summary>
		protected void ConvertChildrenBullet() {
			ConvertChildBullet();
			// Recurses through every child, so bullets of the whole child tree are converted.
			for (int i = 0; i < Children.Count; i++) {
				Children[i].ConvertChildrenBullet();
			}
		}

		/// <summary>
		/// 子オブジェクトを消し、その参照を消す
		/// </summary>
		protected void UnchainChildren() {
			// Unlike ReleaseChildren, this extinguishes existing children before unchaining them.
			for (int i = 0; i < Children.Count; i++) {
				if (Children[i].Existance) {
					Children[i].Extinct();
				}
				Children[i].Unchained();
			}
			Children.Clear();
		}

		/// <summary>
		/// 子供の親との関係を切る
		/// </summary>
		protected void ReleaseChildren() {
			foreach (Enemy e in Children) {
				e.Unchained();
			}
			Children.Clear();
		}

		protected abstract void ActualDamage(double actDam, bool neared);

		protected abstract void DeadAction(bool neared);

	}
}

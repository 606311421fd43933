/*
 * Shared base for bullets: Set copies the parent's rank, SetScript attaches or detaches a script,
 * and Update runs the script before the off-screen check. Both removal paths clear Existance and
 * drop the parent reference.
 */
using Masa.ScriptEngine;
using Microsoft.Xna.Framework;

namespace ObdaDor.Onryo.Chara
{
	public abstract class BulletBase : Shooter
	{
		public EnemyBase ParentEnemy;

		/// <summary>
		/// ボスの狙いを変えるスペルが発動した際の動作
		/// </summary>
		public abstract void ConvertItem();

		public BulletBase() {
		}

		protected void Set(float vx, float vy, EnemyBase parent) {
			base.Set();
			Velocity.X = vx;
			Velocity.Y = vy;
			ParentEnemy = parent;
			if (ParentEnemy != null) {
				// A null parent leaves Rank untouched here.
				Rank = ParentEnemy.Rank;
			}
		}

		protected void SetScript(string script) {
			if (script != null) {
				Script = _.STG.Script.GetScript(this, script);
			} else {
				Script = null; //異なるオブジェクトをセットするときは、前のオブジェクトを参照しないようにする
			}
		}

		public override void Update() {
			if (Script != null) {
				Script.Update();
			}
			// Only bullets with OverDelete set are removed off-screen.
			if (OverDelete && CheckOverWindow()) {
				Extinct();
			}
			base.Update();
		}

		protected override void Extinct() {
			Existance = false;
			ParentEnemy = null;
		}

		[ScriptMember("vanish")]
		public virtual void Vanish() {
			Existance = false;
			ParentEnemy = null;
		}

		//近接攻撃での弾本体の死亡時には、親参照を残す（エフェクトが出る親座標用）
		//弾が実際に死ぬ際は、親参照を必ず消す
		public void UnchainParent() {
			ParentEnemy = null;
		}

		protected void MakeEffect(Vector2 pos) {
			Engine.MakeEffect("vanishblue", pos);
		}

	}
}

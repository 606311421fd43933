/*
 * Runs a multi-phase enemy whose life is split into modes declared by its script, each with its
 * own life and a gauge that drains every frame. Set obtains the script and sums the mode lives
 * into MaxLife. Damage or an empty gauge advances ModeIndex through GotoNextMode, which rewards
 * the ship, clears other enemies and bullets, and passes the new index to the boss and body
 * scripts as their state. After the last mode, the boss and its body parts are extinguished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Masa.ScriptEngine;
using ObdaDor.Onryo.Engine;

namespace ObdaDor.Onryo.Chara
{
	public class Boss : EnemyBase
	{
		public static string[] ScriptStringTable;

		#region 定数と状態

		List<ModeSet> Modes;
		int ModeIndex;
		int MaxLife;

		/// <summary>
		/// Body parts survive mode changes: ClearWithoutBody skips them, and only DestroyBody
		/// removes them.
		/// </summary>
		List<Enemy> Body; //ボスの体を参照する。イテレート等で使うので配列.

		protected override string LookUp(float id) {
			if (Masa.Util.MathUtil.IsNan(id)) {
				return null;
			}
			return ScriptStringTable[(int)id];
		}
		#endregion

		#region ボス専用スクリプト名

		[ScriptMember("mode")]
		protected void _Mode(float time, float life, float gauge) {
			Modes.Add(new ModeSet((int)time, life, gauge));
		}

		[ScriptMember("unlock")]
		void UnlockStage() {
			_.STG.Stage.UnlockEnemyMake();
		}

		[ScriptMember("body", OptionName = new[] { "arg" }, OptionArgNum = new[] { 1 })]
		void MakeBody(float name, float a0) {
			Body.Add(Engine.Enemys.SetBody(this, LookUp(name), a0));
		}

		[ScriptMember("make_aura")]
		void MakeAura() {
			Engine.BuddhaAura.Set();
		}

		#endregion

		#region プロパティ

		int TotalLife {
			get {
				int total = 0;
				for (int i = ModeIndex; i < Modes.Count; i++) {
					total += (int)Modes[i].Life;
				}
				return total;
			}
		}

		ModeSet ActiveMode {
			get {
				return Modes[ModeIndex];
			}
		}

		#endregion

		public Boss() {
			Modes = new List<ModeSet>();
			ModeIndex = 0;
			Body = new List<Enemy>();
		}

		public void Set(string name) {
			//以下の3つを、EnemyBase.Setで消すのはおかしい（ボス固有）.
			Body.Clear();
			base.Set();
			Flag = 0;
			Velocity = Vector2.Zero;

			if (_.Texture.Enemy0.ContainsKey(name)) {
				SetTexture(_.Texture.Enemy0[name]);
			}
			// Modes are cleared before GetScript because Setup sums whatever modes exist right
			// after it; modes added later are left out of MaxLife.
			Modes.Clear();
			OverDelete = false;

			ModeIndex = 0;
			Script = _.STG.Script.GetScript(this, name);
			Setup();

			Collision.Position = Position;
		}

		void Setup() {
			MaxLife = 0;
			for (int i = 0; i < Modes.Count; i++) {
				MaxLife += (int)Modes[i].Life;
			}
		}

		public override void Update() {
			base.Update();
			ProcessMode();
		}

		protected override void ProcessRank() {
			base.ProcessRank();
			foreach (Enemy e in Body) {
				e.Rank = Rank;
			}
		}

		public override void Draw() {
			base.Draw();
		}

		public void DrawState() {
			var Images = _.Texture.Game;
			int dif = (int)_.STG.Field.GameDrawDif.X;
			// Example: lives 100, 200 and 100 give MaxLife 400; with the first mode cleared and 50
			// taken from the second, the bar is 250 pixels wide.
			int length = (400 * TotalLife / MaxLife);
			_.Sprite.Draw(Images["bossframe"], new Vector2(dif, 0), Color.White);
			_.Sprite.Draw(Images["bossgauge"], new Rectangle(dif, 1, length, 10), Color.White);

			// Separators mark where each group of later modes ends; with those lives at ModeIndex
			// 0, they land at 100 and 300 pixels.
			int lastLength = 0;
			for (int i = Modes.Count - 1; i > ModeIndex; i--) {
				lastLength += (int)Modes[i].Life;
				_.Sprite.Draw(Images["space"], new Vector2(dif + 400 * lastLength / MaxLife, 1), Color.White);
			}
		}

		void ClearWithoutBody(bool neared) {
			var AllElements = Engine.Enemys.Chara.Where(e => !Body.Contains(e));
			foreach (var elem in AllElements) {
				if (elem.Existance) {
					elem.Extinct(neared);
				}
				elem.Unchained();
			}
		}

		protected void GotoNextMode(bool neared) {
			// This reads the finished mode, so it must run before ModeIndex is incremented.
			_.STG.Ship.GetGauge(ActiveMode.Gauge * AttackRank, Position);
			ModeIndex++;
			UnchainChildren();
			ClearWithoutBody(neared);
			if (neared) {
				ConvertAllBullet();
			} else {
				VanishAllBullet();
			}
			// The boss is extinguished only past the last mode, which runs DeadAction and destroys
			// the body.
			if (ModeIndex >= Modes.Count) {
				Extinct();
			} else {
				PlaySound(SoundEffect.DestroyBossMode);
			}
			Rank = 1;
			ChangeState(ModeIndex);
			foreach (Enemy e in Body) {
				e.ChangeState(ModeIndex);
			}
		}

		private void DestroyBody(bool neared) {
			//Extincはオブジェクトからは自刃表明だが、このオブジェクトからの場合は強制終了.
			foreach (Enemy e in Body) {
				e.Unchained();
				e.Extinct(neared);
			}
			Body.Clear();
		}

		protected void ProcessMode() {
			// The ship is credited with the drained amount each frame; a timeout ends the mode
			// with neared false, so bullets vanish instead of converting.
			ActiveMode.Gauge -= ActiveMode.GaugeDecRate;
			_.STG.Ship.GetGauge(ActiveMode.GaugeDecRate);//modegaugedecreteがゲージに反映される
			if (ActiveMode.Gauge <= 0) {
				GotoNextMode(false);
			}
		}

		protected override void DeadAction(bool neared) {
			PlaySound(SoundEffect.DestroyBoss);
			string effectName;
			// Levels 11 and 13 share bomb11; only levels 12 and 13 record the flag.
			switch (Level) {
			case 11:
				effectName = "bomb11"; break;
			case 12:
				effectName = "bomb12"; break;
			case 13:
				effectName = "bomb11"; break;
			default:
				effectName = "bomb"; break;
			}
			Engine.BeginVibrate();
			Engine.MakeEffect(effectName, Position);
			UnlockStage();
			if (Level == 12) {
				SetFlag();
			}
			if (Level == 13) {
				SetFlag();
			}
		}

		void MakeBuddhaHead() {
			Set("buddha_head");
		}

		protected override void ActualDamage(double actDam, bool neared) {
			if (!Existance) {
				return;
			}
			ActiveMode.Life -= actDam;
			// Damage beyond the mode's life is not carried into the next mode.
			if (ActiveMode.Life <= 0) {
				GotoNextMode(neared);
			}
		}

		public override void Extinct(bool neared) {
			base.Extinct(neared);
			Existance = false;
			DestroyBody(neared);
		}

	}
}

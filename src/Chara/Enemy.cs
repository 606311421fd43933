/*
 * Enemy is a scripted enemy that Set prepares: Set resets its state, picks a texture and loads a
 * script by name. SetAsChild links it to a parent enemy, and SetAsBody links it to a boss. Damage
 * to a body goes entirely to its boss. A child loses life itself and passes a share of that loss
 * to its parent. On death, Extinct pays gauge to the ship, and DeadAction plays a sound and effect
 * by level and runs the script's "dead" label. DeadAction may also fire revenge bullets and vanish
 * or convert bullets. Once it has been on screen, drifting far enough off it removes the enemy
 * quietly.
 */
using System;
using Masa.Util;
using Masa.ScriptEngine;
using Microsoft.Xna.Framework;
using ObdaDor.Onryo.Engine;

namespace ObdaDor.Onryo.Chara
{
	public class Enemy : EnemyBase
	{
		/// <summary>
		/// Set together with MaxLife by the script's "life" member, and lowered by ActualDamage.
		/// </summary>
		protected double Life;
		
		public double MaxLife { get; protected set; }
		
		protected double Gauge;
		
		/// <summary>
		/// Becomes true on the first frame inside the strict bounds. Until then being off-screen
		/// never removes the enemy, so it can enter from outside the field.
		/// </summary>
		private bool emarge;
		
		private EnemyBase Parent;
		
		private Boss BodyBase;
		
		public bool isRelative;
		
		/// <summary>
		/// True while linked as a child or body; Unchained clears it.
		/// </summary>
		public bool Used;
		
		/// <summary>
		/// Fraction of a child's damage passed on to Parent. Set resets it to 0, so nothing is
		/// passed until the script writes "pdamage".
		/// </summary>
		private double ParentDamageRate;
		
		public static string[] ScriptStringTable;
		
		/// <summary>
		/// Equality and the hash both rest on Index alone, so they stay consistent.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj != null && obj is Enemy && ((Enemy)obj).Index == Index) return true;
			return false;
		}

		public override int GetHashCode()
		{
			return Index;
		}
		#region ScriptObject
		/// <summary>
		/// Script values are floats: the getter yields 1 or 0, and any nonzero value sets the flag.
		/// </summary>
		[ScriptMemberAttribute("relative")]
		private float _IsRelative
		{
			get { return isRelative ? 1 : 0; }
			set { isRelative = value != 0f; }
		}

		[ScriptMemberAttribute("pdamage")]
		private float ParentDamage
		{
			set { ParentDamageRate = value; }
		}

		/// <summary>
		/// Writing "life" also resets MaxLife, so each write starts a full bar again.
		/// </summary>
		[ScriptMemberAttribute("life")]
		protected float _Life
		{
			get { return (float)Life; }
			set
			{
				Life = value;
				MaxLife = value;
			}
		}

		[ScriptMemberAttribute("gauge")]
		protected float _Gauge
		{
			set { Gauge = value; }
		}

		/// <summary>
		/// Parent is given a value only by SetAsChild, so these readers suit child enemies only.
		/// </summary>
		[ScriptMemberAttribute("parent_x")]
		protected float ParentX
		{
			get { return Parent.Position.X; }
		}

		[ScriptMemberAttribute("parent_y")]
		protected float ParentY
		{
			get { return Parent.Position.Y; }
		}
		
		/// <summary>
		/// A NaN id means no string. Other ids are truncated to an index, so 2.7 reads entry 2.
		/// </summary>
		protected override string LookUp(float id)
		{
			if (MathUtil.IsNan(id)) return null;
			return ScriptStringTable[(int)id];
		}
		#endregion

		private readonly string RevengeBullet = "suicide";

		public Enemy()
		{

		}

		/// <summary>
		/// Clears links, flags, arguments, velocity and visibility state before loading the script,
		/// so nothing from an earlier Set carries over. The texture changes only if the name exists
		/// in the enemy texture table. Otherwise the current texture is kept.
		/// </summary>
		public void Set(string name, float x, float y, float a0, float a1, float a2, int flag = -1)
		{
			base.Set();
			if (_.Texture.Enemy0.ContainsKey(name))
			{
				SetTexture(_.Texture.Enemy0[name]);
			}
			Parent = null;
			BodyBase = null;
			OverDelete = true;
			Used = false;
			isRelative = false;
			Flag = flag;
			Args[0] = a0;
			Args[1] = a1;
			Args[2] = a2;
			ParentDamageRate = 0;
			Position.X = x;
			Position.Y = y;
			DeadEvent = null;
			Existance = true;
			emarge = false;
			Velocity.X = Velocity.Y = 0f;
			if (_.Difficulty == Difficulty.Extreme)
				Rank = 1.00;
			else
				Rank = 1.00;
			Script = _.STG.Script.GetScript(this, name);
			Collision.Position = Position;
		}
		
		/// <summary>
		/// Set clears Parent, so the link has to be stored after the call.
		/// </summary>
		public void SetAsChild(EnemyBase parent, string name, float x, float y, float a0, float a1, float a2)
		{
			Set(name, x, y, a0, a1, a2);
			Parent = parent;
			Used = true;
		}

		/// <summary>
		/// The body starts at the boss's position, and only the first argument comes from the
		/// caller.
		/// </summary>
		public void SetAsBody(Boss parent, string name, float a0)
		{
			Set(name, parent.Position.X, parent.Position.Y, a0, 0f, 0f);
			BodyBase = parent;
			Used = true;
		}

		public override void Update()
		{
			base.Update();

			// Set always turns OverDelete on, so emarge is what holds back removal.
			if (CheckOverWindowStrict())
			{//画面外で画面に再登場しないとき
				if (emarge && OverDelete)
				{
					ScrollOut();
					return;
				}
			}
			else
			{
				if (!emarge) emarge = true;
			}
		}
		
		/// <summary>
		/// Uses a margin of five radii past each edge: with radius 8, the enemy must be more than
		/// 40 pixels out.
		/// </summary>
		protected bool CheckOverWindowStrict()
		{
			return (
			        Position.X - Radius * 5 > _.STG.Field.RealField.Right ||
			        Position.X + Radius * 5 < 0 ||
			        Position.Y - Radius * 5 > _.STG.Field.RealField.Bottom ||
			        Position.Y + Radius * 5 < 0);
		}

		/// <summary>
		/// Leaves without Extinct, so no gauge, sound, effect or dead label; child bullets are
		/// unchained and children released.
		/// </summary>
		protected void ScrollOut()
		{
			Existance = false;
			SetFlag();
			UnchainChildBullet();
			ReleaseChildren();
		}

		#region Damage
		/// <summary>
		/// Example: a child with 30 life and rate 0.5 takes 50. Its life falls to -20, but only the
		/// 30 it had counts, so the parent receives 15.
		/// </summary>
		protected override void ActualDamage(double actDam, bool neared)
		{
			if (IsBody)
			{
				BodyDamage(actDam, neared);
				return;
			}
			double lifeBefore = Life;
			Life -= actDam;
			if (Parent != null)
			{
				//BossMode Sub Enemys(Child).
				double passedDamage = actDam;
				if (Life <= 0) passedDamage = lifeBefore;
				Parent.Damage(passedDamage * ParentDamageRate, neared);
			}
			// A parent killed by the forwarded damage has already extincted this child.
			if (Life <= 0 && Existance)
			{
				Extinct(neared);
			}
		}
		
		private bool IsBody
		{
			get { return BodyBase != null; }
		}
		
		private void BodyDamage(double dam, bool neared)
		{
			BodyBase.Damage(dam, neared);
		}

		/// <summary>
		/// A body passes rank gain to its boss instead of keeping it.
		/// </summary>
		public override void GainRank(double r)
		{
			if (IsBody)
			{
				BodyBase.GainRank(r);
			}
			else
			{
				base.GainRank(r);
			}
		}
		#endregion
		
		#region Extinct
		/// <summary>
		/// The script's "vanish" kills the enemy as a non-near kill.
		/// </summary>
		[ScriptMemberAttribute("vanish")]
		protected override void Extinct()
		{
			Extinct(false);
		}
		
		public override void Extinct(bool neared)
		{
			base.Extinct(neared);
			Existance = false;
			// Gauge paid is Gauge times AttackRank, given at the enemy's position.
			_.STG.Ship.GetGauge(Gauge * AttackRank, Position);
		}
		
		/// <summary>
		/// After this, damage and rank gain are no longer forwarded.
		/// </summary>
		public void Unchained()
		{
			Used = false;
			BodyBase = null;
			Parent = null;
		}

		protected override void DeadAction(bool neared)
		{
			string effectName;
			// Levels with no case here, such as MidBoss, Boss or Bit, get the Zako sound and
			// effect.
			switch ((EnemyLevel)Level)
			{
				case EnemyLevel.Zako:
					_.Audio.Play(SoundEffect.DestroyZako);
					effectName = "bomb";
					break;
				case EnemyLevel.Small:
					_.Audio.Play(SoundEffect.DestroySmall);
					effectName = "bomb1";
					break;
				case EnemyLevel.Big:
					effectName = "bomb2";
					_.Audio.Play(SoundEffect.DestroyMiddle);
					break;
				case EnemyLevel.Huge:
					effectName = "bomb3";
					_.Audio.Play(SoundEffect.DestroyHuge);
					break;
				default:
					effectName = "bomb";
					_.Audio.Play(SoundEffect.DestroyZako);
					break;
			}
			Engine.MakeEffect(effectName, Position);
			SetFlag();
			// The dead label runs only when the script defines one.
			var deadLabel = Script.GetLabelAction("dead");
			if (deadLabel != null) deadLabel(Script.Environment);
			if (CanRevenge()) RevengeFire();
			// Huge enemies, and Big ones on Extreme, clear every bullet: converted to items on a
			// near kill, vanished otherwise.
			if (Level == (int)EnemyLevel.Huge || (_.Difficulty == Difficulty.Extreme && Level == (int)EnemyLevel.Big))
			{
				if (neared)
				{
					ConvertAllBullet();
				}
				else
				{
					VanishAllBullet();
				}
			}
			else if (neared)
			{
				ConvertChildrenBullet();
			}
			if (neared)
			{
				if (Level == (int)EnemyLevel.Huge)
				{
					ConvertAllBullet();
				}
				else
				{
					ConvertChildrenBullet();
				}
			}
			else
			{
				if (Level == (int)EnemyLevel.Huge)
				{
					VanishAllBullet();
				}
			}
		}

		//一定以上離れた場所でないと爆発しない
		private void RevengeFire()
		{
			// Huge and other levels fire no revenge.
			switch ((EnemyLevel)Level)
			{
				case EnemyLevel.Zako:
					Revenge0();
					return;
				case EnemyLevel.Small:
					Revenge1();
					return;
				case EnemyLevel.Big:
					Revenge2();
					return;
			}
		}

		private bool CanRevenge()
		{
			// Squared distances avoid a square root: with RevengeSeal 100, the ship must be more
			// than 100 away.
			return GetLengthSquared(Engine.Ship) > Engine.Ship.RevengeSeal * Engine.Ship.RevengeSeal;
		}

		private void Revenge0()
		{
			// The chance is AttackRank minus 2: at rank 2.4 it fires 40% of the time, and from 3
			// up always.
			if (AttackRank > 2.0 && _.Random.NextDouble() < AttackRank - 2.0)
			{
				const float speed = 3.6f;
				Fire(GetShip(), speed, double.NaN, RevengeBullet);
			}
		}

		private void Revenge1()
		{
			if (AttackRank > 2.0)
			{
				// Rank 2.5 gives (0.7 * 5) = 3.5, truncated to 3 bullets.
				int count = (int)((AttackRank - 1.8) * 5);
				var rad = Radius;
				for (int i = 0; i < count;++i )
				{
					// Each bullet starts from a random offset near Position built by
					// MathUtil.GetVector, and that point is passed both to GetShip and as the
					// firing position.
					var vec = MathUtil.GetVector((float)(_.Random.NextDouble() * rad), _.Random.Next(10000)) + Position;
					const float speed = 3.7f;
					Fire(GetShip(vec.X, vec.Y), speed, vec.X, vec.Y, double.NaN, RevengeBullet);
				}
			}
		}

		private void Revenge2()
		{
			if (AttackRank > 2.3f)
			{
				// Needs rank above 2.3, then twice the density: rank 2.5 gives about 7.0, so 7
				// bullets.
				int count = (int)((AttackRank - 1.8f) * 10);
				var rad = Radius;
				for (int i = 0; i < count; ++i)
				{
					var vec = MathUtil.GetVector((float)(_.Random.NextDouble() * rad), _.Random.Next(10000)) + Position;
					const float speed = 3.7f;
					Fire(GetShip(vec.X, vec.Y), speed, vec.X, vec.Y, double.NaN, RevengeBullet);
				}
			}
		}
		#endregion

	}
}

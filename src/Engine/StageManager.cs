/*
 * Runs one stage's script and gives it commands, by ScriptMember name, to spawn enemies, call a
 * boss, end the stage, change music and keep three counters. Count and SCount read and write the
 * frame counters of the script environment. Strings that the script names by number are looked up
 * in the shared ScriptStringTable. Calling a boss blocks further spawns until UnlockEnemyMake
 * starts a 60-update countdown, which Update runs down.
 */
using System;
using Masa.Util;
using Masa.ScriptEngine;
using ObdaDor.Onryo.Chara;

namespace ObdaDor.Onryo.Engine
{
	public class StageManager
	{
		const int UnlockQueueTime = 60;

		bool LockEnemyMake;

		int UnlockQueueCount;

		readonly float DEF_Y = -30;

		public int Number { get; set; }

		public static string[] ScriptStringTable;
		/// <summary>
		/// Count is the frame counter of the script environment, and Jump writes it together with
		/// the state.
		/// </summary>
		private float Count { get { return ((SimpleEnvironment)Script.Environment).Frame; } set { ((SimpleEnvironment)Script.Environment).Frame = value; } }

		private float SCount { get { return ((SimpleEnvironment)Script.Environment).StateFrame; } set { ((SimpleEnvironment)Script.Environment).StateFrame = value; } }

		/// <summary>
		/// NaN yields null. Any other value is truncated to an index, so 2.0 reads
		/// ScriptStringTable[2].
		/// </summary>
		private string LookUp(float id)
		{
			if (MathUtil.IsNan(id)) return null;
			return ScriptStringTable[(int)id];
		}

		[ScriptMember("rank",
			OptionName = new string[] { "vel", "num", "width", "pace" },
			OptionArgNum = new int[] { 1, 1, 1, 1, }
		)]
		public void SetRankParams(float vel, float num, float width, float pace)
		{
			Shooter.SetRankParams(vel, num, width, pace);
		}

		[ScriptMember("reset",
			OptionName = new string[] { "num" },
			OptionArgNum = new int[] { 1 }
		)]
		public void Reset(float num)
		{
			if (MathUtil.IsNan(num))
			{
				ClearFlag();
				return;
			}
			Flag[(int)num] = 0;
		}

		[ScriptMember("set",
			OptionName = new string[] { "y", "flag", "arg" },
			OptionArgNum = new int[] { 1, 1, 3 }
		)]	
		public void Set(float x, float name, float y, float flag, float a1, float a2, float a3)
		{
			// NaN arguments fall back to defaults: y becomes DEF_Y (-30), flag becomes -1, which
			// SetFlag ignores, and each arg becomes 0.
			SetEnemy(x, MathUtil.IsNan(y) ? DEF_Y : y, LookUp(name), MathUtil.IsNan(flag) ? -1 : (int)flag,
											MathUtil.IsNan(a1) ? 0 : a1, MathUtil.IsNan(a2) ? 0 : a2, MathUtil.IsNan(a3) ? 0 : a3);
		}

		[ScriptMember("s",
			OptionName = new string[] { "y", "flag", "arg" },
			OptionArgNum = new int[] { 1, 1, 3 })]
		public void Set(float x, float count, float name, float y, float flag, float a1, float a2, float a3)
		{
			SetEnemy(x, MathUtil.IsNan(y) ? DEF_Y : y, LookUp(name), count, MathUtil.IsNan(flag) ? -1 : (int)flag,
											MathUtil.IsNan(a1) ? 0 : a1, MathUtil.IsNan(a2) ? 0 : a2, MathUtil.IsNan(a3) ? 0 : a3);
		}

		[ScriptMember("end")]
		public void EndStage()
		{
			_.STG.GoNextStage(Number + 1);
		}


		[ScriptMember("extra",
			OptionName = new string[] { "arg" },
			OptionArgNum = new int[] { 1 })]
		public void ExtraCall(float arg)
		{
			if (arg == 1)
			{
				_.Audio.PlayMusic(BGMList.Stage4Final);
				return;
			}
			// Any arg other than 1 builds the extra background. On stage 4 the music is stopped
			// first.
			if (Number == 4)	_.Audio.StopMusic();
			_.STG.BackGround.ExtraMake();
		}

		[ScriptMember("boss")]
		public void Boss(float id)
		{
			SetBoss(LookUp(id));
		}

		[ScriptMember("flag0")]
		public float Flag0 { get { return Flag[0]; } set { Flag[0] = value; } }

		[ScriptMember("flag1")]
		public float Flag1 { get { return Flag[1]; } set { Flag[1] = value; } }

		[ScriptMember("flag2")]
		public float Flag2 { get { return Flag[2]; } set { Flag[2] = value; } }

		readonly ScriptRunner Script;

		public StageManager(int number)
		{
			Number = number;
			string fileName = "";
			// Stages 1 to 4 map to the script names "1" to "4". Any other number asks for an empty
			// name.
			switch (number)
			{
				case 1:
					fileName = "1"; break;
				case 2:
					fileName = "2"; break;
				case 3:
					fileName = "3"; break;
				case 4:
					fileName = "4"; break;
			}
			Script = _.STG.Script.GetScript(this, fileName);
			Flag = new float[3];
			ClearFlag();
		}

		public float[] Flag;

		private void ClearFlag()
		{
			for (int i = 0; i < Flag.Length; i++) Flag[i] = 0;
		}

		private void SetEnemy(float x, float y, string name, int flag, float a1, float a2, float a3)
		{
			if (!LockEnemyMake) _.STG.Enemys.Set(name, x, y, flag, a1, a2, a3);
		}

		private void SetEnemy(float x, float y, string name,float count, int flag,float a1,float a2,float a3)
		{
			// count is truncated before the comparison, so 30.7 matches a state frame of 30.
			if(!LockEnemyMake && (int)count == SCount)
				_.STG.Enemys.Set(name, x, y, flag, a1, a2, a3);
		}



		/// <summary>
		/// A boss blocks every later spawn command. Spawns open again only 60 updates after
		/// UnlockEnemyMake is called.
		/// </summary>
		private void SetBoss(string name)
		{
			_.STG.Enemys.SetBoss(name);
			LockEnemyMake = true;
		}

		public void UnlockEnemyMake()
		{
			UnlockQueueCount = UnlockQueueTime;
		}

		[ScriptMember("fly")]
		private void Jump(float to,float state)
		{
			Count = to;
			((SimpleEnvironment)Script.Environment).State = state;
		}

		int lastState;
		public void Update()
		{
			Script.Update();
			// lastState starts at 0, so a script that begins in state 0 logs nothing until it
			// first leaves that state.
			if ((int)Script.State != lastState)
			{
				OnStateChanged((int)Script.State);
				lastState = (int)Script.State;
			}
			// UnlockEnemyMake sets this count to 60, and the lock lifts on the 60th following
			// Update.
			if (UnlockQueueCount > 0)
			{
				UnlockQueueCount--;
				if (UnlockQueueCount == 0) LockEnemyMake = false;	
			}
		}

		public void SetFlag(int number)
		{
			// -1 is the flag that set and s pass when none is given. Any other number must index
			// the three-element Flag array.
			if (number == -1) return;
			Flag[number]++;
		}

		private void OnStateChanged(int now)
		{
			_.Log("State " + now.ToString());
		}
	}
}

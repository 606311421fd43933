/*
 * Loads the play scripts into a ScriptManager. It first builds the string tables that each script
 * type gets at load time, then loads the background, stage, enemy, bullet and spirit scripts.
 * Names come from the manager's script directories and from texture files on disk. SetTable has to
 * run before any of the loads, because each load receives one of those tables.
 */
using System.IO;
using System.Linq;
using Masa.ScriptEngine;
using ObdaDor.Onryo.Chara;
using ObdaDor.Onryo.Engine.Graphic.BackGround;

namespace ObdaDor.Onryo.Engine
{
	class ScriptLoader
	{
		readonly ScriptManager manager;
		public ScriptLoader(ScriptManager man)
		{
			manager = man;
		}
		private string[] GetScriptItemList(string dir)
		{
			return manager.EnumrateDirectoryScriptByKey(dir).ToArray();
		}
		public string[] GetEnemyNameList()
		{
			return GetScriptItemList("enemy");
		}
		public string[] GetBulletNameList()
		{
			return GetScriptItemList("bullet").Concat(GetScriptItemList("laser")).ToArray();
		}

		public string[] GetEnemyTextureList()
		{
			return Directory.EnumerateFiles("data/texture/char/enemy", "*.xnb", SearchOption.AllDirectories).Select(i => Path.GetFileNameWithoutExtension(i)).ToArray();
		}

		public System.Collections.Generic.IEnumerable<string> GetEffectList()
		{
			return GetScriptItemList("effect");
		}

		public void LoadPlayScript()
		{
			// Background scripts use BackGroundGenerator.Table, which is not built here.
			SetTable();
			LoadBackGround();
			LoadStageScript();
			LoadEnemyScript();
			LoadBulletScript();
			LoadBackGroundScript();
			LoadCameraScript();
			LoadSpiritScript();
		}

		private void SetTable()
		{
			CharaBase.Table = GetEffectList().ToArray();
			// The shooter table lists effect names, then bullet and laser script names, then
			// bullet texture names.
			Shooter.ScriptStringTable = CharaBase.Table.Concat(GetBulletNameList()).Concat(BulletManager.BulletTextureNameTable).ToArray();
			// Enemy scripts see enemy names, then the whole shooter table, then enemy texture
			// names, then "head_jet".
			Enemy.ScriptStringTable = GetEnemyNameList().Concat(Shooter.ScriptStringTable).Concat(GetEnemyTextureList()).Concat(new[] { "head_jet" }).ToArray();
			// Boss uses the very same array, not a copy.
			Boss.ScriptStringTable = Enemy.ScriptStringTable;
			// Stage scripts can refer to ordinary enemy scripts and boss scripts by name.
			StageManager.ScriptStringTable = GetEnemyNameList().Concat(GetScriptItemList("enemy\\boss")).ToArray();
		}

		private void LoadCameraScript()
		{
		}

		private void LoadBackGroundScript()
		{
		}

		private void LoadEnemyScript()
		{
			// The target-info caches for Enemy and Boss are built before their scripts are loaded.
			ExpressionTreeMaker.MakeTargetInfoCache(typeof(Enemy));
			ExpressionTreeMaker.MakeTargetInfoCache(typeof(Boss));
			manager.LoadFromDirectory("enemy", typeof(Enemy), Enemy.ScriptStringTable, new[] { "dead" });
			manager.LoadFromDirectory("enemy\\boss", typeof(Boss), Boss.ScriptStringTable);
		}

		private void LoadStageScript()
		{
			manager.LoadFromDirectory("stage", typeof(StageManager), StageManager.ScriptStringTable);
		}

		private void LoadBulletScript()
		{
			ExpressionTreeMaker.MakeTargetInfoCache(typeof(Bullet));
			ExpressionTreeMaker.MakeTargetInfoCache(typeof(Laser));
			manager.LoadFromDirectory("bullet", typeof(Bullet), Shooter.ScriptStringTable);
			manager.LoadFromDirectory("laser", typeof(Laser), Shooter.ScriptStringTable);
		}

		private void LoadSpiritScript()
		{
			manager.Load("spirit\\spirit_item.mss", typeof(Spirit));
		}

		private void LoadBackGroundParticle()
		{
		}

		private void LoadBackGround()
		{
			manager.LoadFromDirectory("background", typeof(BackGroundGenerator), BackGroundGenerator.Table);
		}

		private void LoadEffectMaker()
		{
		}
	}
}

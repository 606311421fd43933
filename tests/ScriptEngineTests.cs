/*
 * Writes small .mss scripts into a temp directory and loads them with ScriptManager using the same
 * string tables and target caches as the game. It then wires up a bare STGEngine with
 * GetUninitializedObject and reflection. Each test calls MakeWorld first, which replaces _.STG,
 * and then drives StageManager, EnemyManager, Enemy, Laser or Boss updates directly. Results are
 * read from the active enemy and bullet pools.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Config;
using Masa.ScriptEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ObdaDor.Onryo;
using ObdaDor.Onryo.Chara;
using ObdaDor.Onryo.Engine;
using ObdaDor.Onryo.Engine.Graphic;
using Xunit;

namespace Tests
{
	// Scripts run on the game's own StageManager, Enemy and Boss. There is no graphics device here,
	// so the STG engine around them is made of bare objects holding only what these paths touch.
	public class ScriptEngineTests
	{
		/// <summary>
		/// The static initializer writes the scripts once per test run and overwrites any earlier
		/// copies.
		/// </summary>
		static readonly string Dir = WriteScripts();

		static string WriteScripts()
		{
			var dir = Path.Combine(Path.GetTempPath(), "onryo_script_tests");
			Directory.CreateDirectory(Path.Combine(dir, "enemy", "boss"));
			Directory.CreateDirectory(Path.Combine(dir, "stage"));
			Directory.CreateDirectory(Path.Combine(dir, "laser"));
			// According to the first test, state 0 spawns nothing for 30 updates and then two zako
			// on the 31st, the second one at the y given by ":y 50"; fly then moves to state 1,
			// which spawns a third zako.
			File.WriteAllText(Path.Combine(dir, "stage", "1.mss"),
				"state 0:\n" +
				"s 100 30 \"zako\"\n" +
				"s 300 30 \"zako\" :y 50\n" +
				"@31 fly 0 1\n" +
				"state 1:\n" +
				"s 200 0 \"zako\"\n");
			// Life 10 is used up by two hits of 5. Three bullets fire on frame 1, and the dead
			// label fires four.
			File.WriteAllText(Path.Combine(dir, "enemy", "zako.mss"),
				"life = 10\n" +
				"state 0:\n" +
				"@1 fire 90 3 :way 3 30\n" +
				"label dead:\n" +
				"fire 270 2 :way 4 40\n");
			// The parent spawns "kid" as a part on frame 0; only kid has a dead label, so four
			// bullets mean one death script ran.
			File.WriteAllText(Path.Combine(dir, "enemy", "parent.mss"), "life = 5\nstate 0:\n@0 part \"kid\"\n");
			File.WriteAllText(Path.Combine(dir, "enemy", "kid.mss"), "life = 5\npdamage = 1\nlabel dead:\nfire 270 2 :way 4 40\n");
			File.WriteAllText(Path.Combine(dir, "enemy", "still.mss"), "state 0:\n@0 speed = 3\n");
			// Length 1 gives the laser a single point.
			File.WriteAllText(Path.Combine(dir, "laser", "short.mss"), "width 5\nlength 1\n");
			// In the boss test, 60 damage ends the first mode and moves the boss to state 1; 60
			// more leaves it alive, and a further 30 kills it.
			File.WriteAllText(Path.Combine(dir, "enemy", "boss", "boss.mss"),
				"mode 600 50 30\n" +
				"mode 600 80 30\n" +
				"state 0:\n" +
				"@0 x = 100\n" +
				"state 1:\n" +
				"@0 x = 300\n");
			return dir;
		}

		static T Bare<T>()
		{
			// No constructor runs, so every field keeps its default value until a test sets it.
			return (T)RuntimeHelpers.GetUninitializedObject(typeof(T));
		}

		// Loads the scripts as ScriptLoader does, into a fresh engine with empty pools.
		static void MakeWorld()
		{
			// Script paths are built with backslashes and end in one.
			var sm = new ScriptManager(Dir.Replace('/', '\\') + "\\");
			// "ndl_r" is added to the enemy table and matches the only bullet texture registered
			// below.
			Enemy.ScriptStringTable = sm.EnumrateDirectoryScriptByKey("enemy").Concat(new[] { "ndl_r" }).ToArray();
			Boss.ScriptStringTable = Enemy.ScriptStringTable;
			// The stage table lists both enemy and boss scripts, so stage scripts can name either
			// kind.
			StageManager.ScriptStringTable = sm.EnumrateDirectoryScriptByKey("enemy").Concat(sm.EnumrateDirectoryScriptByKey("enemy\\boss")).ToArray();
			ExpressionTreeMaker.MakeTargetInfoCache(typeof(Enemy));
			ExpressionTreeMaker.MakeTargetInfoCache(typeof(Boss));
			ExpressionTreeMaker.MakeTargetInfoCache(typeof(Laser));
			sm.LoadFromDirectory("laser", typeof(Laser), Enemy.ScriptStringTable);
			sm.LoadFromDirectory("stage", typeof(StageManager), StageManager.ScriptStringTable);
			// "dead" is passed to the enemy scripts as a label name; the dead-label tests depend
			// on it.
			sm.LoadFromDirectory("enemy", typeof(Enemy), Enemy.ScriptStringTable, new[] { "dead" });
			sm.LoadFromDirectory("enemy\\boss", typeof(Boss), Boss.ScriptStringTable);

			var stg = Bare<STGEngine>();
			stg.Script = sm;
			stg.Difficulty = Difficulty.Normal;
			stg.Field = Bare<Field>();
			stg.Status = Bare<GameState>();
			_.STG = stg;
			var flags = BindingFlags.Instance | BindingFlags.NonPublic;
			// CharaManager is non-public, so its type is read from the field and its public fields
			// are filled in one by one.
			var charaField = typeof(STGEngine).GetField("CharaManager", flags);
			var chara = RuntimeHelpers.GetUninitializedObject(charaField.FieldType);
			var laser = Bare<LaserManager>();
			// An empty laser array means there are no laser slots.
			laser.Chara = new Laser[0];
			charaField.FieldType.GetField("Ship").SetValue(chara, Bare<Masakado>());
			charaField.FieldType.GetField("Enemys").SetValue(chara, new EnemyManager());
			charaField.FieldType.GetField("Bullets").SetValue(chara, new BulletManager());
			charaField.FieldType.GetField("Laser").SetValue(chara, laser);
			charaField.SetValue(stg, chara);
			var effects = typeof(STGEngine).GetField("GameEffectManager", flags);
			effects.SetValue(stg, RuntimeHelpers.GetUninitializedObject(effects.FieldType));

			_.Texture = Bare<TextureManager>();
			_.Texture.Enemy0 = new System.Collections.Generic.Dictionary<string, GameTexture>();
			_.Texture.Bullet = new System.Collections.Generic.Dictionary<string, BulletTexture> { { "ndl_r", new BulletTexture(null, 4, 0) } };
			_.Logger = Bare<Logger>();
			_.Config = new ConfigManager();
			_.Config.SetDefault();
			_.Config.Effect = EffectMode.None;
			if (_.Audio == null) new AudioManager();
			// The number 1 matches the stage/1.mss script written above.
			stg.Stage = new StageManager(1);
		}

		static Enemy[] Enemies()
		{
			return _.STG.Enemys.ActiveItem().ToArray();
		}

		static Bullet[] Bullets()
		{
			return _.STG.Bullets.ActiveItem().ToArray();
		}

		[Fact]
		public void StageScriptSpawnsEnemiesAtTheirFrameAndFlyRestartsTheStateFrame()
		{
			MakeWorld();
			var stage = _.STG.Stage;
			// After 30 updates no enemy has spawned yet; they appear on the 31st.
			for (int i = 0; i < 30; i++) stage.Update();
			Assert.Empty(Enemies());
			stage.Update();
			Assert.Equal(new[] { "100 -30", "300 50" }, Enemies().Select(e => e.Position.X + " " + e.Position.Y));
			stage.Update();
			Assert.Equal(2, Enemies().Length);
			// fly switched to state 1 on frame 31; its frame 0 is the next update.
			stage.Update();
			// Nothing moves sideways, so the x values stay 100, 300 and 200 in spawn order.
			Assert.Equal(new[] { 100f, 300f, 200f }, Enemies().Select(e => e.Position.X));
		}

		[Fact]
		public void EnemyScriptFiresItsBulletsOnItsFrame()
		{
			MakeWorld();
			_.STG.Enemys.Set("zako", 200, 100);
			// This first update runs frame 0, so the frame 1 volley only comes on the next update.
			_.STG.Enemys.Update();
			Assert.Empty(Bullets());
			_.STG.Enemys.Update();
			var bullets = Bullets();
			Assert.Equal(3, bullets.Length);
			// With speed 3, a bullet has Y above 2.5 only within about 33 degrees of straight down
			// (3 × cos 33.6° = 2.5).
			Assert.All(bullets, b => Assert.True(b.Velocity.Y > 2.5f && b.ParentEnemy == Enemies()[0]));
		}

		[Fact]
		public void DeadLabelRunsWhenTheEnemyDies()
		{
			MakeWorld();
			var enemy = _.STG.Enemys.Set("zako", 200, 100);
			// Half of the 10 life is gone, and the dead label has not run yet.
			enemy.Damage(5, false);
			Assert.Empty(Bullets());
			enemy.Damage(5, false);
			Assert.False(enemy.Existance);
			// The second hit empties the life, so the enemy leaves and its dead label fires its
			// four bullets.
			Assert.Equal(4, Bullets().Length);
			Assert.All(Bullets(), b => Assert.True(b.Velocity.Y < -1.5f));
		}

		[Fact]
		public void APartWhoseDamageKillsItsParentDiesOnce()
		{
			MakeWorld();
			var parent = _.STG.Enemys.Set("parent", 200, 100);
			// The parent's frame 0 runs on this update and spawns the kid.
			_.STG.Enemys.Update();
			var kid = Enemies().Single(e => !ReferenceEquals(e, parent));
			// Ten damage kills the kid; the parent dies along with it, and the count of 4 bullets
			// shows that the kid's death volley came out only once.
			kid.Damage(10, false);
			Assert.False(parent.Existance || kid.Existance);
			Assert.Equal(4, Bullets().Length);
		}

		[Fact]
		public void SpeedSetOnAStillEnemyLeavesItStill()
		{
			MakeWorld();
			var enemy = _.STG.Enemys.Set("still", 200, 100);
			_.STG.Enemys.Update();
			// Setting speed on an enemy with zero velocity leaves the velocity at zero.
			Assert.Equal(Vector2.Zero, enemy.Velocity);
		}

		[Fact]
		public void ALaserOfOnePointGivesItsTwoVertices()
		{
			MakeWorld();
			var laser = new Laser();
			laser.Set(new Vector2(200, 100), 0, 3, null, "short", 0, 0);
			laser.Update();
			// A laser with one point still yields two vertices.
			Assert.Equal(2, laser.SetVertex(new VertexPositionColorTexture[2], 0));
		}

		[Fact]
		public void BossModesFromItsInitPartEndOneByOneAndEachStartsItsState()
		{
			MakeWorld();
			_.STG.Enemys.SetBoss("boss");
			var boss = _.STG.Enemys.Boss;
			// The first update runs state 0 frame 0, which sets x to 100.
			boss.Update();
			Assert.Equal(100, boss.Position.X);
			boss.Damage(60, false);
			// Once the first mode has ended, the next update runs state 1 frame 0, which sets x to
			// 300.
			boss.Update();
			Assert.Equal(300, boss.Position.X);
			boss.Damage(60, false);
			Assert.True(boss.Existance);
			boss.Damage(30, false);
			Assert.False(boss.Existance);
		}
	}
}

/*
 * Loads textures into named dictionaries through the game's ContentManager. The constructor
 * registers the instance as @_.Texture and loads what the title screen needs: system, title and
 * particle textures. LoadGameItems creates fresh game dictionaries and fills them before play.
 * Folder-based loaders use each file's name without its extension as the key. Enemies, ships,
 * bullets and other characters come from fixed name lists, with sheet divisions and animation
 * frames where needed. Most dictionaries are filled through Add, so a repeated key throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Masa.Util;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ObdaDor.Onryo.Chara;

namespace ObdaDor.Onryo.Engine.Graphic
{
	public class TextureManager
	{
		public Dictionary<string, Texture2D> Game;
		public Dictionary<string, Texture2D> Title;
		public Dictionary<string, Texture2D> System;
		public Dictionary<string, Texture2D> Effect;

		public Dictionary<string, GameTexture> Ship;
		public Dictionary<string, GameTexture> Enemy0;
		public Dictionary<string, GameTexture> Chara;

		/// <summary>
		/// Each bullet's draw order Z is its position in the list in LoadBullet, so Z runs from 0
		/// to Count - 1 and stays below BulletTexture.MaxZ.
		/// </summary>
		public Dictionary<string, BulletTexture> Bullet;

		private readonly ContentManager Content;

		public Dictionary<string, Texture2D> Particle;
		public Dictionary<string, Texture2D> Ground;
		public Dictionary<string, Texture2D> BillBoard;
		public Dictionary<string, TextureCube> Sky;

		public TextureManager()
		{
			@_.Texture = this;
			this.Content = @_.Game.Content;
			this.LoadTitleItems();
		}

		private void LoadTitleItems()
		{
			this.System = new Dictionary<string, Texture2D>();
			this.Title = new Dictionary<string, Texture2D>();
			this.Particle = new Dictionary<string, Texture2D>();

			this.LoadSystem();
			this.LoadTitle();
			this.LoadParticle();
		}

		public void LoadGameItems()
		{
			// Every game dictionary is replaced, so a second call reloads into empty dictionaries
			// instead of adding to the old ones.
			this.Game = new Dictionary<string, Texture2D>();
			this.Ship = new Dictionary<string, GameTexture>();
			this.Bullet = new Dictionary<string, BulletTexture>();
			this.Chara = new Dictionary<string, GameTexture>();
			this.Effect = new Dictionary<string, Texture2D>();
			this.Ground = new Dictionary<string, Texture2D>();
			this.Sky = new Dictionary<string, TextureCube>();
			this.BillBoard = new Dictionary<string, Texture2D>();
			this.Enemy0 = new Dictionary<string, GameTexture>();

			this.LoadGame();
			this.LoadEnemy0();
			this.LoadEnemy1();
			this.LoadShip();
			this.LoadBullet();
			this.LoadChara();
			this.LoadEffect();
			this.LoadGround();
			this.LoadSky();
			this.LoadBillBoard();
		}

		private void LoadBillBoard()
		{
			this.LoadAll(i =>
			{
				// The indexer is used here instead of Add, so two files with the same base name
				// overwrite each other instead of throwing.
				this.BillBoard[i] = this.LoadTexture("bill\\" + i);
			},
			"bill");
		}

		private void LoadGround()
		{
			this.LoadAll(g =>
			{
				this.Ground.Add(g, this.LoadTexture("ground\\" + g));
			},
			"ground");
		}

		private void LoadSky()
		{
			this.LoadAll(s =>
			{
				// Sky textures are loaded as cube maps.
				this.Sky.Add(s, @_.Game.Content.Load<TextureCube>("texture\\sky\\" + s));
			},
			"sky");
		}

		private void LoadEffect()
		{
			// Unlike LoadAll, this reads a fixed data/texture/effect path and only its .xnb files.
			// It reads the top level only, which leaves the effect/particle subfolder to
			// LoadParticle.
			foreach (var name in global::System.IO.Directory.EnumerateFiles("data/texture/effect", "*.xnb").Select(i => global::System.IO.Path.GetFileNameWithoutExtension(i)))
			{
				this.Effect.Add(name, this.LoadTexture("effect\\" + name));
			}
		}

		private void LoadParticle()
		{
			this.LoadAll(n =>
			{
				this.Particle.Add(n, this.LoadTexture("effect\\particle\\" + n));
			},
			"effect/particle");
		}

		private void LoadTitle()
		{
			this.LoadAll(this.LoadTitleTexture, "system/title");
		}

		private void LoadGame()
		{
			this.LoadAll(this.LoadGameTexture, "system/game");
		}

		private void LoadSystem()
		{
			// Only files directly in texture/system are read, so the title and game subfolders do
			// not end up in System.
			foreach (var fileName in global::System.IO.Directory.EnumerateFiles(@_.Game.Content.RootDirectory + "/texture/system/"))
			{
				this.LoadSystemTexture(global::System.IO.Path.GetFileNameWithoutExtension(fileName));
			}
		}

		private void LoadAll(Action<string> act, string dir)
		{
			// Every file in the folder is read whatever its extension, so two files that share a
			// base name would reach Add twice and throw.
			foreach (var fileName in global::System.IO.Directory.EnumerateFiles(@_.Game.Content.RootDirectory + "/texture/" + dir))
			{
				act(global::System.IO.Path.GetFileNameWithoutExtension(fileName));
			}
		}

		private void LoadTitleTexture(string name)
		{
			this.Title.Add(name, LoadTexture("system\\title\\" + name));
		}

		private void LoadGameTexture(string name)
		{
			this.Game.Add(name, LoadTexture("system\\game\\" + name));
		}

		private void LoadAll(Action<string, int, AnimeFrame[], int> act, string dir)
		{
			foreach (var fileName in global::System.IO.Directory.EnumerateFiles(@_.Game.Content.RootDirectory + "/texture/" + dir))
			{
				// Each file is passed with one horizontal division, no animation frames and one
				// vertical division.
				act(global::System.IO.Path.GetFileNameWithoutExtension(fileName), 1, NoAnime, 1);
			}
		}

		private void LoadEnemy0()
		{
			this.LoadEnemyTexture("crow0", 1, NoAnime);
			this.LoadEnemyTexture("crow1", 1, NoAnime);
			this.LoadEnemyTexture("stoba0", 1, NoAnime);
			this.LoadEnemyTexture("stoba1", 1, NoAnime);
			this.LoadEnemyTexture("fire0", 1, NoAnime);
			this.LoadEnemyTexture("fire1", 1, NoAnime);
			this.LoadEnemyTexture("b_hawk", 1, NoAnime);
			this.LoadEnemyTexture("b_ghost", 1, NoAnime);
			this.LoadEnemyTexture("bit_ghost", 1, NoAnime);
			this.LoadEnemyTexture("blue_spider", 1, NoAnime);
			this.LoadEnemyTexture("red_spider", 1, NoAnime);
			this.LoadEnemyTexture("b_skater", 1, NoAnime);
			this.LoadEnemyTexture("b_horse", 1, NoAnime);
			this.LoadEnemyTexture("horse_head", 1, NoAnime);
			this.LoadEnemyTexture("cat1", 1, NoAnime);
			this.LoadEnemyTexture("cat2", 1, NoAnime);
			this.LoadEnemyTexture("cat3", 1, NoAnime);
			this.LoadEnemyTexture("cat4", 1, NoAnime);
			this.LoadEnemyTexture("shika1", 1, NoAnime);
			this.LoadEnemyTexture("shika2", 1, NoAnime);
			this.LoadEnemyTexture("shiki1", 1, NoAnime);
			this.LoadEnemyTexture("shiki2", 1, NoAnime);
			this.LoadEnemyTexture("miko1", 1, NoAnime);
			this.LoadEnemyTexture("miko2", 1, NoAnime);
			this.LoadEnemyTexture("miko3", 1, NoAnime);
			this.LoadEnemyTexture("kitsune_big1", 1, NoAnime);
			this.LoadEnemyTexture("kitsune_big2", 1, NoAnime);
			this.LoadEnemyTexture("b_nushi", 1, NoAnime);
			this.LoadEnemyTexture("crow2", 1, NoAnime);
			this.LoadEnemyTexture("genin1", 1, NoAnime);
			this.LoadEnemyTexture("genin2", 1, NoAnime);
			this.LoadEnemyTexture("taiko", 1, NoAnime);
			this.LoadEnemyTexture("bushi1", 1, NoAnime);
			this.LoadEnemyTexture("bushi2", 1, NoAnime);
			this.LoadEnemyTexture("bushi3", 1, NoAnime);
			this.LoadEnemyTexture("moku1", 1, NoAnime);
			this.LoadEnemyTexture("moku2", 1, NoAnime);
			this.LoadEnemyTexture("shiten0", 1, NoAnime);
			this.LoadEnemyTexture("shiten1", 1, NoAnime);
			this.LoadEnemyTexture("shiten2", 1, NoAnime);
			this.LoadEnemyTexture("bit_shi", 1, NoAnime);
			// The two Buddha textures use four horizontal divisions and the same nine-step pattern
			// of first values; only the second values differ.
			this.LoadEnemyTexture("buddha_head", 4,
				new[]
				{
					new AnimeFrame(1, 20), new AnimeFrame(2, 12),
					new AnimeFrame(1, 15), new AnimeFrame(3, 8),
					new AnimeFrame(1, 18), new AnimeFrame(3, 23),
					new AnimeFrame(1, 5), new AnimeFrame(2, 10),
					new AnimeFrame(0, 15),
				});
			this.LoadEnemyTexture("mini_buddha", 1, NoAnime);
			this.LoadEnemyTexture("rahatsu", 1, NoAnime);
			this.LoadEnemyTexture("buddha", 4,
				new[]
				{
					new AnimeFrame(1, 40), new AnimeFrame(2, 25),
					new AnimeFrame(1, 30), new AnimeFrame(3, 15),
					new AnimeFrame(1, 35), new AnimeFrame(3, 45),
					new AnimeFrame(1, 10), new AnimeFrame(2, 20),
					new AnimeFrame(0, 30),
				});
		}

		private void LoadEnemy1()
		{
		}

		private void LoadShip()
		{
			this.LoadShipTexture("masakado", 1, NoAnime);
			this.LoadShipTexture("nanashi", 1, NoAnime);
			this.LoadShipTexture("nanashi_shadow", 1, NoAnime);
			this.LoadShipTexture("michizane", 1, NoAnime);

			this.LoadShipTexture("nwshot", 1, NoAnime);
			this.LoadShipTexture("zwshot", 1, NoAnime);
			this.LoadShipTexture("zsshot", 1, NoAnime);
			// wshot has three horizontal divisions and sshot has two; every other ship texture is
			// a single image.
			this.LoadShipTexture("wshot", 3, NoAnime);
			this.LoadShipTexture("sshot", 2, NoAnime);

			this.LoadShipTexture("nearcounter", 1, NoAnime);
			this.LoadShipTexture("sbom1", 1, NoAnime);
			this.LoadShipTexture("target", 1, NoAnime);
			this.LoadShipTexture("hit", 1, NoAnime);
		}

		private void LoadBullet()
		{
			// Pairs of texture name and hit radius. For example, mid_r gets radius 8 and Z 2,
			// while ndl_b comes last with Z 12 and is drawn in front.
			Tuple<string, int>[] bulletList =
			{
				Tuple.Create("big_r", 20), Tuple.Create("big_b", 20),
				Tuple.Create("mid_r", 8), Tuple.Create("mid_b", 8),
				Tuple.Create("fugu_r", 3), Tuple.Create("fugu_b", 3),
				Tuple.Create("fuda_r", 4), Tuple.Create("fuda_b", 4),
				Tuple.Create("suicide", 2),
				Tuple.Create("sml_r", 3), Tuple.Create("sml_b", 3),
				Tuple.Create("ndl_r", 2), Tuple.Create("ndl_b", 2),
			};

			for (int i = 0; i < bulletList.Length; i++)
			{
				this.LoadBulletTexture(bulletList[i].Item1, bulletList[i].Item2, i);
			}
		}

		private void LoadChara()
		{
			this.LoadCharaTexture("laser", 1, NoAnime);
			this.LoadCharaTexture("drillLaser", 1, NoAnime);
			this.LoadCharaTexture("icon", 1, NoAnime);
			this.LoadCharaTexture("spirit", 1, NoAnime);
		}

		/// <summary>
		/// Shared empty frame list for textures without animation.
		/// </summary>
		private static readonly AnimeFrame[] NoAnime = new AnimeFrame[0];

		private void LoadCharaTexture(string name, int divx, AnimeFrame[] frame)
		{
			this.Chara.Add(name, this.LoadTexture("char\\other\\" + name, divx, 1, frame));
		}

		private void LoadSystemTexture(string fileName)
		{
			this.System.Add(fileName, this.LoadTexture("system\\" + fileName));
		}

		private void LoadEnemyTexture(string fileName, int divx, AnimeFrame[] frame, int divy = 1)
		{
			this.Enemy0.Add(fileName, this.LoadTexture("char\\enemy\\" + fileName, divx, divy, frame));
		}

		private void LoadShipTexture(string fileName, int divx, AnimeFrame[] frame, int divy = 1)
		{
			this.Ship.Add(fileName, this.LoadTexture("char\\ship\\" + fileName, divx, divy, frame));
		}

		private void LoadBulletTexture(string name, float rad, int z)
		{
			this.Bullet.Add(name, new BulletTexture(
				this.LoadTexture("char\\bullet\\" + name, 1, 1, NoAnime),
				rad,
				z));
		}

		private Texture2D LoadTexture(string fileName)
		{
			// All asset names are relative to the texture folder under the content root, and
			// ContentManager returns its cached object when the same name is loaded again.
			return this.Content.Load<Texture2D>("texture\\" + fileName);
		}

		private GameTexture LoadTexture(string fileName, int divx, int divy, AnimeFrame[] frame)
		{
			// The loaded texture is wrapped together with its divisions and frame list into a
			// GameTexture.
			return new GameTexture(this.Content.Load<Texture2D>("texture\\" + fileName), divx, divy, frame);
		}
	}
}

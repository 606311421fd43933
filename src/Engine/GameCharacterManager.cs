/*
 * Holds every in-game object manager and the player ship, and advances and draws them together.
 * Initialize must run before Update or any Draw, because it creates the managers and picks the
 * ship from @_.STG.ShipType. Update moves everything first and only then runs the collision
 * checks, so hits are judged on this frame's positions. Draw puts spirits, shots, enemies, items
 * and markers behind, and DrawFront puts the ship, bullets, rank display and optional hit area in
 * front.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ObdaDor.Onryo.Chara;
using ObdaDor.Onryo.Engine.Status;

namespace ObdaDor.Onryo.Engine
{
	/// <summary>
	/// ゲーム内部で動いてるもの全てを扱う
	/// </summary>
	internal class GameCharacterManager
	{
		/// <summary>
		/// 自機
		/// </summary>
		public Ship Ship;
		/// <summary>
		/// 弾。プレイヤー・敵どちらも
		/// </summary>
		public ShotManager Shots;
		public BulletManager Bullets;
		public EnemyManager Enemys;
		public ItemManager Item;
		public LaserManager Laser;
		public SpiritManager Spirit;
		public DeathSpiritManager Death { get; private set; }

		private readonly Effect blinkEffect;
		private readonly RenderTarget2D renderTarget;
		private readonly GameEffectManager effectManager;

		public GameCharacterManager(RenderTarget2D target, GameEffectManager effect)
		{
			this.blinkEffect = @_.Game.Content.Load<Effect>("effect\\blink");
			this.renderTarget = target;
			this.effectManager = effect;
		}
		
		public void Initialize()
		{
			this.Shots = new ShotManager();
			this.Bullets = new BulletManager();
			this.Enemys = new EnemyManager();
			this.Item = new ItemManager();
			this.Spirit = new SpiritManager();
			this.Laser = new LaserManager();
			this.Death = new DeathSpiritManager();
			this.InitShip();
		}

		public void Clear()
		{
			this.Enemys.Clear();
			this.Bullets.ResetSize();
			this.Shots.Clear();
			this.Item.ResetSize();
		}

		private void InitShip()
		{
			// Each ship also unlocks its own play achievement, numbered 0 to 2.
			switch (@_.STG.ShipType)
			{
				case ShipType.Masakado:
					this.Ship = new Masakado();
					@_.STG.UnlockPlayAchievement(0);
					break;
				case ShipType.Nanashi:
					this.Ship = new Nanashi();
					@_.STG.UnlockPlayAchievement(1);
					break;
				case ShipType.Michizane:
					this.Ship = new Michizane();
					@_.STG.UnlockPlayAchievement(2);
					break;
			}
		}

		private int count;

		/// <summary>
		/// ゲーム内でうごいてるものをすべてうごかす。BulletはもちろんPlayerShipも。
		/// </summary>
		public void Update()
		{
			// Frame counter that drives the pulsing of the bullet aura.
			this.count++;

			this.Spirit.Update();
			this.Bullets.Update();
			this.Laser.Update();
			this.Enemys.Update();
			this.Item.Update();
			this.Ship.Update();
			this.Shots.Update();
			this.Death.Update();



			this.Enemys.CheckShot();
			this.Shots.CheckAntiBullet();
			this.Ship.CheckDamage();
			this.Ship.AfterProcess();
		}

		/// <summary>
		/// Indexed by StageNumber - 1, so only stages 1 to 4 are valid.
		/// </summary>
		static readonly int[] StageBrightness = { 60, 10, 80, 80 };

		public void Draw()
		{
			Nanashi n = this.Ship as Nanashi;
			if (n != null) n.DrawRay();

			@_.Graphic.BeginSprite();
			this.Spirit.Draw();
			this.Shots.Draw();
			@_.Sprite.End();

			// Enemies get a sprite batch of their own because they are drawn through the blink
			// shader.
			@_.Sprite.Begin(SpriteSortMode.Deferred, null, null, null, null, this.blinkEffect);
			this.Enemys.Draw();
			@_.Sprite.End();

			@_.Sprite.Begin();
			this.Ship.DrawNearMarker();
			this.Item.Draw();
			this.Death.Draw();
			@_.Graphic.EndSprite();
		}

		public void DrawFront()
		{
			@_.Graphic.BeginSprite();
			this.Ship.Draw();
			@_.Graphic.EndSprite();

			DrawBullet();
			this.DrawRank();
			if (@_.Config.ShowHitRect)
			{
				@_.Sprite.Begin();
				this.Ship.DrawHitArea();
				@_.Sprite.End();
			}
		}

		public void DrawState()
		{
			this.Enemys.DrawState();
		}

		private void DrawBullet()
		{
			var draw = new Action(() =>
			{
				this.Laser.Draw();
				@_.Graphic.BeginSprite();
				this.Bullets.Draw();
				@_.Graphic.EndSprite();
			});

			// With BulletAura on, lasers and bullets are drawn through a blur into the render
			// target, tinted by the stage and configured brightness; otherwise they are drawn
			// directly.
			if (@_.Config.BulletAura)
			{
				this.effectManager.DrawBlur(
					draw,
					this.renderTarget,
					GetBulletAuraColor(StageBrightness[@_.STG.StageNumber- 1], (int)@_.Config.Brightness)
				);
			}
			else
			{
				draw.Invoke();
			}
		}

		/// <summary>
		/// Brighter stages and brighter settings lower the aura. For example, stage brightness 60
		/// and brightness 100 give (1 - 0.6) * 8 = 3.2, times (Vibrate + 1). The product of the two
		/// must stay under 10000 to keep alpha positive.
		/// </summary>
		private Vector4 GetBulletAuraColor(int stageBrightness, int configBrightness)
		{
			float alpha = (1f - stageBrightness * configBrightness * 0.0001f) * 8 * (Masa.Util.MathUtil.Vibrate(this.count, 30f, 0.5f) + 1f);
			// Alpha scales a fixed tint: with alpha 3.2 the colour is about (0.64, 0.26, 0.8), and
			// the fourth component is always 8.
			return new Vector4(0.2f * alpha, 0.08f * alpha, 0.25f * alpha, 8f);
		}

		private void DrawRank()
		{
			@_.Graphic.BeginSprite();
			this.Enemys.DrawRank();
			@_.Graphic.EndSprite();
		}
	}
}

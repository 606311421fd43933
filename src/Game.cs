/*
 * Hosts the game loop. The constructor reads the config and sets up the graphics device.
 * Initialize creates the sprite batch, graphics manager and input, then loads fonts, achievements,
 * play history and the game engine on a background task. Until that task marks the BootLoader
 * done, Update and Draw only run the loader at a 100 ms step. After that the normal step is
 * restored, the title is initialized, and each frame updates history and the engine. A device
 * reset during boot cancels the task and starts loading again.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Masa.Util.Input;
using Masa.Util;
using ObdaDor.Onryo.Engine;

namespace ObdaDor.Onryo
{
	public class Game : Microsoft.Xna.Framework.Game
	{
		GraphicsDeviceManager graphics;
		GraphicManager GraphicManager;
		GameEngine GameEngine;
		InputManager Input;
		BootLoader loader;
		CancellationTokenSource cancell;
		TimeSpan defaultTimeSpan;

		public double FPS
		{
			get
			{
				return fps;
			}
		}

		public Game()
		{
			_.Game = this;
			_.Config = new Config.ConfigManager();
			_.Config.Load();
			_.Log("設定ファイルを読み込みました");
			graphics = new GraphicsDeviceManager(this) { PreferredBackBufferWidth = MainWindow.WindowWidth, PreferredBackBufferHeight = MainWindow.WindowHeight };
			// The default step is kept so that Update can restore it once boot ends. The 100 ms
			// step only paces the loader checks.
			defaultTimeSpan = TargetElapsedTime;
			IsFixedTimeStep = true;
			TargetElapsedTime = new TimeSpan(0, 0, 0, 0, 100);
			graphics.PreparingDeviceSettings += graphics_PreparingDeviceSettings;
			Content.RootDirectory = "data";
			// The config must already be loaded here, because window mode decides full screen.
			graphics.IsFullScreen = !_.Config.IsWindowMode;
			graphics.DeviceResetting += graphics_DeviceResetting;
			graphics.DeviceReset += graphics_DeviceReset;
		}

		void graphics_DeviceResetting(object sender, EventArgs e)
		{
		}

		void graphics_DeviceReset(object sender, EventArgs e)
		{
			// Only a reset during boot restarts loading. Once loader is null, a reset does nothing
			// here.
			if (loader != null)
			{
				// The loading already running is cancelled before it starts again; cancell is read once,
				// as in OnExiting, because the loading task clears it when it finishes.
				var c = cancell;
				if (c != null) c.Cancel();
				AsyncInit();
				_.Sprite = new SpriteBatch(GraphicsDevice);
			}
		}

		void graphics_PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
		{
			// Asks the device to keep the back buffer's contents when render targets are switched,
			// rather than discard them.
			e.GraphicsDeviceInformation.PresentationParameters.RenderTargetUsage = RenderTargetUsage.PreserveContents;
		}

		protected override void Initialize()
		{
			base.Initialize();

			_.Sprite = new SpriteBatch(GraphicsDevice);
			GraphicManager = new GraphicManager(this);
			InitInput();

			AsyncInit();
		}

		private void InitInput()
		{

			Input = new InputManager(this, ActiveDevice.Keyboard | ActiveDevice.Lever | ActiveDevice.XPad, _.Config.LeverDead);
			Input.PadConfig = _.Config.GetPadConfig();
			Input.KeyConfig = _.Config.GetKeyboardConfig();
			_.Input = Input;
			_.Log("入力デバイスの生成に成功");
		}

		public void ResetDevices()
		{
			Input.InitDevices(ActiveDevice.Keyboard | ActiveDevice.Lever | ActiveDevice.XPad);
		}



		private void AsyncInit()
		{
			loader = new BootLoader();
			cancell = new CancellationTokenSource();
			var token = cancell.Token;
			Task.Factory.StartNew(() =>
			{
				try
				{
					_.Log("ゲームの初期化を開始");
					_.Font = new FontManager();
					_.Log("フォントを読み込み成功");
					_.Achievements = new AchievementManager();
					_.Log("実績データを読み込み成功");
					_.History = new PlayHistoryManager();
					_.Log("プレイ履歴データ読み込み成功");
					_.Twitter = new TwitterManager();
					_.Log("Twitter連携機能を作成成功");
					// If a cancel is seen here, the engine is not built, but the log is still
					// flushed.
					if (token.IsCancellationRequested)
					{
						_.Logger.Flush();
						return;
					}
					_.Log("ゲームエンジンを作成します");
					GameEngine = new GameEngine(this);
					GameEngine.Initialize();
					_.Log("ゲームの初期化に成功しました");
					_.Logger.Flush();
					// Boot is marked finished as soon as the engine exists, before the
					// LoadGameData call below returns.
					loader.End = true;
					if (token.IsCancellationRequested)
					{
						return;
					}
					GameEngine.LoadGameData();
					// Clearing the source ends its use, so a cancel after this point has nothing
					// to stop.
					cancell = null;
					_.Logger.Flush();
				}
				catch (Exception e)
				{
					// A failed start is logged and the game ends, rather than staying on the boot logo.
					_.Log("ゲームの初期化に失敗しました");
					_.Log(e.ToString());
					_.Logger.Flush();
					Exit();
				}
			}, token);
		}

		public void SaveCurrentDatas()
		{
			_.Achievements.Save();
			_.History.SaveData();
			_.Logger.Flush();
		}

		protected override void LoadContent()
		{
		}



		protected override void BeginRun()
		{
			base.BeginRun();
			_.Log("ゲームループを開始します");
		}

		protected override void Update(GameTime gameTime)
		{
			// 初期化が済んだかを0.1sec毎に判定
			if (loader != null)
			{
				// When loader.Update reports completion, the title is initialized here on the game
				// thread.
				if (loader.Update())
				{
					loader = null;
					TargetElapsedTime = defaultTimeSpan;
					_.Title.Initialize();
				}
				return;
			}

			// While the window is inactive nothing is updated, so play history, the engine and the
			// FPS count all pause.
			if (!IsActive)
			{
				return;
			}

			// プレイ履歴管理
			_.History.Update();

			// ゲームエンジンの更新
			GameEngine.Update();

			base.Update(gameTime);

			GetFPS();
		}

		protected override void OnExiting(object sender, ExitingEventArgs args)
		{
			_.Log("Exiting...");
			_.Logger.Flush();
			base.OnExiting(sender, args);
			// Read once: the loading task clears the field when it finishes.
			var c = cancell;
			if (c != null)
			{
				c.Cancel();
			}
			if (_.Achievements != null) _.Achievements.Save();
		}

		int frame;

		int lastTick;

		double fps;

		private void GetFPS()
		{
			frame++;
			if (frame % 30 == 0)
			{
				var tick = System.Environment.TickCount;
				// This runs once per Update, so 30 frames over the elapsed milliseconds gives
				// frames per second. For example, 30 frames in 500 ms yields 60.
				fps = 30000.0 / (tick - lastTick);
				lastTick = tick;
			}
		}

		protected override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);
			if (loader != null)
			{
				lock (loader)
				{
					loader.Draw();
				}
				return;
			}

			if (!IsActive)
			{
				return;
			}
			// ゲームエンジンの描画処理を呼出
			GameEngine.Draw();
		}

		protected override void EndDraw()
		{
			base.EndDraw();
			// Runs a generation-0 collection after every presented frame.
			System.GC.Collect(0);
		}
	}
}

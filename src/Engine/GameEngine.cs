using System;
using System.Runtime;
using Masa.ScriptEngine;
using Masa.Util;
using Masa.Util.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ObdaDor.Onryo.Engine.Graphic;
using ObdaDor.Onryo.Engine.Data;
using ObdaDor.Onryo.Engine.Status;

namespace ObdaDor.Onryo.Engine
{
	public class GameEngine
	{
		/// <summary>
		/// STG起動後ならSTGエンジン・そうでない場合はnull
		/// </summary>
		public STGEngine STG;
		/// <summary>
		/// ゲームデータを読み込み済みならゲームデータのScriptManager・そうでない場合はnullを返す
		/// </summary>
		public ScriptManager CachedScript { get; private set; }

		public bool GameDataLoaded { get; private set; }

		/// <summary>
		/// タイトルエンジンを起動中ならタイトルエンジン・そうでない場合はnull
		/// </summary>
		public TitleEngine Title;

		/// <summary>
		/// オーディオ装置
		/// </summary>
		public AudioManager Audio;

		/// <summary>
		/// 画面遷移エンジン
		/// </summary>
		ScreenShiftEngine Shifter;

		GraphicManager Graphic;

		public bool IsDemo { get; private set; }

		GameMode Mode;

		public TitleLastState TitleState
		{
			get
			{
				return titleState;
			}
			set
			{
				titleState = value;
			}
		}

		public GameEngine(Game game)
		{
			_.Engine = this;
		}

		TextureManager Texture;

		long count;

		TitleLastState titleState;


		// モードがスタート地点に帰ったときに使われる
		public void Shift(Action destroy, Action init)
		{
			Shifter = new ScreenShiftEngine(destroy, () =>
			{
				if (init != null) init();
				Shifter = null;
			});
		}

		public void Initialize()
		{
			Graphic = _.Graphic;
			_.Log("オーディオデバイスを作成します");
			Audio = new AudioManager();
			_.Log("テクスチャを読み込みます");
			Texture = new TextureManager();
			Mode = GameMode.Title;
			Title = new TitleEngine();
			LoadGameData();
		}

		private void LoadScriptCache()
		{
			CachedScript = new ScriptManager(@"data/script/");
			CachedScript.LoadPackedScript(@"data/script.dat");
			new ScriptLoader(CachedScript).LoadPlayScript();
			_.Log("スクリプトの読み込みに成功しました");
		}

		public void LoadGameData()
		{
			_.Log("ゲームテクスチャを読み込みます");
			Texture.LoadGameItems();
			_.Log("ゲームテクスチャ読み込み成功");
			_.Log("モデルデータを読み込みます");
			_.Model = new ModelManager();
			_.Log("モデルデータ読み込み成功");
			LoadScriptCache();
			GameDataLoaded = true;
		}

		public void BeginSTG(GameStartData gsd)
		{
			_.Log("STGEngineを開始します");
			_.Game.IsFixedTimeStep = _.Config.ForceFPS;
			try
			{
				STG = new STGEngine(gsd);
			}
			catch (Exception e)
			{
				_.Log("STGEngineの生成に失敗しました");
				_.Log(e.ToString());
				STG = null;
				_.STG = null;
				GC.Collect();
				return;
			}
			Title = null;
			_.Title = null;
			Mode = GameMode.STG;
			GC.Collect();
			_.Log("STGEngineの生成に成功しました");
		}

		public void BeginTitle()
		{
			IsDemo = false;
			STG = null;
			_.STG = null;
			Mode = GameMode.Title;
			Title = new TitleEngine();
			Title.Initialize();
			_.Game.IsFixedTimeStep = true;
			Shifter = null;
			GC.Collect();
		}

		public void BeginDemo()
		{
			if (DemoPlayer.Begin()) IsDemo = true;
		}

		public void NormalGameEnd(ReplayManager rep, ExtraReplayHeader result)
		{
			_.Audio.StopMusic();
			Shift(() =>
			{
				STG.EndGame();
				STG = null;
				_.STG = null;
				IsDemo = false;
				Mode = GameMode.Title;
				if (rep.Mode == ReplayMode.Recode) Title = new TitleEngine(rep, result);
				else Title = new TitleEngine();
				GC.Collect();
			}, () =>
			{
				Title.Initialize();
				GC.Collect();
			});
		}

		public void Update()
		{
			UpdateInternal();
#if !DEBUG
			if(_.Input.ControlState.Debug.Push && STG != null && STG.IsReplay)
				for(int i = 0; i < 10; i++) UpdateInternal();
#endif
		}

		private void UpdateInternal()
		{
			_.Input.Update();
			count++;
			Audio.Update();
			_.Achievements.Update();
			if (Shifter == null)
			{
				if(Mode == GameMode.STG)
				{
					if(IsDemo && DemoPlayer.BreakInput())
					{
						_.STG.ForceGameEnd();
						IsDemo = false;
						return;
					}
					STG.Update();
				}
				else Title.Update();
			}
			else
			{
				Shifter.Update();
				_.Input.UpdateGamePlayFromValue(0);
			}
		}

		public void Draw()
		{
			Graphic.Draw();
			if (Mode == GameMode.STG)
			{
				STG.Draw();
			}
			else
				Title.Draw();

			if (Shifter != null)
				Shifter.Draw();

			// FPS表示
			if (Mode == GameMode.STG)
			{
				_.Sprite.Begin();
				_.Font.DrawStringRight(FontType.Small, _.Game.FPS.ToString("00.00fps"), new Vector2(MainWindow.WindowWidth, 460), Color.White);
				_.Sprite.End();
			}

			if (IsDemo)
			{
				_.Sprite.Begin();
				_.Font.DrawStringCenter(FontType.Big, "DEMO", new Vector2(320, 240), Color.White * MathUtil.Vibrate(count, 120, 1));
				_.Sprite.End();
			}

			_.Achievements.Draw();
		}
	}
}

/*
 * Runs one shooting-game session, from content loading to ending or game over. The constructor
 * loads scripts, sets up replay recording or playback, and then builds characters, background and
 * the first stage. Update runs a state machine (Play, Pause, GameOver, Ending) each frame. Draw
 * renders the play field into an off-screen target and composes it with the background and HUD.
 * Stage changes and resets go through the engine's Shift, which runs a teardown callback and then
 * a start callback. Achievements and unlocks are granted only in normal, non-replay, non-practice
 * play.
 */
using System;
using System.Windows.Forms;
using Masa.ScriptEngine;
using Masa.Util;
using Masa.Util.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ObdaDor.Onryo.Chara;
using ObdaDor.Onryo.Engine.Graphic;
using ObdaDor.Onryo.Engine.Graphic.BackGround;
using ObdaDor.Onryo.Engine.Status;
using ShipType = ObdaDor.Onryo.Engine.Status.ShipType;

namespace ObdaDor.Onryo.Engine
{
	public class STGEngine : IEngine
	{
		public const int PlayWidth = 400;
		public const int PlayHeight = 480;
		public StageManager Stage;
		GameCharacterManager CharaManager;
		public ScriptManager Script;
		public Random Random;
		PauseMenu PauseMenu;


		Ending ending;

		public STGState State;
		public GameState Status;
		public NumberDrawer RankDrawer, ScoreDrawer;
		public Field Field;
		public Action<EndType> onGameEnd;
		ReplayManager Replay;
		RenderTarget2D RenderTarget;
		public BackGroundManager BackGround;
		GameStartData GameStartData;
		int drawFrameCount = 0;

		int vibrateCount = 0;

		Color backGroundColor;

		GameEffectManager GameEffectManager;

		public Chara.Ship Ship { get { return CharaManager.Ship; } }
		public ShotManager Shots { get { return CharaManager.Shots; } }
		public BulletManager Bullets { get { return CharaManager.Bullets; } }
		public EnemyManager Enemys { get { return CharaManager.Enemys; } }
		public ItemManager Item { get { return CharaManager.Item; } }
		public SpiritManager Spirit { get { return CharaManager.Spirit; } }
		public LaserManager Laser { get { return CharaManager.Laser; } }
		public DeathSpiritManager Death { get { return CharaManager.Death; } }
		public Engine.Status.ShipType ShipType { get { return GameStartData.ShipType; } }

		public Difficulty Difficulty;
		public BuddhaAuraEffect BuddhaAura { get; private set; }

		public ControlState Input { get { return _.Input.GamePlayControlState; } }
		public ControlState SystemInput { get { return _.Input.ControlState; } }
		public int StageNumber { get { return Stage.Number; } }
		/// <summary>
		/// A session that is not recording a replay is playing one back.
		/// </summary>
		public Boolean IsReplay { get { return !GameStartData.ReplayRocord; } }
		/// <summary>
		/// A StartStage of 0 means a full game. Any other value counts as practice.
		/// </summary>
		public Boolean IsPractice { get { return GameStartData.StartStage != 0; } }
		/// <summary>
		/// A StartStage below 0 counts as practice but still starts at stage 1 and runs through all
		/// the stages.
		/// </summary>
		Boolean IsAllPlay { get { return GameStartData.StartStage <= 0; } }
		public Boolean IsDefaultRank { get { return !GameStartData.RankParams.IsCustom; } }
		public RankParams RankParams { get { return GameStartData.RankParams; } }

		/// <summary>
		/// The thresholds are checked every play frame, and each score reached unlocks the paired
		/// achievement number.
		/// </summary>
		static readonly Tuple<double, int>[] ScoreAchievement = new[]
                                                                {
                                                                	new Tuple<Double, int>(10000000, 20),
																	new Tuple<Double, int>(20000000, 21),
																	new Tuple<Double, int>(30000000, 22),
																	new Tuple<Double, int>(50000000, 23),
																	new Tuple<Double, int>(100000000, 32),
                                                                };

		public STGEngine(GameStartData gsd)
		{
			_.STG = this;
			// PreserveContents keeps the last play-field image when DrawPlayField skips a frame,
			// so DrawWindow can still show it.
			RenderTarget = new RenderTarget2D(_.Graphic.Device, PlayWidth, PlayHeight, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
			_.EfRand = new Random();
			GameStartData = gsd;
			// LoadContent must run first, because Initialize passes GameEffectManager to the
			// characters and BeginStage adds effects to it.
			LoadContent();
			Initialize();
		}

		public void Start()
		{
			_.Audio.StartMusic();
		}

		void Initialize()
		{
			_.Log("ゲームの開始処理を行います");
			PauseMenu = new PauseMenu();
			_.Log("キャラクターを生成します");
			CharaManager = new GameCharacterManager(RenderTarget, GameEffectManager);
			CharaManager.Initialize();
			// The tint scales the background. For example, brightness 100 gives 100/100*0.8 = 0.8,
			// so every channel is drawn at 80%.
			backGroundColor = new Color(new Vector3((int)_.Config.Brightness / 100f * 0.8f));
			_.Log("背景を生成します");
			BackGround = new BackGroundManager();
			Status = new GameState();
			BeginGame();
		}

		void BeginGame()
		{
			// Full games and negative StartStage runs begin at stage 1. Other practice runs begin
			// at their chosen stage.
			if (!IsPractice || IsAllPlay)
			{
				BeginStage(1);
				return;
			}

			BeginStage(GameStartData.StartStage);
		}


		#region Stages
		void BeginStage(int n)
		{
			BackGround.BeginStage(n);
			// Any n other than 1 to 4 leaves Stage and the music unchanged.
			switch (n)
			{
				case 1:
					Stage = new StageManager(1);
					_.Audio.PrepareMusic(BGMList.Stage1);
					GameEffectManager.MakeTopGeneralEffect(new FogEffect());
					break;
				case 2:
					Stage = new StageManager(2);
					_.Audio.PrepareMusic(BGMList.Stage2);
					GameEffectManager.MakeTopGeneralEffect(new FogEffect());
					break;
				case 3:
					Stage = new StageManager(3);
					_.Audio.PrepareMusic(BGMList.Stage3);
					GameEffectManager.MakeTopGeneralEffect(new FogEffect());
					break;
				case 4:
					Stage = new StageManager(4);
					_.Audio.PrepareMusic(BGMList.Stage4);
					GameEffectManager.MakeTopGeneralEffect(new FogEffect());
					BuddhaAura = new BuddhaAuraEffect();
					GameEffectManager.MakeGeneralEffect(BuddhaAura);
					break;
			}
			_.Log("ステージ" + n + "開始。オタッシャデー");
			// The previous stage was dropped before this call, so collecting here clears its
			// objects before play resumes.
			GC.Collect();
		}

		#endregion

		void SetupReplay()
		{
			Replay = new ReplayManager();
			// When recording, a fresh seed is drawn and written to the header. Random is then
			// reseeded with that same seed, so playback can rebuild the same random sequence.
			if (GameStartData.ReplayRocord)
			{
				Difficulty = GameStartData.Difficulty;
				Random = new Random();
				var randSeed = Random.Next();
				if (!GameStartData.IsPractice)
					Replay.BeginRecode(new ReplayHeader((Int16)GameStartData.ShipType, randSeed, (int)Difficulty));
				else
					Replay.BeginRecode(new ReplayHeader((Int16)GameStartData.ShipType, randSeed, (int)Difficulty, GameStartData.StartStage, GameStartData.RankParams));
				Random = new Random(randSeed);
			}
			else
			{
				var header = Replay.BeginPlay(GameStartData.FileName);
				Random = new Random(header.RandSeed);
				Difficulty = (Difficulty)header.Mode;
				// Playback replaces the start data with the one stored in the header. Because this
				// runs before GameEffectManager is built, the recorded ship type is used.
				GameStartData = new GameStartData(header);
			}

			// The shared Random is set here so that other game code draws from the seeded
			// sequence.
			_.Random = Random;
		}

		void LoadContent()
		{
			_.Log("STGContentを読み込みます");
			try
			{
				LoadScript();
			}
			catch (Exception e)
			{
// ReSharper disable LocalizableElement
				MessageBox.Show(e.Message);
// ReSharper restore LocalizableElement
				EndGame();
				throw new Exception("STGEngineの初期化に失敗");
			}
			Field = new Field();
			SetupReplay();
			try
			{
				GameEffectManager = new GameEffectManager(GameStartData.ShipType);
			}
			catch (Exception e)
			{
// ReSharper disable LocalizableElement
				MessageBox.Show(e.Message);
// ReSharper restore LocalizableElement
				EndGame();
				throw new Exception("STGEngineの初期化に失敗");
			}
		}

		public void MakeEffect(String name, Vector2 pos)
		{
			GameEffectManager.MakeEffect(name, pos);
		}

		public void MakeEffect(String name, Vector2 pos, float arg0, float arg1, float arg2)
		{
			GameEffectManager.MakeEffect(name, pos, arg0, arg1, arg2);
		}

		public void BeginEnding()
		{
			_.Engine.Shift(
				destroy: () =>
				{
					_.Audio.PrepareMusic(BGMList.End);
					ending = new Ending(ShipType);
				},
				init: () =>
				{
					_.Audio.StartMusic();
				});
			// State changes at once, while the ending object is only created in the teardown
			// callback. Until then, Update skips the ending and Draw keeps drawing the main game.
			State = STGState.Ending;
			_.Log("All Clear!!");
		}

		public void EndEnding()
		{
			// Setting the stage to 5 marks a full clear in the extra replay header.
			Stage.Number = 5;
			NormalGameEnd();
		}

		public void BeginVibrate()
		{
			vibrateCount = 120;
		}

		Vector2 CalcVibrate()
		{
			var offsetX = 0f;
			if (vibrateCount > 0)
			{
				// The sine completes a cycle every 15 frames, and the exponential makes the swing
				// largest at the start. At 120 the factor is e^3 ≈ 20, so the amplitude is about 3
				// pixels. It falls to 0.15 near zero. Counts at or below 0 give no offset.
				offsetX = (float)(Math.Sin(vibrateCount / 15.0 * Math.PI * 2) * Math.Exp(vibrateCount / 40.0) * 0.15);
			}
			return new Vector2(offsetX, 0);
		}

		void LoadScript()
		{
			// A script set cached by the engine is reused, so the files are not parsed again when
			// the game restarts.
			if (_.Engine.CachedScript != null)
			{
				Script = _.Engine.CachedScript;
				return;
			}

			Script = new ScriptManager("data/script/");
			new ScriptLoader(Script).LoadPlayScript();

			_.Log("スクリプトの読み込みに成功しました");
		}

		public void UnlockPlayAchievement(int num)
		{
			if (!IsReplay && !IsPractice)
				_.Achievements.Unlock(num);
		}

		void CheckStageAchievement(int n)
		{
			// Reaching stages 2 to 4 opens practice slots 0 to 2.
			if (!IsReplay && !IsPractice && n <= 4 && n >= 2) _.History.StagePracticeUnlock[n - 2].IsOpened = true;

			// Here n is the stage just reached, so 5 means the game was cleared after stage 4.
			switch (n)
			{
				case 2:
					if (!IsReplay && !IsPractice) _.History.MappoUnlock.IsOpened = true;
					UnlockPlayAchievement(3);
					if (_.Difficulty == Difficulty.Extreme) UnlockPlayAchievement(15);
					if (Status.Score > 5000000) UnlockPlayAchievement(7);
					if (Status.Score > 10000000) UnlockPlayAchievement(8);
					break;
				case 3:
					UnlockPlayAchievement(4);
					if (_.Difficulty == Difficulty.Extreme) UnlockPlayAchievement(16);
					break;
				case 4:
					UnlockPlayAchievement(5);
					if (_.Difficulty == Difficulty.Extreme) UnlockPlayAchievement(17);
					break;
				case 5:
					UnlockPlayAchievement(6);
					if (!IsPractice && !IsReplay) _.History.CustomUnlock.IsOpened = true;
					if (_.Difficulty == Difficulty.Extreme) UnlockPlayAchievement(18);
					if (Ship.TotalMissCount == 0) UnlockPlayAchievement(19);
					var clearAchievements = new[] { 26, 27, 28 };
					var extremeClearAchievements = new[] { 29, 30, 31 };
					// The arrays are indexed by ship type, which assumes ship type values from 0
					// to 2.
					UnlockPlayAchievement(clearAchievements[(int)ShipType]);
					if (_.Difficulty == Difficulty.Extreme)
						UnlockPlayAchievement(extremeClearAchievements[(int)ShipType]);

					break;
			}

			// This runs for every stage reached. OverStage comes last, so the per-stage counts are
			// read before the ship moves on.
			if (Ship.StageBombCount == 0 && Ship.StageMissCount == 0) UnlockPlayAchievement(9);

			Ship.OverStage();
		}

		public void GoNextStage(int n)
		{
			if (!IsPractice)
				CheckStageAchievement(n);
			// Only normal play that clears the game reaches the ending. A replay at this point
			// ends in GameOver.
			if (n == 5 && !IsPractice && !IsReplay)
			{
				BeginEnding();
				return;
			}
			// Single-stage practice ends as soon as its stage is done.
			if (n >= 5 || !IsAllPlay)
			{
				GameOver();
				return;
			}
			_.Audio.StopMusic();
			// The old stage is torn down and collected before the next is built. Music starts
			// again only in the start callback.
			_.Engine.Shift(() =>
			               	{
								EndStage();
								Stage = null;
								GC.Collect();
			               		BeginStage(n);
			               	}, () =>
			               	   	{
			               	   		_.Audio.StartMusic();
			               	   	});
		}

		public void Reset()
		{
			// The old session is torn down completely, and a new one is started from the same
			// start data.
			_.Engine.Shift(() =>
			               	{
			               		EndGame();
			               		_.Engine.BeginSTG(GameStartData);
			               	}, Start);
		}

		public void AddScoreEffect(Vector2 pos, double value)
		{
			GameEffectManager.MakeScoreEffect(pos, (int)value);
			Status.GetGauge();
		}

		void EndStage()
		{
			// Both are still null when LoadContent fails.
			if (CharaManager != null) CharaManager.Clear();
			if (BackGround != null) BackGround.Clear();
		}

		public void EndGame()
		{
			EndStage();
			RenderTarget.Dispose();
			if (BackGround != null) BackGround.RenderTarget.Dispose();
			if (onGameEnd != null)
			{
				onGameEnd(EndType.Gameover);
				onGameEnd = null;
			}
		}

		public void ForceGameEnd()
		{
			EndGame();
			_.Log("STGが強制終了しました");
			_.Engine.BeginTitle();
		}

		void NormalGameEnd()
		{
			// Scores are saved only for normal, non-replay, non-practice play.
			if (!IsReplay && !IsPractice)
				Status.Save();

			_.Log("STG終了しました");
			_.Engine.NormalGameEnd(Replay, CreateExtraReplayHeader());
		}

		ExtraReplayHeader CreateExtraReplayHeader()
		{
			return new ExtraReplayHeader(Status.Score, Stage.Number, _.Version, (int)ShipType, (int)Difficulty, IsPractice ? 1 : 0);
		}

		public void GameOver()
		{
			// The counter is reset so the delay before an exit is allowed starts from zero.
			GameOverCount = 0;
			State = STGState.GameOver;
			_.Audio.Play(SoundEffect.Damage);
		}

		void BeginPause()
		{
			if (State != STGState.Play)
				return;
			State = STGState.Pause;
			PauseMenu.Show();
		}

		public void EndPause()
		{
			State = STGState.Play;
		}

		public void Update()
		{
			// A pause begun here also gets its first UpdatePause in this same frame, because the
			// state checks below run in order.
			if (SystemInput.Esc.JustPush) BeginPause();
			if (State == STGState.Play) UpdatePlay();
			if (State == STGState.GameOver) UpdateGameover();
			if (State == STGState.Pause) UpdatePause();
			if (State == STGState.Ending && ending != null) ending.Update();
		}

		void UpdatePlay()
		{
			Replay.Update(_.Input);
			Status.Update();
			BackGround.Update();
			// The count keeps going down past zero while playing. CalcVibrate only shakes while it
			// is positive.
			vibrateCount--;

			UpdateEffect();

			Stage.Update();
			CharaManager.Update();

			foreach (var p in ScoreAchievement)
				if (Status.Score >= p.Item1)
					UnlockPlayAchievement(p.Item2);
		}

		void UpdateEffect()
		{
			GameEffectManager.Update();
		}

		void UpdatePause()
		{
			PauseMenu.Update();
		}

		void UpdateGameover()
		{
			GameOverCount++;
			if (_.Engine.IsDemo) AutoExit();
			// Input is ignored for the first 40 frames, so a button held while dying does not skip
			// the game-over screen.
			if (GameOverCount > 40 && SystemInput.A.JustPush) NormalGameEnd();
		}

		Int32 GameOverCount;

		void AutoExit()
		{
			if (GameOverCount > 60) NormalGameEnd();
		}

		public void Draw()
		{
			if (ending != null)
			{
				ending.Draw();
				return;
			}
			DrawMainGame();
		}

		void DrawMainGame()
		{
			drawFrameCount++;
			// Background and play field can each be drawn at a lower rate. Skipped layers keep
			// their last image, which DrawWindow shows again.
			if (IsDrawTiming(_.Config.BackGroundFPS)) BackGround.Draw();
			if (IsDrawTiming(_.Config.FPS)) DrawPlayField();
			DrawWindow();
		}

		bool IsDrawTiming(Config.FPSMode mode)
		{
			var interval = 1;
			switch (mode)
			{
				case Config.FPSMode.Sixty:
					interval = 1;
					break;
				case Config.FPSMode.Thirty:
					interval = 2;
					break;
				case Config.FPSMode.Twenty:
					interval = 3;
					break;
				default:
					break;
			}
			// An unknown mode keeps interval = 1, so it draws on every frame.
			return drawFrameCount % interval == 0;
		}

		void DrawWindow()
		{
			_.Graphic.BeginSprite();
			// The shake moves the background and play field together. The frame and HUD stay
			// still.
			var pos = Field.GameDrawDif + CalcVibrate();
			_.Sprite.Draw(_.Texture.Title["screen_a"], Vector2.Zero, Color.White);
			_.Sprite.Draw(BackGround.RenderTarget, pos, backGroundColor);
			// Stages 1 and 2 darken the background before the play field is drawn over it.
			if (StageNumber == 1 || StageNumber == 2) DarkBlend();
			_.Sprite.Draw(RenderTarget, pos, Color.White);
			Status.Draw();
			CharaManager.DrawState();
			if (State == STGState.Pause) PauseMenu.Draw();
			if (State == STGState.GameOver) _.Sprite.Draw(_.Texture.Game["gameover"], Vector2.Zero, Color.White);
			_.Graphic.EndSprite();
		}

		void DarkBlend()
		{
			// The sprite batch is restarted so this texture uses the multiply blend. Begin is then
			// called with no arguments so later draws use the default settings.
			_.Sprite.End();
			_.Sprite.Begin(SpriteSortMode.Deferred, mulBlend);
			_.Sprite.Draw(_.Texture.Game["bg_blend"], Field.DrawFrame.GetRectangle(), new Color(1f, 1f, 1f, 1f));
			_.Sprite.End();
			_.Sprite.Begin();
		}

		void DrawStageNmae()
		{
			String str = null;
			switch (Stage.Number)
			{
				case 1:
					str = "name_st1";
					break;
				case 2:
					str = "name_st2";
					break;
				case 3:
					str = "name_st2";
					break;
			}
			_.Draw(_.Texture.Game[str], 496, 189);
		}

		void DrawPlayField()
		{
			_.Graphic.Device.SetRenderTarget(RenderTarget);
			// Clearing to transparent lets the background show through wherever nothing is drawn.
			_.Graphic.Device.Clear(Color.Transparent);
			CharaManager.Draw();
			GameEffectManager.Draw();
			CharaManager.DrawFront();
			GameEffectManager.DrawTop();
			_.Graphic.Device.SetRenderTarget(null);
		}

		/// <summary>
		/// With a source factor of zero and a destination factor of the source colour, the result
		/// is the destination multiplied by the texture. White leaves it as it is, and darker areas
		/// dim it.
		/// </summary>
		BlendState mulBlend = new BlendState()
							  {
								  ColorSourceBlend = Blend.Zero,
								  AlphaSourceBlend = Blend.Zero,
								  ColorDestinationBlend = Blend.SourceColor,
								  AlphaDestinationBlend = Blend.SourceAlpha,
								  ColorWriteChannels1 = ColorWriteChannels.Green,
								  ColorWriteChannels2 = ColorWriteChannels.Blue,
								  ColorWriteChannels3 = ColorWriteChannels.Red,
							  };
	}
}

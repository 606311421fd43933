/*
 * Runs the title screen as a stack of status windows kept in a linked list, where only the last
 * window is updated and drawn and Back pops it to reveal the one beneath. Construction rebuilds
 * the stack saved by the last StartGame, pushes any first-time unlock notices on top and saves
 * current data. StartGame records the main index and the practice and replay windows handed over
 * through the setters, then shifts the engine into the stage. Static helpers supply the shared
 * selection colours and input timing constants.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Masa.Util;
using Masa.Util.Input;
using ObdaDor.Onryo;
using ObdaDor.Onryo.Engine.Status;


namespace ObdaDor.Onryo.Engine {
    public class TitleEngine : IEngine {
        #region フィールド、プロパティ

        public const int InputWaitTime = 3;
        public const int InputLoopTime = 15;
        public const int InputLoopBeginTime = 30;

        public ControlState Input { get { return @_.Input.ControlState; } }

        LinkedList<StatusWindowBase> SubWindow;
        TitleEffectManager effect;

        int count, lastPadNumber;

        int mainIndex;
        public int MainIndex { set { mainIndex = value; } }
        PracticeWindow practiceWindow;
        public PracticeWindow PracticeWindow { set { practiceWindow = value; } }
        ReplaySelectWindow replayWindow;
        public ReplaySelectWindow ReplayWindow { set { replayWindow = value; } }
        #endregion

        #region public static Color SelectionColor(bool selected, bool active)
        /// <summary>
        /// Four cases: neither flag gives dim grey, active alone light grey, selected and active
        /// opaque red, selected alone dim red; all but the selected-and-active red are half
        /// transparent.
        /// </summary>
        public static Color SelectionColor(bool selected, bool active) {
            Color col = new Color(0.1f, 0.1f, 0.1f, 0.5f);
            if (active) col = new Color(0.8f, 0.8f, 0.8f, 0.5f);
            if (selected) {
                if (active) col = new Color(1f, 0.1f, 0.1f, 1f);
                else col = new Color(0.5f, 0.1f, 0.1f, 0.5f);
            }
            return col;
        }
        #endregion

        #region public static Color ShadowColor()
        public static Color ShadowColor() {
            return new Color(0f, 0f, 0f, 0.5f);
        }
        #endregion


        #region public TitleEngine()
        public TitleEngine() {
            @_.Log("タイトル画面を生成します");
            @_.Title = this;

            SubWindow = new LinkedList<StatusWindowBase>();
            PutSavedWindows();
            // Notices are added after the saved windows, so they sit on top and are seen first.
            if (@_.History.MappoUnlock.CheckFirst()) Add(new NotificationWindow(NotificationType.UnlockMappo));
            if (@_.History.CustomUnlock.CheckFirst()) Add(new NotificationWindow(NotificationType.UnlockExtra));
            effect = new TitleEffectManager();
            lastPadNumber = this.GetPadNumber();
            
            @_.Log("タイトル画面の生成に成功しました");

            @_.Game.SaveCurrentDatas();
        }
        #endregion

        #region public TitleEngine(ReplayManager rep, ExtraReplayHeader result)
        /// <summary>
        /// Post-play entry: the replay save window is added after the optional post window, so it is
        /// on top and shown first; with Ask the post prompt follows once it is closed.
        /// </summary>
        public TitleEngine(ReplayManager rep, ExtraReplayHeader result)
            : this() {
            if (@_.Config.TwitterAfterPlay == Config.TwitterAfterPlayType.Ask) {
                SubWindow.AddLast(new TwitterPostWindow(result));
            } else if (@_.Config.TwitterAfterPlay == Config.TwitterAfterPlayType.Always) {
                // With Always the message is posted straight away and no post window is added, so
                // only the save window appears.
                @_.Twitter.Post(TwitterPostWindow.CreatePostMessage(result));
            }
            SubWindow.AddLast(new ReplaySaveWindow(rep, result));
        }
        #endregion

        int GetPadNumber() { return GamePadDevice.GetPadNumber(); }

        /// <summary>
        /// Rebuilds the window stack in the order main title, practice, replay, so a saved replay
        /// window ends up on top; with no saved state only a fresh main title is pushed.
        /// </summary>
        void PutSavedWindows() {
            TitleLastState state = @_.Engine.TitleState;
            if (state != null) {
                SubWindow.AddLast(new MainTitle(state.MainIndex));
                this.mainIndex = state.MainIndex;
                if (state.Practice != null)
                    SubWindow.AddLast(state.Practice);
                if (state.Replay != null)
                    SubWindow.AddLast(state.Replay);
            } else
                SubWindow.AddLast(new MainTitle());
        }

        #region public void Initialize()
        public void Initialize() {
            @_.Audio.PlayMusic(BGMList.Title);
        }
        #endregion

        #region public void Update()
        public void Update() {
            count++;

            // The pad count is polled once every 60 updates; when it differs from the last reading
            // the devices are reset and the new count is kept.
            if (count % 60 == 0) {
                int pad = this.GetPadNumber();
                if (lastPadNumber != pad) {
                    @_.Game.ResetDevices();
                    lastPadNumber = pad;
                }
            }

            // Only the top window receives input and drawing; the list is never emptied because
            // Back refuses to remove the last window.
            SubWindow.Last.Value.Update();
            effect.Update();
        }
        #endregion

        #region public void Draw()
        public void Draw() {
            @_.Graphic.BeginSprite();
            SubWindow.Last.Value.Draw();
            @_.Graphic.EndSprite();
        }
        #endregion
        #region public void DrawEffect()
        public void DrawEffect() {
            effect.Draw();
        }
        #endregion

        #region public void DrawArrow(bool horizontal, bool vertical)
        public void DrawArrow(bool horizontal, bool vertical) {
            float len = 20;

            Texture2D tex = @_.Texture.Title["arrow"];
            // The arrow alpha pulses with the frame count and scales a white tint.
            float alpha = MathUtil.Vibrate(count, 120f, 0.5f) + 0.5f;
            Color col = Color.White;
            col *= alpha;

            Action<float, float, float> drw = (x, y, angle) => {
                @_.Sprite.Draw(tex,
                    new Vector2(x, y),
                    null,
                    col,
                    angle,
                    new Vector2(tex.Width / 2, tex.Height / 2),
                    1f,
                    SpriteEffects.None,
                    0f);
            };

            // Horizontal arrows sit 20 pixels in from the left and right edges at y 240, the left
            // one turned by pi; vertical ones sit 20 pixels from top and bottom at x 320, turned a
            // quarter turn each way about the texture centre.
            if (horizontal) {
                drw(len, 240, (float)(Math.PI));
                drw(MainWindow.WindowWidth - len, 240, 0);
            }
            if (vertical) {
                drw(320, len, (float)(Math.PI * -0.5));
                drw(320, MainWindow.WindowHeight - len, (float)(Math.PI * 0.5));
            }
        }
        #endregion

        public void AddLogo() {
        }

        #region public void StartGame()
        /// <summary>
        /// ゲームを開始する
        /// </summary>
        /// <param name="gsd">開始データ</param>
        public void StartGame(GameStartData gsd) {
            // This saved state is what PutSavedWindows reads when a later title engine is built,
            // bringing the player back to the same windows.
            @_.Engine.TitleState = new TitleLastState(mainIndex, practiceWindow, replayWindow);

            @_.Audio.StopMusic();
            @_.Engine.Shift(() => {
                // The first action waits until game data has loaded before beginning the stage;
                // the second starts the stage only if one exists.
                do { } while (!@_.Engine.GameDataLoaded);
                @_.Engine.BeginSTG(gsd);
            }, () => {
                if (@_.STG != null) @_.STG.Start();
            });
        }
        #endregion

        public void Back() {
            // Closing the bottom window exits the game; otherwise the window revealed is told it
            // is active again.
            if (SubWindow.Count > 1) {
                SubWindow.RemoveLast();
                SubWindow.Last.Value.OnActive();
            } else
                @_.Game.Exit();
        }
        public void Add(StatusWindowBase window) {
            SubWindow.AddLast(window);
        }

        public void DrawBackGround() {
            @_.Draw(@_.Texture.Title["screen_a"], 0, 0);
        }
        public void DrawInformationText(string text, Color col, float x = MainWindow.WindowWidth - 5, float y = MainWindow.WindowHeight - 20) {
            @_.Font.DrawStringRight(FontType.Info, text, new Vector2(x, y), col);
        }
        public void DrawInformationText(string text, float x = MainWindow.WindowWidth - 5, float y = MainWindow.WindowHeight - 20) {
            DrawInformationText(text, GetInformationColor(), x, y);
        }

        public void DrawInformationText(StatusWindowBase window) {
            DrawInformationText(TitleMessageTable.Informations[window.GetType()]);
        }
        Color GetInformationColor() {
            // One vibrating value goes into all four channels, so the text pulses in brightness
            // and opacity together.
            return new Color(new Vector4(MathUtil.Vibrate(count, 180f, 0.3f) + 0.8f));
        }
    }
}

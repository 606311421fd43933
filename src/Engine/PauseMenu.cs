/*
 * Runs the in-game pause screen. Show pauses the music and resets a frame counter, and Update acts
 * on the chosen option once that counter passes 10. Draw renders the background and the option
 * images. Resume restores the music and ends the pause, while Exit and Restart hand straight to
 * the STG engine.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using ObdaDor.Onryo.Engine;
using System.Linq;
using Masa.Util;

namespace ObdaDor.Onryo.Engine
{
    public class PauseMenu
    {
        LinearSelecter Selecter;

        Texture2D main;

        Texture2D[] options;

        Masa.Util.Input.ControlState input;

        int count;

        public PauseMenu()
        {
            input = @_.Input.ControlState;

            main = @_.Texture.Game["pause"];

            // The order of these options fixes the selector indices used in Update: 0 resume, 1
            // exit, 2 restart.
            options = new string[] { "pause_resume", "pause_exit", "pause_restart" }.Select(i => @_.Texture.Game[i]).ToArray();

            if (@_.STG.IsReplay)
            {
                // During a replay the restart option is dropped, so the selector has two entries
                // and index 2 cannot be reached.
                options = options.Take(2).ToArray();
            }

            Selecter = new LinearSelecter(input, options.Length, 30, SelectDirection.Portrait);
        }

        public void Update()
        {
            count++;

            // Input is ignored for the first 10 updates after Show, since Show sets count to 0.
            if (count > 10)
            {
                Selecter.Update();

                // A choice takes effect on release of A rather than on press, and Esc resumes
                // whatever option is highlighted.
                if (input.A.JustRelease)
                {
                    switch (Selecter.Index)
                    {
                        case 0: Resume(); break;
                        case 1: Exit(); break;
                        case 2: Restart(); break;
                    }
                }

                if (input.Esc.JustPush)
                {
                    Resume();
                }
            }
        }

        //ゲームに戻る
        void Resume()
        {
            Close();

            @_.STG.EndPause();
        }

        //ゲームを終了する
        void Exit()
        {
            @_.STG.ForceGameEnd();
        }

        //ゲーム再スタート
        void Restart()
        {
            @_.STG.Reset();
        }

        public void Show()
        {
            @_.Audio.PauseMusic();

            count = 0;
        }

        void Close()
        {
            @_.Audio.ResumeMusic();
        }

        public void Draw()
        {
            @_.Sprite.Draw(main, Vector2.Zero, Color.White);

            for (int i = 0; i < options.Length; i++)
            {
                // Options stack 72 pixels apart from y=210, so the third sits at y=354, and the
                // highlighted one is tinted red.
                @_.Sprite.Draw(options[i], new Vector2(200, 210 + 72 * i), null, Selecter.Index == i ? Color.Red : Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            }
        }
    }
}

/*
 * Asks whether to post the play result to Twitter and then reports the outcome. The window starts
 * in Normal, where a horizontal two-item selector picks post or cancel. It moves to Posting when
 * Post starts the request, and to Finish when the post callback reports success or failure. Each
 * state has its own update method, and the draw delegate is swapped together with the state so
 * that Draw follows it.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Masa.Util;

namespace ObdaDor.Onryo.Engine.Status
{
    class TwitterPostWindow : StatusWindowBase
    {
        SelecterBase Selecter;
        State state;

        enum State
        {
            Normal, Posting, Finish
        }

        private ExtraReplayHeader Result;

        public TwitterPostWindow(ExtraReplayHeader result) : base(true, false)
        {
            // Two choices laid out horizontally: index 0 is the post option and index 1 is cancel,
            // matching Message(1) and Message(2) in DrawNormal.
            Selecter = new LinearSelecter(Input, 2, 30, SelectDirection.Horizontal);

            this.state = State.Normal;

            this.Result = result;
            this.draw = DrawNormal;

        }

        object locker = new object();

        public override void Update()
        {
            base.Update();

            switch (state)
            {
                case State.Normal:
                    UpdateNormal();
                    break;
                case State.Posting:
                    UpdatePosting();
                    break;
                case State.Finish:
                    UpdateFinish();
                    break;
            }
        }

        void UpdateNormal()
        {
            Selecter.Update();
            if (IsAcceptInput())
            {
                if (Input.A.JustPush)
                {
                    // Index 1 is cancel; any other index posts and switches to the Posting state.
                    if (Selecter.Index == 1)
                    {
                        Close();
                        Cancell();
                    }
                    else
                    {
                        Post();
                        Enter();
                    }
                }
                // B cancels wherever the selector is.
                if (Input.B.JustPush)
                {
                    Cancell();
                    Close();
                }

            }
        }

        /// <summary>
        /// No input is read while posting; the window waits for the post callback to move it to
        /// Finish.
        /// </summary>
        void UpdatePosting()
        {
        }

        void UpdateFinish()
        {
            if (Input.A.JustPush || Input.B.JustPush)
            {
                Close();
                Enter();
            }
        }

        /// <summary>
        /// State and draw are set before the request starts, so the next Draw shows the posting
        /// text. The callback then sets Finish and picks the success or failure screen from its
        /// bool result.
        /// </summary>
        void Post()
        {
            state = State.Posting;
            draw = DrawPosting;

            _.Twitter.Post(
                CreatePostMessage(Result),
                (res) =>
                {
                    state = State.Finish;
                    if (res)
                    {
                        draw = DrawFinishSuccess;
                    }
                    else
                    {
                        draw = DrawFinishFailure;
                    }
                });
        }




        /// <summary>
        /// Builds the text from the replay header: an act label for Arrival 1 to 4, a 末法 prefix
        /// when Mode is 1, and a 練習 prefix in front of that when IsPractice is nonzero. For
        /// example, Arrival 3 with Mode 1 in practice gives 練習末法第参幕まで到達. Arrival 5 has no act label
        /// and ends with オールクリア, while any other value leaves the label empty before まで到達. The
        /// result is joined with the ship name and the formatted score.
        /// </summary>
        public static string CreatePostMessage(ExtraReplayHeader result)
        {
            string msg = "";
            switch (result.Arrival)
            {
                case 1:
                    msg = "第壱幕";
                    break;
                case 2:
                    msg = "第弐幕";
                    break;
                case 3:
                    msg = "第参幕";
                    break;
                case 4:
                    msg = "第四幕";
                    break;
            }

            if (result.Mode == 1)
            {
                msg = "末法"+msg;
            }

            if (result.IsPractice != 0)
            {
                msg = "練習" + msg;
            }

            if (result.Arrival == 5)
            {
                msg += "オールクリア";
            }
            else
            {
                msg += "まで到達";
            }

            return "#怨霊 を" + Tables.ShipNameJapanese(result.ShipType) + "でプレイ。\n" + msg + "、スコア " + ScoreManager.ScoreToString(result.Score) + "点。";
        }


        public override void Draw()
        {
            base.Draw();
            draw();
        }

        Action draw;

        void DrawNormal()
        {
            var choices = new[] { Message(1), Message(2) };
            _.Font.DrawString(FontType.Middle, Message(0), new Vector2(40, 100), Color.White);
            for (int i = 0; i < choices.Length; i++)
            {
                _.Font.DrawString(FontType.Middle, choices[i], new Vector2(100 + i * 80, 200),
                    TitleEngine.SelectionColor(i == Selecter.Index, true));
            }

            DrawArrow();

            Title.DrawInformationText(TitleMessageTable.TwitterInformations[0], 635, 460);
        }
        void DrawPosting()
        {
            // The vertical position changes with Count through MathUtil.Vibrate to animate the
            // waiting text.
            _.Font.DrawString(FontType.Middle, Message(3), new Vector2(100, 100+MathUtil.Vibrate(Count, 60, 10)), Color.White);
        }
        void DrawFinishSuccess()
        {
            _.Font.DrawString(FontType.Middle, Message(4), new Vector2(100, 100), Color.White);
            Title.DrawInformationText(TitleMessageTable.TwitterInformations[1], 635, 460);
        }
        void DrawFinishFailure()
        {
            _.Font.DrawString(FontType.Middle, Message(5), new Vector2(100, 100), Color.White);
            Title.DrawInformationText(TitleMessageTable.TwitterInformations[1], 635, 460);
        }

        /// <summary>
        /// Indices used in this window: 0 is the prompt, 1 and 2 are the choices, 3 is posting, 4
        /// is success and 5 is failure.
        /// </summary>
        private string Message(int i)
        {
            return MessageTable.TwitterMessage[i];
        }
    }
}

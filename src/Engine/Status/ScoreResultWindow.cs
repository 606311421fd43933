/*
 * Shows the high scores for one ship and difficulty. A horizontal selector chooses among three
 * ships and a vertical one between two difficulties, and both update every frame. Draw maps their
 * indices to portrait and name textures, a difficulty label, and the scores returned by
 * ScoreManager. B calls Title.Back and cancels, while A closes this window and adds the
 * achievements window.
 */
using System;
using System.Linq;
using Masa.Util.Input;
using Masa.Util;
using ObdaDor.Onryo.Engine.Graphic;
using Microsoft.Xna.Framework;

namespace ObdaDor.Onryo.Engine.Status
{
    public class ScoreResultWindow : StatusWindowBase
    {
        SelecterBase ShipSelecter, DifficultySelecter;

        ScoreManager score;

        public ScoreResultWindow()
            : base(true, true)
        {
            score = new ScoreManager();

            ShipSelecter = new LinearSelecter(Input, 3, 30, SelectDirection.Landscape);
            DifficultySelecter = new LinearSelecter(Input, 2, 30, SelectDirection.Portrait);
        }

        public override void Update()
        {
            base.Update();

            ShipSelecter.Update();
            DifficultySelecter.Update();

            if (IsAcceptInput())
            {
                if (Input.B.JustPush)
                {
                    @_.Title.Back();

                    this.Cancell();
                }
                if (Input.A.JustPush)
                {
                    this.Close();

                    @_.Title.Add(new AchievementWindow());

                    this.Enter();
                }
            }
        }

        public override void Draw()
        {
            base.Draw();

            string shipName = null;
            string shipImage = null;

            // The same 0.2 is used for red, green and blue, which dims the portrait and name into
            // a faint backdrop behind the scores.
            float shipAlpha = 0.2f;

            if (ShipSelecter.Index == 0)
            {
                shipName = "nameMasaka";
                shipImage = "masakado";
            }
            else if (ShipSelecter.Index == 1)
            {
                shipName = "nameNanashi";
                shipImage = "nanashi";
            }
            else if (ShipSelecter.Index == 2)
            {
                shipName = "nameMichi";
                shipImage = "michizane02";
            }

            @_.Sprite.Draw(@_.Texture.Title[shipImage], Vector2.Zero, new Color(shipAlpha, shipAlpha, shipAlpha));
            @_.Sprite.Draw(@_.Texture.Title[shipName], new Vector2(520, 50), new Color(shipAlpha, shipAlpha, shipAlpha));

            string difficultyName;

            if (DifficultySelecter.Index == 0)
            {
                difficultyName = "本編";
            }
            else
            {
                difficultyName = "末法";
            }

            @_.Font.DrawStringCenter(FontType.Big, difficultyName, new Vector2(320, 60), Color.White);

            int line = 0;

            // The selector indices are cast straight to Difficulty and ShipType, so the enum
            // values must follow the same order as the textures and labels chosen above.
            foreach (double highScore in score.GetHighScores((Difficulty)DifficultySelecter.Index, (ShipType)ShipSelecter.Index))
            {
                // Each score takes a 60-pixel line from y=90, so the third is drawn at y=210.
                @_.Font.DrawString(FontType.Big, ScoreManager.ScoreToStringFixed(highScore) + "点", new Vector2(30, 90 + line * 60), Color.White);

                line++;
            }

            DrawArrow();

            Title.DrawInformationText(this);
        }
    }
}

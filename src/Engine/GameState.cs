/*
 * Keeps the running score and the stored high score for the current ship type and difficulty, and
 * records the score through ScoreManager on Save. Each frame it draws the score text and the life
 * gauge. Update advances the counters that animate the gauge: a scrolling overlay offset and a
 * frame count since GetGauge that tints the gauge label.
 */
using System;
using System.Linq;
using ObdaDor.Onryo.Engine.Status;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Masa.Util;
using Microsoft.Xna.Framework.Audio;
using ObdaDor.Onryo.Engine.Graphic;

namespace ObdaDor.Onryo.Engine
{
    public class GameState
    {
        ScoreManager ScoreManager = new ScoreManager();

        public double Score { get; private set; }
        double highScore;

        int Count;

        /// <summary>
        /// The high score is read once here from _.STG.ShipType and _.Difficulty, so both must be
        /// set before a GameState is created. GaugeGetCount starts at 1000 so the label is drawn
        /// untinted until GetGauge is first called.
        /// </summary>
        public GameState()
        {
            mulBlend = new BlendState()
            {
                AlphaSourceBlend = Blend.Zero,
                ColorSourceBlend = Blend.Zero,
                AlphaDestinationBlend = Blend.SourceColor,
                ColorDestinationBlend = Blend.SourceColor,
            };
            LoadHighScore();
            GaugeGetCount = 1000;
        }

        


        private void LoadHighScore()
        {
            highScore=ScoreManager.GetHighScore(_.STG.ShipType,_.Difficulty);
        }
        double gaugeY;

        int GaugeGetCount;

        public void Update()
        {
            // The overlay scroll speed scales with RankRate, and DrawGauge wraps the accumulated
            // offset modulo 480.
            gaugeY += _.STG.Ship.RankRate * 30 * 100 * 5;
            Count++;
            GaugeGetCount++;
        }

        /// <summary>
        /// Only the current score is cleared; the high score read at construction is kept.
        /// </summary>
        public void Reset()
        {
            Score = 0;
        }

        /// <summary>
        /// Zero and negative amounts are ignored, so the score never decreases through this method.
        /// </summary>
        public void AddScore(double d)
        {
            if (d > 0)
            {
                Score += d;
            }
        }


        public void GetGauge()
        {
            GaugeGetCount = 0;
        }

        public void Save()
        {
            ScoreManager.InputScore(Score,_.STG.ShipType,_.Difficulty);
        }

        const int Right = 650;

        public void Draw()
        {
            DrawScore();

            DrawLife();
        }

        const int RHeight = 459;

        void DrawLife()
        {
            DrawGauge((int)_.STG.Field.DrawFrame.Right);
        }

        readonly BlendState mulBlend;

        /// <summary>
        /// Gauge height is proportional to remaining life. With Life 50 of LifeMax 100, fillHeight
        /// is 459*50/100 = 229, and the bottom 229 rows of the texture are drawn so the bar's
        /// bottom stays at y = 476. The overlay pass ends the caller's sprite batch, redraws the
        /// same rectangle with a multiplicative blend and reopens an alpha-blend batch. Draw must
        /// therefore be called inside a Begin/End pair, and it leaves a batch open.
        /// </summary>
        private void DrawGauge(int x)
        {
            int fillHeight = (int)(RHeight * _.STG.Ship.Life / _.STG.Ship.LifeMax);

            var source = new Rectangle(0, RHeight - fillHeight, 12, fillHeight);
            var destination = new Rectangle(x + 4, RHeight - fillHeight + 17, 12, fillHeight);
            _.Sprite.Draw(_.Texture.Game["gauge"], destination, source, Color.White);
            _.Sprite.End();
            _.Sprite.Begin(SpriteSortMode.Deferred, mulBlend);
            int overlayY = ((int)gaugeY) % 480;
            _.Sprite.Draw(_.Texture.Game["gauge_blend"], destination, new Rectangle(0, overlayY, 12, fillHeight), Color.White);
            _.Sprite.End();
            _.Sprite.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            _.Sprite.Draw(_.Texture.Game["lifegauge"],
                new Vector2(x, 0), Color.White);

            // Blue is 0 just after GetGauge and reaches 1 after 20 frames; for example, 10 frames
            // in gives 0.5. The label fades from yellow back to white, and Color clamps larger
            // values to 1.
            float blue = GaugeGetCount / 20.0f;
            _.Sprite.Draw(_.Texture.Game["lifechar"],
                new Vector2(x + 1, 1),
                new Color(1, 1, blue));

            // Clamped at 0 so negative life never shows a negative percentage.
            string percentText = Math.Max(0, (int)(100 * _.STG.Ship.Life / _.STG.Ship.LifeMax)).ToString();
            var col = new Color(212, 197, 31);
            _.Font.DrawStringCenter(FontType.Life, percentText, new Vector2(x + 53, 397), col);
            _.Font.DrawStringCenter(FontType.Life, "％", new Vector2(x + 53, 420), col);
        
        }

        private void DrawScore()
        {
            _.Font.DrawStringRight(FontType.Score, ScoreManager.ScoreToStringFixed(highScore) + "点", new Vector2(Right - 14, 5), Color.White);
            _.Font.DrawStringRight(FontType.Score, ScoreManager.ScoreToStringFixed(Score) + "点", new Vector2(Right - 14, 35), Color.White);
        }
    }
}

/*
 * A pool of 128 floating score popups, each showing a number for about 60 updates and then
 * clearing itself. It also holds a small manager that draws the current stage's name image before
 * the game status.
 */
using ObdaDor.Onryo.Chara;
using Microsoft.Xna.Framework;

namespace ObdaDor.Onryo.Engine
{
    public class ScoreEffectManager : CharaManager<ScoreEffect>
    {
        public ScoreEffectManager() : base(128) { }

        /// <summary>
        /// Takes the first unused pooled effect from the base class and restarts it with the new
        /// position and value.
        /// </summary>
        public void Set(Vector2 pos, int val)
        {
            var effect = this.GetUnusedFirstItem();
            effect.Set(pos, val);
        }
    }

    public class ScoreEffect : CharaBase
    {
        const int AppearTime = 60;

        private string text;
        private int count;

        public ScoreEffect()
        {
        }

        public void Set(Vector2 pos, int val)
        {
            base.Set();
            this.text = val.ToString();
            this.Existance = true;
            this.Position = pos;
            this.count = 0;
        }

        /// <summary>
        /// count starts at 0 in Set, so Existance turns false on the 61st update.
        /// </summary>
        public override void Update()
        {
            ++this.count;
            if (this.count > ScoreEffect.AppearTime)
            {
                this.Existance = false;
            }
        }

        public override void Draw()
        {
            // The alpha factor is 4*(1-count/60), and results above 1 saturate. Text stays fully
            // opaque while count is 45 or less and then fades to zero at count 60; for example,
            // count 50 gives about 0.67.
            _.Font.DrawStringCenter(FontType.SmallScore, this.text, this.Position,
                Color.White * (4.0f * (1.0f - (float)this.count / ScoreEffect.AppearTime)));
        }
    }

    class GameStateManager
    {
        public GameState Status;

        public GameStateManager()
        {
            this.Status = new GameState();
        }

        /// <summary>
        /// Stage 1 and stage 2 each map to their own name texture. It is drawn at (496,189) before
        /// the status panel.
        /// </summary>
        public void Draw()
        {
            string tex = null;
            switch (_.STG.StageNumber)
            {
                case 1:
                    tex = "name_st1";
                    break;
                case 2:
                    tex = "name_st2";
                    break;
            }
            _.Draw(_.Texture.Game[tex], 496, 189);
            this.Status.Draw();
        }
    }
}

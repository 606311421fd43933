/*
 * Shows the logo fading in over a white screen for a fixed number of updates, and plays the logo
 * sound once when created.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Masa.Util;
using Masa.Util.Input;

namespace ObdaDor.Onryo.Engine.Status {
    public class LogoCut : StatusWindowBase {
        Texture2D tex;
        /// <summary>
        /// Update closes the window when Count reaches this value.
        /// </summary>
        readonly int AppearTime = 90;

        public LogoCut() : base(false, false) {
            tex = @_.Game.Content.Load<Texture2D>(@"texture\system\title\logo");
            _.Game.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>(@"sound\logo").Play();
        }

        public override void Update() {
            base.Update();
            if(Count == AppearTime)
                Close();
        }

        public override void Draw() {
            // Ends the sprite batch so the white fill is drawn outside it, then restarts the batch
            // for the logo.
            _.Sprite.End();
            _.Graphic.Fill(Color.White);

            _.Sprite.Begin();
            float alpha;
            // Alpha rises linearly over the first 30 counts (Count 15 gives 0.5) and then stays at
            // 1.
            if(Count > 30) {
                alpha = 1;
            } else {
                alpha = ((float)Count) * (1.0f / 30.0f);
            }
            _.Sprite.Draw(tex, new Vector2(165, 84), new Color(1, 1, 1, alpha));
        }
    }
}

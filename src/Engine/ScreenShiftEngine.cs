/*
 * Plays a screen transition: a texture slides down over the window for HalfTime frames, stays for
 * WaitTime, then slides back up. DestoryAction runs while the screen is fully covered and
 * InitializeAction once the slide-out ends, so the scene can be swapped unseen.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace ObdaDor.Onryo.Engine
{
    public class ScreenShiftEngine : IEngine
    {
        static readonly int HalfTime = 30;

        static readonly float Speed = MainWindow.WindowHeight / HalfTime;

        static readonly int WaitTime = 10;

        Texture2D texture;

        int count;

        Action DestoryAction;

        Action InitializeAction;

        /// <summary>
        /// With HalfTime 30 and WaitTime 10, count 0 gives -WindowHeight and counts 30 to 40 hold Y
        /// at or near 0. Count 70 returns Y to -WindowHeight.
        /// </summary>
        float Y
        {
            get
            {
                if (count <= HalfTime)
                {
                    return count * Speed - MainWindow.WindowHeight;
                }
                else if (count >= HalfTime + WaitTime)
                {
                    return (HalfTime + WaitTime + HalfTime - count) * Speed - MainWindow.WindowHeight;
                }
                else
                {
                    return 0;
                }
            }
        }

        public ScreenShiftEngine(Action destroy, Action init)
        {
            this.texture = @_.Texture.Title["screen_a"];

            this.DestoryAction = destroy;

            this.InitializeAction = init;
        }

        public void Update()
        {
            count++;

            // Fires at count 35, midway through the hold.
            if (count == HalfTime + (WaitTime / 2))
            {
                DestoryAction();
            }

            // Fires at count 70, when the texture has slid back out. count keeps rising
            // afterwards, so neither action repeats.
            if (count == HalfTime * 2 + WaitTime)
            {
                InitializeAction();
            }
        }

        public void Draw()
        {
            @_.Sprite.Begin();

            @_.Draw(texture, 0, Y);

            @_.Sprite.End();
        }
    }
}

/*
 * Thin wrapper over the graphics device that registers itself as @_.Graphic when constructed. It
 * offers clears, sprite batch begin and end, and render target, texture and sampler setters.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace ObdaDor.Onryo.Engine
{
    public class GraphicManager
    {
        Game Game;
        Viewport view;

        public GraphicsDevice Device
        {
            get
            {
                return @_.Game.GraphicsDevice;
            }
        }

        public GraphicManager(Game game)
        {
            @_.Graphic = this;
            this.Game = game;
            view = new Viewport(0, 0, MainWindow.WindowWidth, MainWindow.WindowHeight);
        }

        public void Draw()
        {
            Device.Clear(Color.DarkGreen);
        }

        public void Fill(Color col)
        {
            Device.Clear(col);
        }

        public void BeginSprite()
        {
            @_.Sprite.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
        }

        public void EndSprite()
        {
            @_.Sprite.End();
        }

        /// <summary>
        /// Just ends the sprite batch, the same as EndSprite.
        /// </summary>
        public void SetNonSprite()
        {
            @_.Sprite.End();
        }

        public void SetRenderTarget(RenderTarget2D target)
        {
            Device.SetRenderTarget(target);
        }

        /// <summary>
        /// Clears to transparent, so later blending over the target keeps the existing content, as
        /// BlurEffect relies on.
        /// </summary>
        public void ClearTarget()
        {
            Device.Clear(Color.Transparent);
        }

        public void ClearTarget(Color col)
        {
            Device.Clear(col);
        }

        /// <summary>
        /// Sets texture slot 0 only, the same slot BlurEffect binds to directly.
        /// </summary>
        public void SetTexture(Texture tex)
        {
            Device.Textures[0] = tex;
        }


        public void SetSamplerState(SamplerState state)
        {
            Device.SamplerStates[0] = state;
        }
    }
}

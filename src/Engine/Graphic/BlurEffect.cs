/*
 * Blurs whatever is drawn between Begin and End, then composites it onto a caller-chosen target.
 * Begin redirects drawing into an offscreen target. End runs a horizontal pass into a second
 * target, then a vertical pass onto the caller's target with alpha blending, then draws the
 * unblurred image over the result. The shader technique chosen picks the alpha or color variant.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using ObdaDor.Onryo.Engine;

namespace ObdaDor.Onryo.Engine.Graphic
{
    public class BlurEffect
    {
        RenderTarget2D original;
        RenderTarget2D half;
        GraphicsDevice Device;

        VertexPositionTexture[] vertex;
        short[] index;

        Effect effect;
        EffectParameter size;
        EffectParameter color;

        readonly float Width, Height;
        BlendState Alpha;
        BlendState BaseWriteBlend;

        public BlurEffect(int width, int height)
        {
            Width = width; Height = height;
            Device = @_.Game.GraphicsDevice;
            original = new RenderTarget2D(Device, width, height, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
            // Dividing by 1 makes this second target the same size as the first.
            half = new RenderTarget2D(Device, width / 1, height / 1, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);

            // Full-screen quad in clip space. Texture v is flipped so that (0,0) samples the
            // image's top-left.
            vertex = new VertexPositionTexture[]{                               
                new VertexPositionTexture(new Vector3(-1.0f, 1.0f, 0.0f), new Vector2(0, 0)),
                new VertexPositionTexture(new Vector3(-1.0f, -1.0f, 0.0f), new Vector2(0, 1)),
                new VertexPositionTexture(new Vector3(1.0f, -1.0f, 0.0f), new Vector2(1, 1)),
                new VertexPositionTexture(new Vector3(1.0f, 1.0f, 0.0f), new Vector2(1, 0))	
            };

            // Two triangles, 2-1-0 and 3-2-0, cover the quad.
            index = new short[]
            {
                2, 1, 0,
                3, 2, 0
            };

            effect = @_.Game.Content.Load<Effect>("effect\\blur");
            size = effect.Parameters["size"];
            // One texel step in texture space, e.g. a width of 400 gives 0.0025.
            size.SetValue(new Vector2(1.0f / width, 1.0f / height));
            color = effect.Parameters["Color"];

            // Standard source-alpha blending, applied to both color and alpha, for laying the
            // vertical pass onto the caller's target.
            Alpha = new BlendState()
            {
                ColorSourceBlend = Blend.SourceAlpha,
                AlphaSourceBlend = Blend.SourceAlpha,
                ColorDestinationBlend = Blend.InverseSourceAlpha,
                AlphaDestinationBlend = Blend.InverseSourceAlpha
            };

            // One/Zero overwrites the destination, so the horizontal pass stores its raw output in
            // the second target.
            BaseWriteBlend = new BlendState()
            {
                ColorBlendFunction = BlendFunction.Add,
                AlphaBlendFunction = BlendFunction.Add,
                ColorSourceBlend = Blend.One,
                AlphaSourceBlend = Blend.One,
                ColorDestinationBlend = Blend.Zero,
                AlphaDestinationBlend = Blend.Zero
            };
        }

        /// <summary>
        /// Leaves the offscreen target bound and cleared to transparent, so End must follow or
        /// later drawing stays offscreen.
        /// </summary>
        public void Begin()
        {
            Device.SetRenderTarget(original);
            @_.Graphic.ClearTarget();
        }

        public void End(RenderTarget2D target, Vector4 blend)
        {
            EndInternal("AlphaTeq", target, blend);
        }

        public void EndColor(RenderTarget2D target, Vector4 blend)
        {
            EndInternal("ColorTeq", target, blend);
        }

        /// <summary>
        /// Order matters: technique, sampler and color are set before any pass is applied. The
        /// final pass draws the sharp original over its own blur. The caller's target stays bound
        /// afterwards.
        /// </summary>
        private void EndInternal(string teqName, RenderTarget2D target, Vector4 blend)
        {
            effect.CurrentTechnique = effect.Techniques[teqName];
            // Clamping stops samples past the edges from wrapping to the opposite side.
            Device.SamplerStates[0] = SamplerState.LinearClamp;
            color.SetValue(blend);

            Device.SetRenderTarget(half);
            @_.Graphic.ClearTarget();
            Device.BlendState = this.BaseWriteBlend;
            SetTexture(original);
            effect.CurrentTechnique.Passes["PassX"].Apply();
            DrawFill();

            Device.SetRenderTarget(target);
            Device.BlendState = this.Alpha;
            SetTexture(half);
            effect.CurrentTechnique.Passes["PassY"].Apply();
            DrawFill();

            Device.BlendState = BlendState.AlphaBlend;
            SetTexture(original);
            effect.CurrentTechnique.Passes["Normal"].Apply();
            DrawFill();
        }

        private void DrawFill()
        {
            Device.DrawUserIndexedPrimitives<VertexPositionTexture>(
                PrimitiveType.TriangleList, vertex, 0, 4, index, 0, 2);
        }

        private void SetTexture(Texture2D tex)
        {
            Device.Textures[0] = tex;
        }
    }
}

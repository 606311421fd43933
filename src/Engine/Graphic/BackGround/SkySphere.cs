/*
 * Draws a sky backdrop by rendering the "sky" model with a cube texture chosen by key. The
 * constructor loads the model, Init picks the cube texture from the Sky table whose keys Table
 * lists, and Draw sets the device state and the effect's view and projection from the stage
 * background before drawing each mesh part.
 */
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ObdaDor.Onryo.Engine.Graphic.BackGround{
    public class SkySphere : BackGroundComponentBase{
        Model sphere;
        TextureCube texture;

        public static IEnumerable<string> Table { get { return @_.Texture.Sky.Select(i => i.Key);} }

        public SkySphere() : base("sky") {
            sphere = @_.Model["sky"];
        }
        public void Init(string tex) {
            texture = @_.Texture.Sky[tex];
        }

        public void Update() {
        }
        public void Draw() {
            Device.BlendState = BlendState.Opaque;
            Device.RasterizerState = RasterizerState.CullNone;
            // Depth testing and writing are off and culling is disabled, so every face of the
            // sphere is drawn and anything drawn afterwards covers it.
            Device.DepthStencilState = DepthStencilState.None;
            Device.Textures[0] = texture;
            Device.SamplerStates[0] = SamplerState.LinearWrap;

            Effect.Parameters["View"].SetValue(@_.STG.BackGround.View);
            Effect.Parameters["Projection"].SetValue(@_.STG.BackGround.Projection);
            Effect.Parameters["Color"].SetValue(Vector4.One);
            Effect.CurrentTechnique.Passes[0].Apply();

            foreach (var mesh in sphere.Meshes) {
                foreach (var part in mesh.MeshParts) {
                    Device.SetVertexBuffer(part.VertexBuffer);
                    Device.Indices = part.IndexBuffer;
                    Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.VertexOffset, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);
                }
            }
        }
    }
}

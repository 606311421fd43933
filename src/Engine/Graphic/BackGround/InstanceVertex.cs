/*
 * Describes the per-instance vertex data for one instance: a world matrix spread across four
 * Vector4 texture-coordinate elements. They use usage indices 1 to 4 at byte offsets 0, 16, 32 and
 * 48, 64 bytes in all, matching the single Matrix field.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace ObdaDor.Onryo.Engine.Graphic.BackGround
{
    struct InstanceVertex : IVertexType
    {
        private static readonly VertexDeclaration Decla = new VertexDeclaration(
            new[]{
            new VertexElement(0,VertexElementFormat.Vector4,VertexElementUsage.TextureCoordinate,1),
            new VertexElement(16,VertexElementFormat.Vector4,VertexElementUsage.TextureCoordinate,2),
            new VertexElement(32,VertexElementFormat.Vector4,VertexElementUsage.TextureCoordinate,3),
            new VertexElement(48,VertexElementFormat.Vector4,VertexElementUsage.TextureCoordinate,4)
            });

        public VertexDeclaration VertexDeclaration
        {
            get { return Decla; }
        }

        private Matrix World;

        /// <summary>
        /// The matrix is stored transposed, so each 16-byte element holds one column of w.
        /// </summary>
        public InstanceVertex(Matrix w)
        {
            World = Matrix.Transpose(w);
        }
    }
}

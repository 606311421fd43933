/*
 * Collects textured ground quads described by script calls and turns them into static GPU buffers,
 * one vertex and index buffer per texture. Put only records chips, and Make groups them by texture
 * and builds the buffers. Draw sets light, eye and fog-related effect parameters once, then issues
 * one indexed draw per texture group, so Make must run before Draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ObdaDor.Onryo.Engine.Graphic.BackGround
{
    public class BackGroundChipManager : BackGroundComponentBase
    {
        private List<BackGroundChip> chips;

        private struct DrawSet
        {
            public readonly VertexBuffer VertexBuffer;
            public readonly IndexBuffer Index;
            public readonly Texture2D Texture;

            /// <summary>
            /// Both sequences are copied to arrays so that each buffer is sized to the exact
            /// element count. The write-only buffers then hold that data for the life of the set.
            /// </summary>
            public DrawSet(IEnumerable<VertexPositionNormalTexture> vertices, IEnumerable<short> indices, Texture2D tex)
            {
                VertexPositionNormalTexture[] vertex = vertices.ToArray();
                VertexBuffer = new VertexBuffer(
                    @_.Game.GraphicsDevice, typeof(VertexPositionNormalTexture),
                    vertex.Length, BufferUsage.WriteOnly);
                VertexBuffer.SetData(vertex);

                short[] index = indices.ToArray();
                Index = new IndexBuffer(@_.Game.GraphicsDevice,
                    IndexElementSize.SixteenBits, index.Length, BufferUsage.WriteOnly);
                Index.SetData(index);
                Texture = tex;
            }
        }

        private DrawSet[] items;
        internal Light Light { get; set; }

        public BackGroundChipManager()
            : base("groundChip")
        {
            this.chips = new List<BackGroundChip>();
        }

        public void Put(string texture, float x, float y, float z, float width, float height, float rot)
        {
            this.chips.Add(new BackGroundChip(texture, new Vector3(x, y, z), width, height, rot));
        }

        public void Make()
        {
            // Within a group, chip k owns vertices 4k to 4k+3 and gets indices 4k plus
            // 0,1,2,0,2,3. For two chips this gives 0,1,2,0,2,3,4,5,6,4,6,7. The vertices are
            // concatenated in the same group order, so the offsets line up.
            this.items = this.chips.GroupBy(c => c.Texture)
                .Select(g =>
                 new DrawSet(g.SelectMany(i => i.Vertex),
                 Enumerable.Range(0, g.Count()).Select(i => i * 4).SelectMany(i => new[] { 0, 1, 2, 0, 2, 3 }.Select(j => (short)(i + j))),
                 g.Key)).ToArray();
        }

        private RasterizerState raster = new RasterizerState()
        {
            DepthBias = 0.5f,
            CullMode = CullMode.CullClockwiseFace,
        };

        /// <summary>
        /// The light is read from Light, which the generator assigns through its light command. The
        /// eye vector is the owning background's position.
        /// </summary>
        public void Draw()
        {
            Effect.Parameters["LightVector"].SetValue(this.Light.Dir);
            Effect.Parameters["LightColor"].SetValue(this.Light.Color);
            Effect.Parameters["EyeVector"].SetValue(this.BackGround.Position);

            Device.DepthStencilState = DepthStencilState.Default;
            Device.RasterizerState = RasterizerState.CullClockwise;

            SetViewProjection();
            Device.BlendState = BlendState.AlphaBlend;
            // Textures are switched once per group rather than once per chip, and the pass is
            // reapplied after each texture change.
            foreach (DrawSet item in this.items)
            {
                @_.Graphic.SetTexture(item.Texture);
                Device.SetVertexBuffer(item.VertexBuffer);
                Device.Indices = item.Index;
                Effect.CurrentTechnique.Passes[0].Apply();
                Device.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                    0, 0, item.VertexBuffer.VertexCount,
                    0, item.Index.IndexCount / 3);
            }
        }
    }

    public class BackGroundChip
    {
        public Texture2D Texture { get; set; }

        public VertexPositionNormalTexture[] Vertex { get; set; }

        /// <summary>
        /// Builds one horizontal quad: half extents are taken along x and z, rotated about the Y
        /// axis by yRotate radians, and then moved to center.
        /// </summary>
        public BackGroundChip(string texture, Vector3 center, float width, float height, float yRotate)
        {
            this.Texture = @_.Texture.Ground[texture];
            width *= 0.5f;
            height *= 0.5f;
            Matrix mat = Matrix.CreateRotationY(yRotate);
            // Corners in order (1,1),(1,-1),(-1,-1),(-1,1). For example, width 4, height 2, no
            // rotation and center at the origin give (2,0,1),(2,0,-1),(-2,0,-1),(-2,0,1).
            int[] x = { 1, 1, -1, -1 };
            int[] z = { 1, -1, -1, 1 };
            var positions = x.Zip(z, (cx, cz) => new Vector3(cx * width, 0, cz * height))
                .Select(pos => Vector3.Transform(pos, mat) + center);
            int[] u = { 1, 1, 0, 0 };
            int[] v = { 1, 0, 0, 1 };
            var coords = u.Zip(v, (cu, cv) => new Vector2(cu, cv));
            // All four normals point down the negative Y axis. Positions, UVs and normals are
            // zipped by position in their sequences, so the three arrays must stay in the same
            // corner order.
            var normals = Enumerable.Repeat(new Vector3(0, -1, 0), 4);
            this.Vertex = positions.Zip(coords, (p, c) => new { p = p, c = c })
                .Zip(normals, (pc, n) => new VertexPositionNormalTexture(pc.p, n, pc.c)).ToArray();
        }
    }
}

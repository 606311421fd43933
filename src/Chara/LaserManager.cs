/*
 * Pools up to 64 lasers and draws all live ones in one indexed triangle-list call. Each frame,
 * SetVertex lets every live laser write its vertices back to back into one shared buffer. SetIndex
 * then adds two triangles for each quad in that laser's span, and Draw submits the filled prefix
 * of both buffers with the laser effect and texture.
 */
using System;
using System.Linq;
using Masa.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ObdaDor.Onryo.Chara
{
    public class LaserManager : BulletManagerBase<Laser>
    {
        public const int CharaMax = 64;

        public readonly int VertexMax;

        private Effect Effect;
        private VertexPositionColorTexture[] Vertex;
        private short[] Index;
        private Texture2D Texture;

        public LaserManager()
            : base(CharaMax)
        {
            // Texture coordinates are filled once here: X alternates 0,1 between the two vertices
            // of a pair and Y grows by 1/64 per vertex, so vertex 0 is (0,0), vertex 1 is (1,1/64)
            // and vertex 2 is (0,2/64).
            this.VertexMax = 8192;
            this.Vertex = new VertexPositionColorTexture[VertexMax];
            for (int i = 0; i < this.Vertex.Length; ++i)
            {
                this.Vertex[i].TextureCoordinate.X = i % 2;
                this.Vertex[i].TextureCoordinate.Y = (float)i / 64;
            }

            this.Index = new short[24576];

            this.Effect = _.Game.Content.Load<Effect>("effect\\laser");
            this.Texture = _.Texture.Chara["drillLaser"].Texture;
        }

        /// <summary>
        /// The speed is split into x and y velocity parts before the call. The laser goes into the
        /// first slot with Existance clear, and when every slot is live the request is dropped.
        /// </summary>
        public void Set(Vector2 pos, float spd, float ang, EnemyBase parent, string script, float a0, float a1)
        {
            float cos = ang.Cos() * spd;
            float sin = ang.Sin() * spd;
            for (int i = 0; i < this.Length; ++i)
            {
                if (!this.Chara[i].Existance)
                {
                    this.Chara[i].Set(pos, cos, sin, parent, script, a0, a1);
                    return;
                }
            }
        }

        private struct VertexIndex
        {
            public int Vertex;
            public int Index;

            public VertexIndex(int v, int i)
            {
                this.Vertex = v;
                this.Index = i;
            }
        }

        public override void Draw()
        {
            // With no live laser nothing is drawn, and the device states set below are left
            // unchanged.
            VertexIndex s = SetVertex();
            if (s.Vertex == 0)
            {
                return;
            }

            GraphicsDevice d = @_.Graphic.Device;
            d.RasterizerState = RasterizerState.CullNone;
            d.BlendState = BlendState.AlphaBlend;
            this.Effect.Parameters["tex"].SetValue(this.Texture);
            this.Effect.CurrentTechnique.Passes[0].Apply();

            // The vertex count and index count come from SetVertex, and the primitive count is the
            // number of indices divided by three.
            @_.Graphic.Device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList,
                this.Vertex, 0, s.Vertex, this.Index, 0, s.Index / 3);
        }

        /// <summary>
        /// Lasers are packed without gaps. Each laser's SetVertex returns the index just past its
        /// last vertex, which becomes meshBegin for the next laser, while index carries the running
        /// total of written indices.
        /// </summary>
        private VertexIndex SetVertex()
        {
            int vertexIndex = 0;
            int meshBegin = 0;
            int index = 0;
            for (int i = 0; i < this.Length; ++i)
            {
                if (this.Chara[i].Existance)
                {
                    meshBegin = vertexIndex;
                    vertexIndex = this.Chara[i].SetVertex(this.Vertex, meshBegin);
                    index = SetIndex(meshBegin, vertexIndex, index);
                }
            }
            return new VertexIndex(vertexIndex, index);
        }

        // fromから始まってtoで終わる頂点バッファで0,1,2,3と順に並んでいるすべての四角形を描くため、
        // 該当するインデックスバッファを追加する
        private int SetIndex(int from, int to, int ind)
        {
            // Vertices form pairs, and n pairs give n-1 quads of six indices. For example, from 0
            // to 6 writes (0,1,2),(1,3,2),(2,3,4),(3,5,4) and returns ind+12.
            for (int i = 0; i < (to - from) / 2 - 1; ++i)
            {
                this.Index[ind + i * 6 + 0] = (short)(from + i * 2 + 0);
                this.Index[ind + i * 6 + 1] = (short)(from + i * 2 + 1);
                this.Index[ind + i * 6 + 2] = (short)(from + i * 2 + 2);
                this.Index[ind + i * 6 + 3] = (short)(from + i * 2 + 1);
                this.Index[ind + i * 6 + 4] = (short)(from + i * 2 + 3);
                this.Index[ind + i * 6 + 5] = (short)(from + i * 2 + 2);
            }

            return ind + ((to - from) / 2 - 1) * 6;
        }
    }
}

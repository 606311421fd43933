/*
 * Draws a textured ray as a flat quad stretched between two screen points, with its texture
 * scrolling along the ray's length over time. The constructor builds the index list and four white
 * vertices. Their U coordinates of 1, 1, 0 and 0 span the ray's width. Update advances a frame
 * counter. Draw rebuilds positions and V coordinates from the endpoints and that counter. It then
 * renders through the loaded laser shader with culling off and alpha blending on. The scroll only
 * moves if Update is called once per frame alongside Draw.
 */
namespace ObdaDor.Onryo.Chara
{
    using System;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    class NanashiRay
    {
        private const float VertexTextureRate = 0.0025f;
        private const float TextureSpeed = 0.03f;
        private const float Width = 12f;

        private short[] indexData;
        private VertexPositionColorTexture[] vertexData;
        private readonly Effect effect;

        private readonly Texture2D texture;
        
        private int count = 0;

        public NanashiRay()
        {
            // 頂点座標・インデックスデータの用意
            this.indexData = new short[] { 0, 1, 2, 0, 2, 3 };
            this.vertexData = new VertexPositionColorTexture[4];

            int[] signs = new int[] { 1, 1, -1, -1 };

            for (int i = 0; i < signs.Length; i++)
            {
                this.vertexData[i].Color = Color.White;
                // Maps the signs to U = 1, 1, 0, 0, so vertices 0 and 1 (offset by +tangent) sit
                // at one texture edge and vertices 2 and 3 at the other.
                this.vertexData[i].TextureCoordinate.X = ((signs[i] * 0.5f) + 0.5f);
            }

            // エフェクトの読み込み
            this.effect = _.Game.Content.Load<Effect>(@"effect\laser");

            // テクスチャの読み込み
            this.texture = _.Texture.Effect["nanashiRay"];
        }

        public void Update()
        {
            count ++;
        }

        public void Draw(Vector2 from, Vector2 to)
        {
            GraphicsDevice device = _.Game.GraphicsDevice;

            // Positions and V coordinates are only written here, so this must run before the
            // primitives are drawn.
            this.SetVertex(from, to);
            
            // カリングを無効にする
            device.RasterizerState = RasterizerState.CullNone;

            // ブレンドを有効にする
            device.BlendState = BlendState.AlphaBlend;

            // シェーダにテクスチャを指定
            this.effect.Parameters["tex"].SetValue(this.texture);

            // エフェクトを適用
            this.effect.CurrentTechnique.Passes[0].Apply();

            // 描画
            device.DrawUserIndexedPrimitives(
                PrimitiveType.TriangleList, 
                this.vertexData, 
                0, 
                4, 
                this.indexData, 
                0, 
                2);
        }

        private void SetVertex(Vector2 from, Vector2 to)
        {
            Vector2 VECTOR = to - from;
            // Rotating the segment by a quarter turn gives a perpendicular, scaled to Width, so
            // the ray is 24 units wide in total, 12 on each side of the line.
            Vector2 TANGENT_VECTOR = Vector2.Normalize(new Vector2(VECTOR.Y, - VECTOR.X)) * Width;

            Vector2[] VERTEX =
                new Vector2[]
                {
                    from + TANGENT_VECTOR, to + TANGENT_VECTOR, to - TANGENT_VECTOR, from - TANGENT_VECTOR,
                };

            // V runs from count * 0.03 at the start point to 0.0025 more per unit of length at the
            // end; e.g. a 400-unit ray at count 100 spans V 3.0 to 4.0.
            float TEX_BASE = count * TextureSpeed;
            float TEX_LAST = TEX_BASE + VECTOR.Length() * VertexTextureRate;
            float[] TEXTURE_PROCEED = new float[]
                                    {
                                        TEX_BASE, TEX_LAST, TEX_LAST,  TEX_BASE,
                                    };

            for (int i = 0; i < this.vertexData.Length; i++)
            {
                // 頂点情報
                this.vertexData[i].Position = new Vector3(VERTEX[i], 0.0f);

                // テクスチャ
                this.vertexData[i].TextureCoordinate.Y = TEXTURE_PROCEED[i];
            }
        }
    }
}

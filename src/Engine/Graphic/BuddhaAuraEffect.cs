/*
 * Aura effect that, after Set, draws up to three copies of one texture that grow and fade out from
 * a fixed point, each starting 20 frames after the previous one. Count comes from
 * GeneralEffectBase and advances in base.Update. Once it passes 600, drawing stops. Update returns
 * false in every case, so the visibility flag, not the return value, ends the display.
 */
namespace ObdaDor.Onryo.Engine.Graphic
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// 仏塚のオーラエフェクトクラスです．
    /// </summary>
    public class BuddhaAuraEffect : GeneralEffectBase
    {
        /// <summary>
        /// 仏塚のオーラが広がる間隔を取得します．
        /// </summary>
        private const int Freq = 20;

        /// <summary>
        /// 表示する位置を取得もしくは設定を行います．
        /// </summary>
        private Vector2 position;

        /// <summary>
        /// テクスチャを取得もしくは設定を行います．
        /// </summary>
        private Texture2D texture;
        
        /// <summary>
        /// エフェクトを表示するかを取得もしくは設定を行います．
        /// </summary>
        private bool visible;

        /// <summary>
        /// 仏塚のオーラエフェクトクラスを初期化します．
        /// </summary>
        public BuddhaAuraEffect()
        {
            this.texture = _.Texture.Effect["buddha_out"];
            this.position = new Vector2(200, 160);
            this.visible = false;
        }

        /// <summary>
        /// エフェクトをセットします．
        /// </summary>
        public void Set()
        {
            // Restarting Count makes the rings start again from the first one.
            this.Count = 0;
            this.visible = true;
        }

        /// <summary>
        /// 処理を行います．
        /// </summary>
        /// <returns>
        /// 常にfalseを返します
        /// </returns>
        public override bool Update()
        {
            base.Update();
            if (this.Count > 600)
            {
                this.visible = false;
            }

            return false;
        }

        /// <summary>
        /// 描画する
        /// </summary>
        public override void Draw()
        {
            if (!this.visible)
            {
                return;
            }

            for (int i = 0; i < 3; i++)
            {
                // Ring i appears once Count reaches i * 20, so the rings start at Count 0, 20 and
                // 40.
                if (i * Freq <= this.Count)
                {
                    // この部分で広がっていくオーラを描画しています．
                    float scale = 1.0f + ((this.Count - (i * Freq)) * 0.1f);
                    // Scale grows by 0.1 per frame from 1, and the colour factor 0.6 - 0.2 * scale
                    // falls from 0.4 to zero at scale 3, twenty frames after that ring starts;
                    // (110, 150) is the pivot for scaling.
                    _.Sprite.Draw(
                        this.texture,
                        this.position,
                        null,
                        Color.White * (0.6f - (scale * 0.2f)),
                        0.0f,
                        new Vector2(110, 150),
                        scale,
                        SpriteEffects.None,
                        0);
                }
            }
        }
    }
}

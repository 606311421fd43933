/*
 * Full-screen fog overlay. It stays fully opaque for the first 20 counts, then fades linearly to
 * zero over the next 100. Update reports completion once Count exceeds 120. As the code uses them,
 * MaximumTime is the hold before fading and AppearTime is the length of the fade.
 */
namespace ObdaDor.Onryo.Engine.Graphic
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// 霧のエフェクトクラスです．
    /// </summary>
    public class FogEffect : GeneralEffectBase
    {

        /// <summary>
        /// 読み込んだテクスチャ情報への参照を保持します．
        /// </summary>
        private Texture2D tex;
        
        /// <summary>
        /// 現れるまでにかける時間を返します．
        /// </summary>
        private readonly int AppearTime = 100;

        /// <summary>
        /// 霧が現れてから画面に残り続ける時間を返します．
        /// </summary>
        private readonly int MaximumTime = 20;

        /// <summary>
        /// 霧のエフェクトを初期化します．
        /// </summary>
        public FogEffect()
        {
            this.tex = _.Texture.Effect["fog"];
        }

        /// <summary>
        /// 処理を行います．
        /// </summary>
        /// <returns>
        /// 表示時間を過ぎたらtrueを返します
        /// </returns>
        public override bool Update()
        {
            base.Update();

            // 画面に現れたあと画面に残る時間を過ぎるとTrueが返されて、消えます
            return this.Count > this.AppearTime + this.MaximumTime;
        }

        /// <summary>
        /// 描画します．
        /// </summary>
        public override void Draw()
        {
            // 霧の透明度
            float alpha = MathHelper.Min(1 - ((1f / this.AppearTime) * (this.Count - this.MaximumTime)), 1f);
            
            // Alpha is clamped at 1 while Count is 20 or less, is 0.5 at Count 70 and 0 at Count
            // 120; all four channels get the same value.
            _.Sprite.Draw(
                this.tex,
                new Rectangle(0, 0, STGEngine.PlayWidth, STGEngine.PlayHeight),
                null,
                new Color(alpha, alpha, alpha, alpha));
        }
    }
}

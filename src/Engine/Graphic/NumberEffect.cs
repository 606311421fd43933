/*
 * Floating score text drawn centred at a fixed point, fading out over 60 frames. Update reports
 * completion once Count exceeds 60.
 */
namespace ObdaDor.Onryo.Engine.Graphic
{
    using Microsoft.Xna.Framework;

    /// <summary>
    /// 数値のエフェクトクラスです．
    /// </summary>
    public class NumberEffect : GeneralEffectBase
    {
        /// <summary>
        /// 描画する位置を取得もしくは設定を行います
        /// </summary>
        private Vector2 position;

        /// <summary>
        /// 値を取得もしくは設定を行います．
        /// </summary>
        private int value;
        
        private string text;

        /// <summary>
        /// 現れるまでの時間で使われます．
        /// </summary>
        private readonly int ApearTime = 60;

        /// <summary>
        /// 値のエフェクトを初期化します．
        /// </summary>
        /// <param name="pos">描画する位置を指定します．</param>
        /// <param name="val">描画する値を指定します．</param>
        public NumberEffect(Vector2 pos, int val)
        {
            this.position = pos;
            this.value = val;
            // The text is built once, because the value never changes after construction.
            this.text = this.value.ToString();
        }

        /// <summary>
        /// 処理を行います．
        /// </summary>
        /// <returns>
        /// 現れてからApearTimeを過ぎるとtrueを返します
        /// </returns>
        public override bool Update()
        {
            base.Update();
            return this.Count > this.ApearTime;
        }

        /// <summary>
        /// 描画します．
        /// </summary>
        public override void Draw()
        {
            // The colour factor is 4 at Count 0, drops to 1 at Count 45 and reaches 0 at Count 60,
            // the last frame before Update returns true.
            _.Font.DrawStringCenter(
                FontType.SmallScore,
                this.text,
                this.position,
                Color.White * (4f * (1 - ((float)this.Count / (float)this.ApearTime))));
        }
    }
}

/*
 * Tracks three rectangles sized to the play area: the scrolled view (DrawArea), the full field it
 * must stay inside (RealField) and where the frame sits on screen (DrawFrame). ScrollX moves the
 * view horizontally and clamps it to the field. GameDrawDif gives the offset between frame and
 * view. As constructed, view and field have the same width, so any scroll clamps straight back to
 * X = 0 until RealField is changed.
 */
namespace ObdaDor.Onryo.Engine
{
    using Microsoft.Xna.Framework;

    /// <summary>
    /// 画面上の移動を補うフィールドクラスです．
    /// </summary>
    public class Field
    {
        /// <summary>
        /// 描画位置をX座標に対して移動させます．
        /// </summary>
        /// <param name="dif">
        /// X座標に足す値を指定します
        /// </param>
        /// <remarks>
        /// dif が正の時，正の方向，負の時，負の方向（左）に移動します．
        /// </remarks>
        public void ScrollX(float dif)
        {
            // A dif of zero takes the else branch, where the left-edge test fails and X is
            // unchanged.
            if (dif > 0)
            {
                if (this.DrawArea.Right + dif > this.RealField.Right)
                {
                    // Overshooting the right edge pins the view so its right edge meets the
                    // field's right edge.
                    this.DrawArea.X = this.RealField.Right - this.DrawArea.Width;
                }
                else
                {
                    this.DrawArea.X += dif;
                }
            }
            else
            {
                if (this.DrawArea.Left + dif < this.RealField.Left)
                {
                    this.DrawArea.X = this.RealField.X;
                }
                else
                {
                    this.DrawArea.X += dif;
                }
            }
        }

        /// <summary>
        /// 実際のフレーム画像が描画される位置を表す差分を取得します．
        /// </summary>
        public Vector2 GameDrawDif
        {
            get
            {
                // Example: frame at (30, 0) and view at (0, 0) give (30, 0); after the view
                // scrolls 10 right it becomes (20, 0).
                return this.DrawFrame.LeftTop - this.DrawArea.LeftTop;
            }
        }

        /// <summary>
        /// フレームの矩形についてのフィールドを初期化する
        /// </summary>
        public Field()
        {
            // The frame starts 30 units to the right of the origin, while the field and the view
            // start at the origin.
            this.DrawFrame = new FloatRectangle(30, 0, STGEngine.PlayWidth, STGEngine.PlayHeight);
            this.RealField = new FloatRectangle(0, 0, STGEngine.PlayWidth, STGEngine.PlayHeight);
            this.DrawArea = new FloatRectangle(0, 0, STGEngine.PlayWidth, STGEngine.PlayHeight);
        }

        /// <summary>
        /// 画面に表示される領域エリアを取得もしくは設定を行います．
        /// </summary>
        public FloatRectangle DrawArea;

        /// <summary>
        /// 実際にフレーム画像のエリアを取得もしくは設定を行います．
        /// </summary>
        public FloatRectangle RealField;

        /// <summary>
        /// 実際にフレーム画像が表示されるエリアを取得もしくは設定を行います．
        /// </summary>
        public FloatRectangle DrawFrame;
    }
}

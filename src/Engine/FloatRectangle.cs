namespace ObdaDor.Onryo.Engine
{
    using Microsoft.Xna.Framework;

    #region 構造体宣言

    /// <summary>
    /// Float型のXnaのRectangleです。
    /// </summary>
    public struct FloatRectangle
    {
        /// <summary>
        /// X座標を取得もしくは設定を行います
        /// </summary>
        public float X;

        /// <summary>
        /// Y座標を取得もしくは設定を行います
        /// </summary>
        public float Y;

        /// <summary>
        /// 横幅を取得もしくは設定を行います
        /// </summary>
        public float Width;

        /// <summary>
        /// 高さを取得もしくは設定を行います
        /// </summary>
        public float Height;

        /// <summary>
        /// Y座標を返します．
        /// </summary>
        public float Top
        {
            get
            {
                return this.Y;
            }
        }

        /// <summary>
        /// 高さを足したY座標を返します．
        /// </summary>
        public float Bottom
        {
            get
            {
                // Bottom and Right are exclusive edges, Y + Height and X + Width.
                return this.Y + this.Height;
            }
        }

        /// <summary>
        /// X座標を返します．
        /// </summary>
        public float Left
        {
            get
            {
                return this.X;
            }
        }

        /// <summary>
        /// 幅を足したX座標を返します．
        /// </summary>
        public float Right
        {
            get
            {
                return this.X + this.Width;
            }
        }

        /// <summary>
        /// 左上の座標を返します．
        /// </summary>
        public Vector2 LeftTop
        {
            get
            {
                return new Vector2(this.X, this.Y);
            }
        }

        /// <summary>
        /// 初期化を行います．
        /// </summary>
        /// <param name="x">X座標の値を指定します</param>
        /// <param name="y">Y座標の値を指定します</param>
        /// <param name="width">幅の値を指定します</param>
        /// <param name="height">高さの値を指定します</param>
        public FloatRectangle(float x, float y, float width, float height)
        {
            // As a struct, every field has to be assigned before the constructor returns.
            this.X = x;
            this.Y = y;
            this.Width = width;
            this.Height = height;
        }

        /// <summary>
        /// Rectangle型のRectangleを作成します．
        /// </summary>
        /// <returns>Rectangle型のRectangleが返されます</returns>
        public Rectangle GetRectangle()
        {
            // The casts to int truncate toward zero, so 10.7 becomes 10 and -0.5 becomes 0.
            // Fractional positions are lost here.
            return new Rectangle((int)this.X, (int)this.Y, (int)this.Width, (int)this.Height);
        }
    }

    #endregion
}

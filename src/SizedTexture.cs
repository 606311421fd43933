using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ObdaDor.Onryo
{
	/// <summary>
	/// 大きさを持つテクスチャのための構造体
	/// </summary>
    public struct SizedTexture
    {
		/// <summary>
		/// テクスチャ
		/// </summary>
		public Texture2D Texture;

		/// <summary>
		/// 大きさX
		/// </summary>
        public int X;

		/// <summary>
		/// 大きさY
		/// </summary>
		public int Y;

		/// <summary>
		/// 大きさを考慮した位置を返す
		/// </summary>
		/// <param name="pos"></param>
		/// <returns></returns>
		public Vector2 Position( Vector2 pos )
		{
			// Integer halving, so for odd sizes the centre rounds down, for example 5 gives 2.
			return new Vector2( pos.X - X / 2 , pos.Y - Y / 2 );
		}

		/// <summary>
		/// 大きさを考慮した矩形を返す
		/// </summary>
		/// <param name="pos"></param>
		/// <returns></returns>
		public Rectangle Rect( Vector2 pos )
		{
			// The position is truncated toward zero before centring.
			return new Rectangle(  (int)pos.X - X / 2, (int)pos.Y - Y / 2, X , Y );
		}

		public SizedTexture( Texture2D texture , int x , int y )
		{
			Texture = texture;
			X = x;
			Y = y;
		}
    }
}

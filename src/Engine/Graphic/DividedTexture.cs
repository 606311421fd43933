/*
 * Splits one texture into a grid of equal cells and draws a cell by its number, centred on a given
 * point.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ObdaDor.Onryo.Engine.Graphic
{
	/// <summary>
	/// 横divx×縦divyのセルに分割されたテクスチャ．Rect[i]は左上から横に数えたi番目のセル
	/// </summary>
	public class DividedTexture
	{
		public Texture2D Texture { get; private set; }
		public Rectangle[] Rect { get; private set; }
		public Vector2 HalfVector { get; private set; }
		public int CellWidth { get; private set; }
		public int CellHeight { get; private set; }

		public DividedTexture(Texture2D tex, int divx, int divy)
		{
			Texture = tex;
			// Integer division drops leftover pixels at the right and bottom edges; a 100-wide
			// texture in 3 columns gives 33-pixel cells.
			CellWidth = tex.Width / divx;
			CellHeight = tex.Height / divy;
			HalfVector = new Vector2(CellWidth / 2f, CellHeight / 2f);
			Rect = new Rectangle[divx * divy];
			for (int i = 0; i < Rect.Length; i++)
			{
				// Cell i sits at column i % divx and row i / divx; with divx 4, cell 6 is column
				// 2, row 1, at (2*CellWidth, CellHeight).
				Rect[i] = new Rectangle(i % divx * CellWidth, i / divx * CellHeight, CellWidth, CellHeight);
			}
		}

		/// <summary>
		/// 最初のセルを中心に描く
		/// </summary>
		public void Draw(Vector2 center)
		{
			_.Sprite.Draw(Texture, center - HalfVector, Rect[0], Color.White);
		}

		public void DrawCenterRotate(Vector2 center, int index, float angle)
		{
			// Passing HalfVector as the origin makes center both the rotation pivot and the drawn
			// cell's midpoint.
			_.Sprite.Draw(Texture, center, Rect[index], Color.White, angle, HalfVector, 1f, SpriteEffects.None, 0f);
		}
	}
}

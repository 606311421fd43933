/*
 * Loads the sprite font for each FontType when constructed and offers drawing helpers that measure
 * text to align it. The array is indexed by the enum's integer value, so each enum member needs a
 * Load call or its slot stays null.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ObdaDor.Onryo.Engine
{

	public enum FontType
	{
		Small,
		Middle,
		Info,
		Big,
		Score,
		Config,
		Practice,
		Achievement,
		SmallScore,
		Ending,
		Life,
	}

	public class FontManager
	{
		SpriteFont[] items;

		public SpriteFont this[FontType tp] {
			get {
				return items[(int)tp];
			}
		}

		public FontManager() {
			items = new SpriteFont[System.Enum.GetValues(typeof(FontType)).Length];
			Load(FontType.Small, "small");
			Load(FontType.Middle, "middle");
			Load(FontType.Info, "information");
			Load(FontType.Big, "big");
			Load(FontType.Score, "score");
			Load(FontType.Config, "config");
			Load(FontType.Practice, "practice");
			Load(FontType.Achievement, "achievement");
			Load(FontType.SmallScore, "small_score");
			Load(FontType.Ending, "ending");
			Load(FontType.Life, "life");
		}

		public Vector2 MeasureString(FontType tp, string text) {
			return this[tp].MeasureString(text);
		}

		public void DrawString(FontType tp, string text, float x,  float y, Color color) {
			DrawString(tp, text, new Vector2(x, y), color);
		}

		public void DrawString(FontType tp, string text, Vector2 position, Color color) {
			_.Sprite.DrawString(this[tp], text, position, color);
		}

		public void DrawStringCenter(FontType tp, string text, Vector2 center, Color color) {
			Vector2 size = MeasureString(tp, text);
			// Example: text measuring 40 by 12, centred at (100, 50), is drawn from (80, 44).
			DrawString(tp, text, center - size / 2, color);
		}

		public void DrawStringRight(FontType tp, string text, Vector2 rightPosition, Color color) {
			Vector2 size = MeasureString(tp, text);
			// Only X is right-aligned; Y remains the top edge.
			DrawString(tp, text, new Vector2(rightPosition.X - size.X, rightPosition.Y), color);
		}

		void Load(FontType tp, string name) {
			// Assets load from the font folder under the content root.
			items[(int)tp] = _.Game.Content.Load<SpriteFont>(@"font\" + name);
		}
	}
}

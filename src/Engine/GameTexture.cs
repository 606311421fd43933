/*
 * Draws one cell of a grid-divided texture, picked by index, centred on a point through the shared
 * _.Sprite batch. The cell rectangles and HalfVector come from the DividedTexture base, and Width
 * and Height report the cell size.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Masa.Util;

namespace ObdaDor.Onryo.Engine {
    public class GameTexture : Graphic.DividedTexture {
        public AnimeFrame[] Frame;
        public int Width { get { return this.CellWidth; } }
        public int Height { get { return this.CellHeight; } }

        public GameTexture(Texture2D tex, int divx, int divy, AnimeFrame[] anime) : base(tex, divx, divy) {
            // The animation frame array is cloned, so a caller later replacing entries in its own
            // array does not change this texture's frames.
            this.Frame = (AnimeFrame[])anime.Clone();
        }
        public void Draw(Vector2 center, int index, Color col, float angle=float.NaN, float rate=1F) {
            // A NaN angle means no rotation. With unit scale as well, the position-only overload
            // is used, shifted by HalfVector; otherwise HalfVector becomes the rotation and
            // scaling origin.
            if(float.IsNaN(angle) && rate == 1F) {
                Vector2 pos = center - HalfVector;
                _.Sprite.Draw(this.Texture, pos, Rect[index], col);
            } else {
                if(float.IsNaN(angle))
                    angle = 0F;
                _.Sprite.Draw(this.Texture, center, Rect[index], col, angle, HalfVector, rate, SpriteEffects.None, 0F);
            }
        }
        public void DrawZ(Vector2 center, int index, Color col, float z, float angle=float.NaN, float rate=1F) {
            if(float.IsNaN(angle))
                angle = 0F;
            _.Sprite.Draw(this.Texture, center, Rect[index], col, angle, HalfVector, rate, SpriteEffects.None, z);
        }

        public void Draw(Vector2 center, int index, float angle=float.NaN, float rate=1F) {
            Draw(center, index, Color.White, angle, rate);
        }
    }

}

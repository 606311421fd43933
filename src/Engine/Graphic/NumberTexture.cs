/*
 * Renders non-negative integers right to left from a strip texture of equal-width glyph cells.
 * NumberTexture only pairs a texture with its cell width. NumberDrawer slices the strip into
 * source rectangles and works out how many slots a number needs, adding room for a percent sign or
 * thousands separators. DrawCenter computes the same slot count first so the text is centred.
 */
using System;
using System.Linq.Expressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Masa.Util;

namespace ObdaDor.Onryo.Engine.Graphic {
    public class NumberTexture {
        public readonly Texture2D Texture;
        public readonly int Width;
        public NumberTexture(Texture2D tex, int width) {
            Texture = tex;
            Width = width;
        }
    }
    public class NumberDrawer {
        Texture2D Texture;
        Rectangle[] SourceRect;
        readonly int Width;
        readonly int Height;

        public NumberDrawer(Texture2D tex, int width) {
            Texture = tex;

            // The strip holds one cell per whole glyph width, and leftover pixels are ignored.
            // Cells 0-9 are digits, cell 10 is the separator and cell 11 is the percent sign.
            SourceRect = new Rectangle[Texture.Width / width];
            Width = width;
            Height = Texture.Height;

            for(int i = 0; i < SourceRect.Length; i++) {
                SourceRect[i] = new Rectangle(width * i, 0, Width, Height);
            }
        }
        public NumberDrawer(NumberTexture texture)
            : this(texture.Texture, texture.Width) { }

        int GetDigit(int number, NumberDrawStyle style, int digit) {
            // Get Digit Length
            if(digit == -1) { 
                digit = 1;
                // Raises the power of ten until it exceeds the number. For example, 345 passes 10
                // and 100 and stops at 1000, giving 3; 0 gives 1.
                while(number >= MathUtil.Pow(10f, digit))
                    digit++;
            }

            // Parcent
            if(style == NumberDrawStyle.Parcent)
                digit++;
            // Separate
            if(style == NumberDrawStyle.Separate)
                digit += (digit-1) / 3;

            // Separate adds one slot per full group of three after the first digit, so 7 digits
            // take 9 slots and 3 digits take 3. Percent adds one slot.
            return digit;
        }

    public void Draw(float x, float y, int number, Color color, NumberDrawStyle style, int height=-1, int digit=-1) {
            // Styles other than Default need glyphs beyond the ten digits, so strips with ten or
            // fewer cells are rejected.
            if(style != NumberDrawStyle.Default && SourceRect.Length <= 10) {
                throw new Exception("数値テクスチャが描画スタイルに非対応");
            }
            if(number < 0) {
                _.Log("Number Draw Exception:負数は対応していない\n number = " + number + "{x, y} = " + new Vector2(x, y));
                return;
            }


            if(height == -1)
                height = Height;
            // Glyph width scales with the requested height, keeping the cell's aspect ratio in
            // integer math. For example, 16x32 cells drawn at height 16 are 8 wide.
            int width = Width * height / Height;

            digit = GetDigit(number, style, digit);

            // Drawing
            int drawY = (int)y;
            int digitNo;
            int divisor = 1;
            // Starts at the rightmost slot and steps left, so the least significant digit, or the
            // percent sign, is placed first.
            int drawX = (int)x + width * (digit - 1);

            // 描画
            for(int i = 0; i < digit; i++) {
                // Parcent ?%
                if(style == NumberDrawStyle.Parcent && i == 0) {
                    digitNo = 11;
                    DrawChara(drawX, drawY, digitNo, color, width, height);

                // Separate ?*?**,***
                } else if(style == NumberDrawStyle.Separate && i%4 == 3) {
                    // Every fourth slot from the right (i = 3, 7, ...) is a separator, so 1234567
                    // draws as 1,234,567.
                    digitNo = 10;
                    DrawChara(drawX, drawY, digitNo, color, width, height);

                } else {

                    // Decimal
                    digitNo = number / divisor % 10;

                    DrawChara(drawX, drawY, digitNo, color, width, height);
                    // divisor only advances on digit slots, so separator and percent slots don't
                    // skip a digit.
                    divisor *= 10;
                }

                drawX -= width;
            }
        }

        public void DrawCenter(float x, float y, int number, Color color, NumberDrawStyle style, int height=-1, int digit=-1) {
            int len = GetDigit(number, style, digit);

            if(height == -1)
                height = Height;
            int width = Width * height / Height;

            // Shifts left by half the total width and up by half the height. For example, 3 slots
            // of width 16 shift x by 24.
            Draw(x - len * width / 2, y - height / 2, number, color, style, height, digit); 
        }
        public void DrawCenter(Vector2 pos, int number, Color color, NumberDrawStyle style, int height=-1, int digit=-1) {
            int len = GetDigit(number, style, digit);

            if(height == -1)
                height = Height;
            int width = Width * height / Height;

            Draw(pos.X - len * width / 2, pos.Y - height / 2, number, color, style, height, digit);
        }

        void DrawChara(int x, int y, int cell, Color color, int width, int height) {
            _.Sprite.Draw(
                Texture,
                new Rectangle(x, y, width, height),
                SourceRect[cell],
                color
            );
        }
    }
}

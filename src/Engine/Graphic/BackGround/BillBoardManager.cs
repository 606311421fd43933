/*
 * Collects billboard placements per texture, then bakes them into one drawer per texture for the
 * background pass. Put and DefaultSize fill the per-texture vertex lists, Make turns those lists
 * into BillBoardDrawer objects, and Draw renders them. Make must therefore run after all Put calls
 * and before the first Draw, or Items is still null.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Masa.Util;
using System.Collections.Generic;

namespace ObdaDor.Onryo.Engine.Graphic.BackGround
{
    public class BillBoardManager : BackGroundComponentBase
    {
        BillBoardDrawer[] Items;

        Dictionary<string, List<BillBoardVertex>> vertex;

        Dictionary<string, Vector2> defaultSize;

        public static string[] Textures
        {
            get
            {
                return @_.Texture.BillBoard.Keys.ToArray();
            }
        }

        public void Put(string name, float x, float y, float z, float width, float height, float rotate)
        {
            if (MathUtil.IsNan(rotate))
            {
                rotate = 0;
            }

            Vector2 size;

            if (MathUtil.IsNan(width))
            {
                // A NaN width means use the size registered with DefaultSize, which must already
                // exist for this name; height is then ignored.
                size = defaultSize[name];
            }
            else 
            {
                size = new Vector2(width, height);
            }

            // Names not among the billboard textures known at construction have no list and throw
            // here.
            vertex[name].Add(new BillBoardVertex(new Vector3(x, y, z), size, rotate));
        }

        public void DefaultSize(string name, float width, float height)
        {
            defaultSize[name] = new Vector2(width, height);
        }

        public BillBoardManager()
            : base("billboard")
        {
            vertex = new Dictionary<string, List<BillBoardVertex>>();

            foreach (var i in Textures)
            {
                vertex[i] = new List<BillBoardVertex>();
            }

            defaultSize = new Dictionary<string, Vector2>();
        }

        public void Make()
        {
            // Placements added after this call are not drawn until Make runs again.
            Items = vertex.Select(l => new BillBoardDrawer(@_.Texture.BillBoard[l.Key], l.Value.ToArray(), Effect)).ToArray();
        }

        public void Draw()
        {
            SetViewProjection();

            // Projection is taken from the shared BackGround on every Draw, before any drawer
            // renders.
            Effect.Parameters["Projection"].SetValue(BackGround.Projection);

            for (int i = 0; i < Items.Length; i++)
            {
                Items[i].Draw();
            }
        }
    }
}

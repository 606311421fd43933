/*
 * A pooled spirit that flies from a spawn point to one enemy over 60 frames and trails a fading
 * afterimage. Set must be called before Update, because Update reads the target. The spirit turns
 * itself off once it has arrived.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using ObdaDor.Onryo.Engine;

namespace ObdaDor.Onryo.Chara
{
    public class DeathSpirit : CharaBase
    {
        HomingDrawer positions;
        EnemyBase target;
        int count;

        readonly static Color color = new Color(208, 54, 156, 200);

        readonly int MaxCount = 60;

        public DeathSpirit()
        {
            SetTexture(@_.Texture.Chara["spirit"]);
            positions = new HomingDrawer();
        }

        public void Set(EnemyBase target, Vector2 pos)
        {
            base.Set();
            count = MaxCount;
            Position = pos;
            positions.Set(Position);
            this.target = target;
        }

        public override void Update()
        {
            // Existance is cleared on the update after count reaches 0. On the frame count hits 0,
            // the blend below puts the spirit exactly on the target.
            if (count == 0)
            {
                Existance = false;
            }
            count--;
            positions.Update(Position);
            // The weight on the target grows as count falls. With count at 59 the spirit moves
            // 1/60 of the way from its current spot, and at 0 it sits on the target's current
            // position, so it follows a moving enemy.
            Position = (target.Position * (MaxCount - count) + Position * count) / MaxCount;
            base.Update();
        }

        public override void Draw()
        {
            Texture.Draw(Position, color, alpha: 0.8f);
            for(int a  = 0; a < positions.Length; a++)
            {
                // Trail alpha rises with the index, from 0.05 at index 0 to just under 0.85 at the
                // last entry.
                Texture.Draw(positions.LastPos[a], color, alpha: 0.05f + (0.8f * a / positions.Length));
            }
        }

    }
}

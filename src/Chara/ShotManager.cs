/*
 * Keeps the pool of player shots plus one separately held option shot. It spawns pooled shots on
 * request and charges each one's Cost against the ship's life. ActiveAllShot walks every live
 * shot, including the option shot, and CheckAntiBullet lets shots flagged AntiBullet erase the
 * enemy bullets and lasers they touch.
 */
using System;
using System.Collections.Generic;
using ObdaDor.Onryo.Engine;

namespace ObdaDor.Onryo.Chara
{
    public class ShotManager : CharaManager<Shot>
    {
        public Shot OptionShot { get; private set; }

        public ShotManager()
            : base(128)
        {
        }

        public IEnumerable<Shot> ActiveAllShot()
        {
            for (int i = 0; i < Length; i++)
            {
                if (Chara[i].Existance)
                {
                    yield return Chara[i];
                }
            }

            if (OptionShot != null && OptionShot.Existance)
            {
                yield return OptionShot;
            }
        }

        /// <summary>
        /// Only one option shot is held, so a new call replaces the previous one.
        /// </summary>
        public void AddShot(Shot shot)
        {
            OptionShot = shot;
        }

        public void Set(float x, float y, ShotType type, float ang = float.NaN)
        {
            var item = GetUnusedFirstItem();

            item.Set(x, y, type, ang);

            // Firing is paid for with life, so each Set lowers Ship.Life by the chosen item's
            // Cost.
            @_.STG.Ship.Life -= item.Cost;
        }

        /// <summary>
        /// Only pooled shots are scanned, so the option shot never cancels bullets here. Each
        /// flagged shot is tested against every active bullet and laser.
        /// </summary>
        public void CheckAntiBullet()
        {
            for (int i = 0; i < Length; i++)
            {
                if (Chara[i].Existance && (Chara[i].Attribute & ShotAttribute.AntiBullet) != 0)
                {
                    foreach (var b in @_.STG.Bullets.ActiveItem())
                    {
                        if (Chara[i].CheckHit(b))
                        {
                            b.Vanish();
                        }
                    }

                    foreach (var l in @_.STG.Laser.ActiveItem())
                    {
                        if (Chara[i].CheckHit(l))
                        {
                            l.Vanish();
                        }
                    }
                }
            }
        }
    }
}

/*
 * Keeps a pool of 256 death spirits. Make launches one spirit from the same point toward each
 * active enemy.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using ObdaDor.Onryo.Engine;

namespace ObdaDor.Onryo.Chara
{
    public class DeathSpiritManager : CharaManager<DeathSpirit>
    {
        public DeathSpiritManager() : base(256) { }

        public void Make(Vector2 pos)
        {
            foreach (EnemyBase enemy in @_.STG.Enemys.ActiveAllEnemy())
            {
                Set(enemy, pos);
            }
        }

        /// <summary>
        /// Takes the first free slot, scanning from 0. When every slot is in use, this enemy gets
        /// no spirit and the pool is not grown.
        /// </summary>
        void Set(EnemyBase target, Vector2 pos)
        {
            for(int a  = 0; a < Length; a++)
            {
                if (!Chara[a].Existance)
                {
                    Chara[a].Set(target, pos);
                    break;
                }
            }
        }
    }
}

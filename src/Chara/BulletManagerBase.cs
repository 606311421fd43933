/*
 * Bulk operations over a pool of bullets, each of which skips slots whose Existance flag is clear.
 * Child bullets are matched to an enemy by comparing ParentEnemy against the given reference.
 */
using ObdaDor.Onryo.Engine;

namespace ObdaDor.Onryo.Chara
{
    public abstract class BulletManagerBase<S> : CharaManager<S>
        where S : BulletBase, new()
    {
        protected BulletManagerBase(int limit) : base(limit) { }

        /// <summary>
        /// Calls UnchainParent on every live bullet whose ParentEnemy is parent; bullets owned by
        /// other enemies are left as they are.
        /// </summary>
        public void UnchainChildBullet(EnemyBase parent)
        {
            for (int i = 0; i < this.Length; ++i)
            {
                if (this.Chara[i].Existance && this.Chara[i].ParentEnemy == parent)
                {
                    this.Chara[i].UnchainParent();
                }
            }
        }

        public void ConvertChildBullet(EnemyBase parent)
        {
            for (int i = 0; i < this.Length; ++i)
            {
                if (this.Chara[i].Existance && this.Chara[i].ParentEnemy == parent)
                {
                    this.Chara[i].ConvertItem();
                }
            }
        }

        /// <summary>
        /// Same loop as ConvertChildBullet but with no parent filter, so every live bullet goes
        /// through ConvertItem.
        /// </summary>
        public void ConvertAllBullet()
        {
            for (int i = 0; i < this.Length; ++i)
            {
                if (this.Chara[i].Existance)
                {
                    this.Chara[i].ConvertItem();
                }
            }
        }

        public void VanishAllBullet()
        {
            for (int i = 0; i < this.Length; ++i)
            {
                if (this.Chara[i].Existance)
                {
                    this.Chara[i].Vanish();
                }
            }

            // The size check runs after every live bullet has been vanished, so a pool whose
            // Length exceeds 5000 is handed to ResetSize only once it holds no active entries.
            if (this.Length > 5000)
            {
                ResetSize();
            }
        }
    }
}

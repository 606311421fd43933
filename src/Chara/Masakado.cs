/*
 * Configures one playable ship. The constructor fills tuning fields inherited from Ship, with
 * different values on Extreme difficulty. The overrides spawn this ship's shots through the shared
 * shot manager: FireWeak fires a spread of weak shots and FireStrong a single strong one.
 * BeginBombChara starts a bomb that grants invulnerability and, on Extreme, also clears enemy
 * bullets and lasers. Shots spawned through ShotManager.Set are paid for from the ship's life.
 */
using Microsoft.Xna.Framework;

namespace ObdaDor.Onryo.Chara
{
    public class Masakado : Ship
    {
        public Masakado()
        {
            Texture = new Onryo.Engine.AnimeTexture(@_.Texture.Ship["masakado"]);

            if (@_.Difficulty == Difficulty.Extreme)
            {
                // On Extreme, 1d / 0.8f is 1.25, more than three times the 4/11 (about 0.36) used
                // otherwise, and the bomb value doubles from 1/6 to 1/3.
                LifeDecDamage = 1d / 0.8f;
                LifeDecBomb = 1d / 3;
            }
            else
            {
                LifeDecDamage = 4d / 11;
                LifeDecBomb = 1d / 6;
            }
            // LifeMax is read here, after the base constructor has run, so the rank growth cap
            // scales inversely with it. RankIncRateRate must be computed after RankIncMaxRate
            // because it is that value divided by 1500.
            RankIncMaxRate = (0.01f / LifeMax) / 30;
            RankIncRateRate = RankIncMaxRate / 1500;

            if (@_.Difficulty == Difficulty.Extreme)
            {
                RankDecBomb = 0.9f;
                FireTimeStrong = 10;
            }
            else
            {
                RankDecBomb = 0.35f;
                FireTimeStrong = 15;
            }
            RankDecDamage = 0.5;
            SpeedHigh = 5f;
            SpeedSlow = 2.2f;
            FireTimeWeak = 4;

            FireSustain = 10;
            NearAttackRange = 96;
            NearAttackTime = 90;
            NearPower = 200;
            NearCost = 4.5;
            NearRank = 1.5;
        }

        protected override void FireStrong()
        {
            @_.Engine.STG.Shots.Set(Position.X, Position.Y, ShotType.M_Strong);
        }

        protected override void FireWeak()
        {
            // The middle shot uses -PiOver2. Each side pair uses angles offset equally either side
            // of it, and the Extreme-only outer pair is offset further and shifted 4 units instead
            // of 2.
            @_.Engine.STG.Shots.Set(Position.X, Position.Y, ShotType.M_Weak, -MathHelper.PiOver2);
            @_.Engine.STG.Shots.Set(Position.X - 2, Position.Y, ShotType.M_Weak, -1.6362462f);
            @_.Engine.STG.Shots.Set(Position.X + 2, Position.Y, ShotType.M_Weak, -1.5053465f);

            if (@_.Difficulty == Difficulty.Extreme)
            {
                @_.Engine.STG.Shots.Set(Position.X - 4, Position.Y, ShotType.M_Weak, -1.6829962f);
                @_.Engine.STG.Shots.Set(Position.X + 4, Position.Y, ShotType.M_Weak, -1.4585966f);
            }
        }

        protected override void BeginBombChara()
        {
            // BombCount and the invulnerability time are both 120, and Bomb below adds nothing per
            // update for this ship.
            BombCount = 120;
            if (@_.Difficulty == Difficulty.Extreme)
            {
                Engine.Bullets.VanishAllBullet();
                Engine.Laser.VanishAllBullet();
            }
            SetNonHitTime(120);
            Engine.Shots.Set(Position.X, Position.Y, ShotType.M_Bom);
        }

        protected override void Bomb()
        {

        }
    }
}

/*
 * Software metaball renderer. Each call to Draw clears a 200x240 color buffer on the CPU, adds
 * every ball's contribution to every pixel, and uploads the buffer to one texture that is reused.
 * Update moves each ball through its Move and GetDelete overrides.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ObdaDor.Onryo.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Masa.Util;

namespace ObdaDor.Onryo.Engine.Graphic
{
    public class MetaBallManager
    {
        LinkedList<Metaball> items;
        Color[] data;
        Texture2D texture;
        
        const int Width = 200, Height = 240;

        public MetaBallManager()
        {
            // One entry per pixel.
            data = new Color[Width * Height];
            items = new LinkedList<Metaball>();
            texture = new Texture2D(@_.Game.GraphicsDevice, Width, Height, false, SurfaceFormat.Color);
        }

        public void Update()
        {
            items.ForAllWithRemove(b => !b.Update());
        }

        public Texture2D Draw()
        {
            // Only the clear runs in parallel. The summing below runs sequentially.
            Parallel.For(0, data.Length, i =>
            {
                data[i] = Color.Black;
            });

            // Costs the number of balls times 48,000 pixel evaluations per frame.
            foreach (Metaball b in items)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    // Index to pixel: x = i % 200 and y = i / 200, e.g. i = 401 gives (1, 2).
                    data[i] = data[i].Add(b.Draw(new Vector2(i % Width, i / Width)));
                }
            }
            texture.SetData(data);
            return texture;
        }

        public void Add(Metaball b)
        {
            items.AddLast(b);
        }

        public void Add(IEnumerable<Metaball> b)
        {
            foreach (Metaball mb in b)
            {
                items.AddLast(mb);
            }
        }
    }

    /// <summary>
    /// Base for a single ball. Subclasses supply its movement and the value Update reports.
    /// </summary>
    public abstract class Metaball
    {
        protected Vector2 Position;
        protected Vector4 Color;
        protected Vector2 Velocity;

        protected abstract void Move();
        protected abstract bool GetDelete();

        public Metaball(Vector2 pos, Vector4 col)
        {
            Position = pos;
            Color = col;
        }

        public virtual bool Update()
        {
            Move();
            return GetDelete();
        }

        /// <summary>
        /// Turns the velocity toward the target by at most limit radians per call, snapping to the
        /// target angle when within limit, and always resets its length to speed. With limit 0.01
        /// and a 0.5 gap, it turns 0.01.
        /// </summary>
        protected void Homing(Vector2 target, float speed, float limit)
        {
            float targetAngle = MathUtil.Angle(target - Position);
            float velAngle = MathUtil.Angle(Velocity);
            float distance = MathUtil.GetAngleDistance(targetAngle, velAngle);
            if (Math.Abs(distance) < limit)
            {
                velAngle = targetAngle;
            }
            else if (distance > 0)
            {
                velAngle += limit;
            }
            else
            {
                velAngle -= limit;
            }

            Velocity = MathUtil.GetVector(speed, velAngle);
        }

        public Color Draw(Vector2 pos)
        {
            // Falloff is W / (d² + 1), where the +1 avoids division by zero at the center. With W
            // = 200, a pixel 3 away gets weight 20, which is clamped to full color, and one 20
            // away gets about 0.5.
            float weight = Color.W / ((pos - Position).LengthSquared() + 1);
            return new Color(weight * Color.X, weight * Color.Y, weight * Color.Z);
        }
    }

    /// <summary>
    /// Magenta ball with strength 200 that homes on the option shot at speed 12, turning at most
    /// 0.01 radians per frame.
    /// </summary>
    public class NanashiEffect : Metaball
    {
        public NanashiEffect(Vector2 pos)
            : base(pos, new Vector4(1f, 0f, 1f, 200f))
        { }

        protected override void Move()
        {
            Homing(@_.STG.Shots.OptionShot.Position, 12, 0.01f);
        }

        protected override bool GetDelete()
        {
            return false;
        }
    }
}

/*
 * Holds an immutable directional light whose direction is normalized to unit length on
 * construction, with its colour stored as given.
 */
using System;
using Microsoft.Xna.Framework;

namespace ObdaDor.Onryo.Engine.Graphic.BackGround
{
    struct Light
    {
        public readonly Vector3 Dir;
        public readonly Vector3 Color;

        public Light(Vector3 dir, Vector3 color)
        {
            this.Dir = Vector3.Normalize(dir);
            this.Color = color;
        }
    }
}

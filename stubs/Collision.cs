// Stands in for the maker's Masa.Util.Collision (the hit shapes of the characters), written from
// how the game calls it.
using System;
using Microsoft.Xna.Framework;

namespace Masa.Util.Collision
{
	public enum CollisionType
	{
		CIRCLE,
		RECT,
		CHAIN_CIRCLE,
	}

	// A circle (Radius), a rectangle centred on Position (Width, Height), or a chain of circles of
	// Radius on the first chainCount points of an array the owner moves in place.
	public class LiteCollision
	{
		public Vector2 Position;
		public CollisionType Type;
		public float Radius, Width, Height;
		Vector2[] chain;
		int chainCount;

		public void SetAsCicle(float r)
		{
			Type = CollisionType.CIRCLE;
			Radius = r;
		}

		public void SetAsRect(float w, float h)
		{
			Type = CollisionType.RECT;
			Radius = float.NaN;
			Width = w;
			Height = h;
		}

		public void SetAsChainCircle(float width, Vector2[] pts, int count)
		{
			Type = CollisionType.CHAIN_CIRCLE;
			Radius = width;
			SetChainCirclePosition(pts, count);
		}

		public void SetChainCirclePosition(Vector2[] pts, int count)
		{
			chain = pts;
			chainCount = count;
		}

		// Circle against circle, rectangle or chain, in either order; other pairs never hit.
		public bool GetHit(LiteCollision other)
		{
			if (Type != CollisionType.CIRCLE)
			{
				return other.Type == CollisionType.CIRCLE && other.GetHit(this);
			}
			Vector2 p = other.NearestPoint(Position);
			return !float.IsNaN(p.X) && Vector2.DistanceSquared(p, Position) <= Radius * Radius;
		}

		// The point of the other shape nearest to this one's Position.
		public Vector2 GetHitPoint(LiteCollision other)
		{
			return other.NearestPoint(Position);
		}

		Vector2 NearestPoint(Vector2 p)
		{
			switch (Type)
			{
				case CollisionType.CIRCLE:
					return NearestOnCircle(Position, Radius, p);
				case CollisionType.RECT:
					return new Vector2(
						MathHelper.Clamp(p.X, Position.X - Width / 2, Position.X + Width / 2),
						MathHelper.Clamp(p.Y, Position.Y - Height / 2, Position.Y + Height / 2));
				default:
					Vector2 best = new Vector2(float.NaN);
					for (int i = 0; i < chainCount; i++)
					{
						Vector2 q = NearestOnCircle(chain[i], Radius, p);
						if (i == 0 || Vector2.DistanceSquared(q, p) < Vector2.DistanceSquared(best, p))
						{
							best = q;
						}
					}
					return best;
			}
		}

		static Vector2 NearestOnCircle(Vector2 center, float r, Vector2 p)
		{
			Vector2 d = p - center;
			float len = d.Length();
			if (len <= r)
			{
				return p;
			}
			return center + d * (r / len);
		}
	}
}

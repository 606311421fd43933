/*
 * Spirit items that move by a per-instance script and draw a short trail of where they have been.
 * HomingDrawer keeps a fixed six-slot position history. Spirit.Set must run before Update, because
 * it fills that history and fetches the script runner. Each Update runs the script, records the
 * position before moving, then adds Velocity.
 */
using Masa.ScriptEngine;
using Masa.Util;
using Microsoft.Xna.Framework;

namespace ObdaDor.Onryo.Chara
{
	class HomingDrawer
	{
		/// <summary>
		/// Oldest position sits at index 0 and the newest at index Length - 1.
		/// </summary>
		public Vector2[] LastPos;

		public readonly int Length = 6;

		public HomingDrawer()
		{
			LastPos = new Vector2[Length];
		}

		/// <summary>
		/// Filling every slot with the spawn point makes the trail start collapsed on the spirit
		/// instead of at stale or zero positions.
		/// </summary>
		public void Set( Vector2 pos )
		{
			for( int i = 0; i < Length; i++ )
			{
				LastPos[i] = pos;
			}
		}

		public void Update( Vector2 pos )
		{
			// Shifts each entry one slot toward index 0 and drops the oldest; with Length 6, slot
			// 5 moves to slot 4 and the new position takes slot 5.
			for( int i = 0; i < Length - 1; i++ )
			{
				LastPos[i] = LastPos[i + 1];
			}

			LastPos[Length - 1] = pos;
		}
	}

	public class Spirit : CharaBase
	{
		private const float MaxSpeed = 8f;

		private const float HomingAngle = 0.05f;

		private ScriptRunner script;

		private HomingDrawer positions;

		[ScriptMember( "ang" )]
		private float VelocityAngle { get; set; }

		[ScriptMember( "nrandef" )]
		private float NormalRandEf( float average , float div )
		{
			return (float)MathUtil.NextNormal( @_.EfRand , average , div );
		}

		public Spirit()
		{
			SetTexture( @_.Texture.Chara["spirit"] );
			positions = new HomingDrawer();
		}

		public void Set( Vector2 pos , float angle , float size )
		{
			Set();
			Position = pos;
			positions.Set( Position );

			script = Engine.Script.GetScript( this , "spirit_item" );

			SetCircle( size );
			VelocityAngle = angle;
		}

		public override void Update()
		{
			script.Update();

			// The position is recorded before the move, so the newest trail point lags the head by
			// one frame's velocity.
			positions.Update( Position );

			Position += Velocity;

			base.Update();
		}

		static readonly Color color = new Color( 57 , 41 , 92 , 10 ) * 0.5f;

		public override void Draw()
		{
			float scale = 0.3f;
			Texture.Draw( Position , color , float.NaN , scale );
			for( int i = 0; i < positions.Length; i++ )
			{
				// Trail scale grows from 0.05 at i = 0 to 0.05 + 0.3 * 5 / 6 = 0.3 at i = 5, so
				// the newest point matches the head scale.
				float trailScale = 0.05f + 0.3f * i / positions.Length;
				Texture.Draw( positions.LastPos[i] , color , float.NaN , trailScale );
			}
		}

		public void Get()
		{
			// Clearing Existance frees this slot for reuse by the manager's Set.
			Existance = false;
		}
	}
}

/*
 * Pools up to 1024 spirits and spawns an evenly spaced ring of them whose count scales with a
 * value. Spawning, updating and drawing all do nothing while the spirit effect setting is off.
 */
using Microsoft.Xna.Framework;
using ObdaDor.Onryo.Engine;

namespace ObdaDor.Onryo.Chara
{
	/// <summary>
	/// 経験値アイテムを管理するクラス
	/// </summary>
    public class SpiritManager : CharaManager<Spirit>
    {
		public SpiritManager() : base( 1024 ) { }

		private const float ValuePerOne = 0.1f;

		private bool Active { get { return @_.Config.SpiritEffect; } }

		/// <summary>
		/// 霊魂を追加する
		/// </summary>
		private void Set( Vector2 pos , float angle , float size )
		{
			// The first free slot is used; when no slot is free, the spirit is dropped.
			for( int i = 0; i < Length; i++ )
			{
				if( !Chara[i].Existance )
				{
					Chara[i].Set( pos , angle , size );
					return;
				}
			}
		}

		public void Make( Vector2 pos , double value )
		{
			if( !Active ) return;
			// Truncates value / 0.1 and adds one, so value 0.25 gives 3 spirits and value 0 still
			// gives 1.
			int n = (int)( value / ValuePerOne ) + 1;
			float rand = @_.EfRand.Next() % 1000;
			for( int j = 0; j < n; j++ )
			{
				// Angles step by 2π / n from a shared random offset; with n = 4 they are offset,
				// offset + π/2, offset + π, and so on.
				Set( pos , MathHelper.TwoPi / n * j + rand , 24f );
			}
		}

		public override void Update()
		{
			if( Active ) base.Update();
		}

		public override void Draw()
		{
			if( Active ) base.Draw();
		}
	}
}

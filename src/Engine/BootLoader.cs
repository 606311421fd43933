/*
 * Plays the boot logo animation. The constructor loads the logo and loading textures and plays the
 * logo sound. Update only advances a frame counter and reports End, which is set from outside
 * through its public setter. Draw fades in the logo and, after a short delay, shows a spinning
 * loading mark.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ObdaDor.Onryo.Engine
{
	/// <summary>
	/// 起動時のロゴアニメーションを管理するクラス
	/// </summary>
	class BootLoader
	{
		/// <summary>
		/// ♪2014 です
		/// </summary>
		private Texture2D texture;

		/// <summary>
		/// ロゴ
		/// </summary>
		private Texture2D logo;

		/// <summary>
		/// アニメーション終了
		/// </summary>
		public bool End { get; set; }

		/// <summary>
		/// ロゴの出現時間　定数
		/// </summary>
		private readonly int AppearTime = 15;

		/// <summary>
		/// アニメーションの経過時間
		/// </summary>
		private int count;

		/// <summary>
		/// ロードマネージャのコンストラクタ　テクスチャをロードする
		/// </summary>
		public BootLoader()
		{
			logo = @_.Game.Content.Load<Texture2D>( "texture\\system\\title\\logo" );
			texture = @_.Game.Content.Load<Texture2D>( "texture\\system\\title\\loading" );
			@_.Game.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>( "sound\\logo" ).Play();
		}

		/// <summary>
		/// 更新メソッド　ロードが終わっていればtrueを返す
		/// </summary>
		public bool Update()
		{
			// The counter advances every call whether or not End is set, driving both the fade and
			// the spin.
			count++;
			return End;
		}

		/// <summary>
		/// 描画メソッド
		/// </summary>
		public void Draw()
		{
			// Any exception while drawing is swallowed, so a failed frame shows only what was
			// drawn before the failure.
			try
			{
				@_.Graphic.ClearTarget( Color.White );

				@_.Sprite.Begin();

				// The loading mark appears only after 15 frames and rotates count / 12 radians,
				// about one full turn every 75 frames.
				if( count > AppearTime )
				{

					@_.Sprite.Draw(
					 texture ,
					 new Vector2( 600 , 440 ) ,
					 null ,
					 Color.Black * 0.5f ,
					 count / 12f ,
					 new Vector2( texture.Width / 2f , texture.Height / 2f ) ,
					 1 ,
					 SpriteEffects.None ,
					 0 );
				}

				float alpha;
				// Alpha ramps linearly over 30 frames, so count 15 draws the logo at half opacity.
				if( count > 30 ) alpha = 1;
				else alpha = count / 30f;

				@_.Sprite.Draw(
				logo ,
				new Vector2( 165 , 84 ) ,
				 Color.White * alpha );

				@_.Sprite.End();
			}
			catch
			{
				// ロゴが見つからない時の処理
			}
		}
	}
}

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Masa.Util;

namespace ObdaDor.Onryo.Chara
{
	/// <summary>
	/// 弾のテクスチャ
	/// </summary>
	public class BulletTexture
	{
		/// <summary>
		/// テクスチャ
		/// </summary>
		public readonly Engine.GameTexture Texture;

		/// <summary>
		/// 当たり判定_大きいとそれだけ当たりやすい。
		/// </summary>
		public readonly float Radius;

		/// <summary>
		/// 表示優先度_大きいほど後に(手前に)表示される。
		/// </summary>
		public readonly int Z;

		/// <summary>
		/// Z runs from 0 to Count - 1, so Count is one past the highest Z.
		/// </summary>
		public static int MaxZ { get { return @_.Texture.Bullet.Count; } }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="tex">テクスチャ</param>
		/// <param name="rad">当たり判定</param>
		/// <param name="z">表示優先度</param>
		public BulletTexture(Engine.GameTexture tex, float rad, int z)
		{
			this.Texture = tex;
			this.Radius = rad;
			this.Z = z;
		}
	}
}

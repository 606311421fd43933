/*
 * Defines the two vertex layouts a background board is drawn with. The per-board vertex carries
 * position, size and a 2x2 rotation. The other vertex carries only a texture coordinate, which
 * every board shares and picks by index. Each struct gives the graphics device a static
 * VertexDeclaration whose byte offsets must match the order of its fields.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Masa.Util;

namespace ObdaDor.Onryo.Engine.Graphic.BackGround
{
	/// <summary>
	/// 背景板描画用の頂点構造体。全ての背景板はこの情報を基に描画される。
	/// </summary>
	public struct BillBoardVertex : IVertexType
	{
		Vector3 Position;
		Vector2 Scale;
		Vector4 Rotate;

		public static int SizeInByte
		{
			get
			{
				// The total is 36 bytes: 12 for position, 8 for scale and 16 for rotation. It must
				// equal the end of the last element in decla, which is offset 28 plus 8.
				return
					sizeof(float) * 3 + // Position 3D座標
					sizeof(float) * 2 + // Scale スケールファクタ
					sizeof(float) * 4;  // Rotate 回転行列
			}
		}

		/// <summary>
		/// DirectXにこの頂点タイプがどんなタイプかを教えるための変数。
		/// </summary>
		public VertexDeclaration VertexDeclaration
		{
			get
			{
				return decla;
			}
		}

		/// <summary>
		/// 背景板描画用の頂点を作成する
		/// </summary>
		/// <param name="pos">板の3D座標</param>
		/// <param name="scl">板のスケール(横幅、縦幅)</param>
		/// <param name="rotate">板の回転(ラジアン表記)</param>
		public BillBoardVertex(Vector3 pos, Vector2 scl, float rotate)
		{
			Position = pos;
			Scale = scl;
			var cos = MathUtil.Cos(rotate);
			var sin = MathUtil.Sin(rotate);
			// The rotation is stored as the matrix rows (cos, sin) and (-sin, cos), so the shader
			// receives a ready matrix and not an angle.
			Rotate = new Vector4(cos, sin, -sin, cos);
		}

		/// <summary>
		/// The offsets 0, 12, 20 and 28 follow the field order. Scale is carried as PSIZE, and the
		/// Vector4 rotation is split into two float2 NORMAL elements with usage indices 0 and 1.
		/// </summary>
		static readonly VertexDeclaration decla = new VertexDeclaration(
			new VertexElement(0,// オフセット 0 
				VertexElementFormat.Vector3, //float3
				VertexElementUsage.Position, //POSITION
				0),
			new VertexElement((sizeof(float) * 3),
				VertexElementFormat.Vector2, //float2
				VertexElementUsage.PointSize, //PSIZE
				0),
			new VertexElement((sizeof(float) * 3) + sizeof(float) * 2,
				VertexElementFormat.Vector2, //float2
				VertexElementUsage.Normal, //NORMAL
				0), 
			new VertexElement((sizeof(float) * 3) + sizeof(float) * 2 + sizeof(float) * 2,
				VertexElementFormat.Vector2, //float2
				VertexElementUsage.Normal, //NORMAL
				1)
		);
	}


	/// <summary>
	/// テクスチャ座標だけを入れる頂点構造体。全ての背景板は同じ構造の頂点郡を持つ。
	/// 座標を複数定義して後はインデックスで管理する。
	/// </summary>
	public struct BillBoardIndexVertex : IVertexType
	{
		Vector2 Tex;
		public static int SizeInByte { get { return sizeof(float) * 2; } }

		/// <summary>
		/// DirectXにこの頂点タイプがどんなタイプかを教えるための変数。
		/// </summary>
		public VertexDeclaration VertexDeclaration
		{
			get
			{
				return dcl;
			}
		}

		public BillBoardIndexVertex(Vector2 tex)
		{
			Tex = tex;
		}

		static readonly VertexDeclaration dcl = new VertexDeclaration(
			new VertexElement(0,// オフセット 0
				VertexElementFormat.Vector2, //float2
				VertexElementUsage.TextureCoordinate, //TEXCOORD
				0)
		);
	}
}

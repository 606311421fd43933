using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ObdaDor.Onryo.Engine.Graphic.BackGround
{
	/// <summary>
	/// 地面
	/// </summary>
	public class Ground
	{
		VertexBuffer vertex;
		IndexBuffer index;

		GraphicsDevice device;
		Texture2D texture;

		/// <summary>
		/// 未配置データを生成
		/// </summary>
		/// <param name="tex"></param>
		public Ground(string tex) : this(tex, Vector3.Zero, 100, 2000) { }


		/// <summary>
		/// 地面データを生成
		/// </summary>
		/// <param name="tex"></param>
		/// <param name="center"></param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		public Ground(string tex, Vector3 center, float width, float height)
		{
			CommonInit(tex);
			SetVertex(center, width, height, 0.5f);
		}

		/// <summary>
		/// 地面データを生成
		/// </summary>
		/// <param name="tex"></param>
		/// <param name="center"></param>
		/// <param name="size"></param>
		/// <param name="normal"></param>
		public Ground(string tex, Vector3 center, Vector2 size, Vector3 normal)
		{
			CommonInit(tex);
			SetVertex(center, size, normal, 0.5f);
		}

		/// <summary>
		/// 頂点をセットする
		/// </summary>
		/// <param name="center"></param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		/// <param name="uvScale"></param>
		void SetVertex(Vector3 center, float width, float height, float uvScale)
		{
			// Width and height become half extents; uvScale doubles, so UV equals the full size times
			// the original uvScale. For example, width 100 with uvScale 0.5 gives U up to 50.
			width *= 0.5f;
			height *= 0.5f;
			uvScale *= 2;

			// The quad is flat in XZ at the center's Y; vertex order matches indices 0,1,2 and
			// 0,2,3.
			vertex.SetData(
				new VertexPositionTexture[] {
					new VertexPositionTexture(
						center + new Vector3(width, 0, -height),
						new Vector2(0, 0)),
					new VertexPositionTexture(
						center + new Vector3(width, 0, height),
						new Vector2(0, uvScale * height)),
					new VertexPositionTexture(
						center + new Vector3(-width, 0, height),
						new Vector2(uvScale * width, uvScale * height)),
					new VertexPositionTexture(
						center + new Vector3(-width, 0, -height),
						new Vector2(uvScale * width, 0))});
		}

		/// <summary>
		/// 任意の四角形
		/// </summary>
		/// <param name="center"></param>
		/// <param name="size"></param>
		/// <param name="normal"></param>
		/// <param name="uvScale"></param>
		void SetVertex(Vector3 center, Vector2 size, Vector3 normal, float uvScale)
		{
			size *= 0.5f;
			uvScale *= 2;
			normal.Normalize();

			// u is perpendicular to the normal. If the normal is parallel to Left the cross
			// product is zero, so Forward is used instead.
			var u = Vector3.Cross(normal, Vector3.Left);
			if (u == Vector3.Zero)
			{
				u = Vector3.Cross(normal, Vector3.Forward);
			}
			u.Normalize();

			// v completes a basis in the quad's plane with u, so the quad faces along the normal.
			var v = Vector3.Cross(normal, u);
			v.Normalize();

			// This gives unit corners (0,0),(0,1),(1,1),(1,0), matching the winding of the index
			// buffer.
			var corners = new[] { 0, 0, 1, 1 }.Zip(new[] { 0, 1, 1, 0 }, (x, y) => new Vector2(x, y));

			var vertices = corners.Select(p =>
				 new VertexPositionTexture(
					 u * (p.X * 2 - 1) * size.X + v * (p.Y * 2 - 1) * size.Y + center,
					 p * size * uvScale)).ToArray();

			vertex.SetData(vertices);
		}

		/// <summary>
		/// 初期化 共通処理
		/// </summary>
		/// <param name="tex"></param>
		void CommonInit(string tex)
		{
			device = @_.Game.GraphicsDevice;

			vertex = new VertexBuffer(device, typeof(VertexPositionTexture), 4, BufferUsage.WriteOnly);
			// Every Ground creates its own buffers; the shared index pattern is written once here.
			index = new IndexBuffer(device, IndexElementSize.SixteenBits, 6, BufferUsage.WriteOnly);
			index.SetData(new short[] { 0, 1, 2, 0, 2, 3 });

			texture = @_.Texture.Ground[tex];
		}

		/// <summary>
		/// 描画
		/// </summary>
		public void Draw()
		{
			device.SetVertexBuffer(vertex);
			device.Indices = index;

			@_.Graphic.SetTexture(texture);
		}
	}
}

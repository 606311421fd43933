using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ObdaDor.Onryo.Engine.Graphic.BackGround
{
	/// <summary>
	/// 地面
	/// </summary>
	public class GroundMananger : BackGroundComponentBase
	{
		/// <summary>
		/// 地面テクスチャ一覧
		/// </summary>
		public static IEnumerable<string> Table
		{
			get
			{
				// This is evaluated lazily, so it reflects the Ground texture table at the moment
				// it is enumerated.
				return @_.Texture.Ground.Select(i => i.Key);
			}
		}

		/// <summary>
		/// ラスタライザ設定
		/// </summary>
		static RasterizerState raster = new RasterizerState()
		{
			CullMode = CullMode.None
		};


		/// <summary>
		/// 配置したものたち
		/// </summary>
		List<Ground> Items;

		public GroundMananger() : base("ground")
		{
			Items = new List<Ground>();
		}

		/// <summary>
		/// 地面データを登録
		/// </summary>
		/// <param name="center"></param>
		/// <param name="texture"></param>
		/// <param name="size"></param>
		/// <param name="normal"></param>
		public void Put(Vector3 center, string texture, Vector2 size, Vector3 normal)
		{
			Items.Add(new Ground(texture, center, size, normal));
		}

		/// <summary>
		/// 地面データを登録
		/// </summary>
		/// <param name="center"></param>
		/// <param name="texture"></param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		public void Put(Vector3 center, string texture, float width, float height)
		{
			Items.Add(new Ground(texture, center, width, height));
		}

		/// <summary>
		/// 地面データを登録
		/// </summary>
		/// <param name="texture"></param>
		public void Put(string texture)
		{
			Items.Add(new Ground(texture));
		}

		/// <summary>
		/// 描画
		/// </summary>
		public void Draw()
		{
			SetViewProjection();

			Device.RasterizerState = raster;
			Device.DepthStencilState = DepthStencilState.Default;

			// Sampler state is set once for all items; each item only binds its buffers and
			// texture.
			BackGround.SetTextureFilter();

			foreach (Ground item in Items)
			{
				// item.Draw binds the buffers and texture; Apply has to come after it so the bound
				// texture is picked up.
				item.Draw();

				Effect.CurrentTechnique.Passes[0].Apply();
				Device.DrawIndexedPrimitives(
										PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
			}
		}
	}
}

/*
 * Collects background model placements through PutObject. Setup then groups them by model name
 * into one instanced drawer per model, and each instance carries a translation matrix for its
 * position. Draw sets the view, projection, render states and light, then draws every group. Setup
 * must come after all PutObject calls and before Draw, and Light must be set before Draw.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ObdaDor.Onryo.Engine.Graphic.BackGround
{
	/// <summary>
	/// 配置するモデルの名前と位置
	/// </summary>
	internal struct ModelPosition
	{
		public string Name;
		public Vector3 Position;

		public ModelPosition(string name, Vector3 pos)
		{
			this.Name = name;
			this.Position = pos;
		}
	}

	/// <summary>
	/// 背景オブジェクトをインスタンシングで描画する
	/// </summary>
	public class InstancedObjectManager : BackGroundComponentBase
	{
		private InstancedObjectDrawer[] InstanceObjects;
		private List<ModelPosition> TempModelLists;

		/// <summary>
		/// ライト
		/// </summary>
		internal Light Light { get; set; }

		public static string[] Table = InstancedObjectManager.LoadTable();

		private static string[] LoadTable()
		{
			return @_.Model.GetKeys();
		}

		public void PutObject(string name, float x, float y, float z)
		{
			this.TempModelLists.Add(new ModelPosition(name, new Vector3(x, y, z)));
		}

		public InstancedObjectManager()
			: base("textureInstance")
		{
			this.TempModelLists = new List<ModelPosition>();
		}

		public void Setup()
		{
			this.InstanceObjects = this.TempModelLists
				.GroupBy(m => m.Name, m => m.Position)
				.Select(g => new InstancedObjectDrawer(
					this.LoadModel(g.Key),
					g.Select(p => new InstanceVertex(Matrix.CreateTranslation(p))).ToArray(),
					this.Effect))
				.ToArray();
			// Because the list is cleared, a later Setup with no new placements leaves no objects
			// to draw.
			this.TempModelLists.Clear();
		}

		private Model LoadModel(string name)
		{
			return @_.Model[name];
		}

		public void Draw()
		{
			this.SetViewProjection();
			this.Device.RasterizerState = RasterizerState.CullCounterClockwise;
			this.Device.BlendState = BlendState.AlphaBlend;
			this.Device.DepthStencilState = DepthStencilState.Default;
			this.BackGround.SetTextureFilter();

			this.Effect.Parameters["LightDir"].SetValue(this.Light.Dir);
			this.Effect.Parameters["LightColor"].SetValue(this.Light.Color);

			for (int i = 0; i < this.InstanceObjects.Length; i++)
			{
				this.InstanceObjects[i].Draw();
			}
		}
	}
}

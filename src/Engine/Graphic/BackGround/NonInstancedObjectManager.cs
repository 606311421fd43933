/*
 * Draws background models with one draw call per mesh part. Placements are queued with PutObject
 * and turned into model and translation pairs by Make, or replaced by a fixed pair in
 * PutBrokenTower. One of these must run, and Light must be set, before Draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ObdaDor.Onryo.Engine.Graphic.BackGround
{
	public class NonInstancedObjectManager : BackGroundComponentBase
	{
		class ModelPosition
		{
			public readonly string Name;
			public readonly Vector3 Position;
			public ModelPosition(string name, Vector3 position) {
				Name = name;
				Position = position;
			}
		}

		List<ModelPosition> tmpList;

		Tuple<Model, Matrix>[] items;
		EffectParameter paramWorld;
		EffectParameter paramWVP;

		internal Light Light {
			get;
			set;
		}

		public NonInstancedObjectManager()
			:base("nonInstanced") {
			tmpList = new List<ModelPosition>();
			paramWorld = Effect.Parameters["World"];
			paramWVP = Effect.Parameters["WorldViewProjection"];
		}

		public void PutObject(string name, float x, float y, float z) {
			tmpList.Add(new ModelPosition(name, new Vector3(x, y, z)));
		}

		public void PutBrokenTower() {
			items = new[]
			{
				Tuple.Create(_.Model["build_broken"], Matrix.CreateTranslation(new Vector3(0, 0.01F, 0))),
				Tuple.Create(_.Model["cave"], Matrix.CreateTranslation(new Vector3(-23F, -95F, 23F))),
			};
		}

		public void Make() {
			// tmpList is not cleared, so calling Make again rebuilds every placement queued so
			// far.
			items = tmpList.Select(i => Tuple.Create(_.Model[i.Name], Matrix.CreateTranslation(i.Position))).ToArray();
		}

		public void Draw() {
			Matrix VP = BackGround.View * BackGround.Projection;

			Device.DepthStencilState = DepthStencilState.Default;
			Device.RasterizerState = RasterizerState.CullCounterClockwise;

			Effect.Parameters["LightDir"].SetValue(Light.Dir);
			Effect.Parameters["LightColor"].SetValue(Light.Color);

			for (int i = 0; i < items.Length; ++i) {
				// Each model gets its own translation as World, and that translation times the
				// shared view-projection as WorldViewProjection.
				paramWVP.SetValue(items[i].Item2 * VP);
				paramWorld.SetValue(items[i].Item2);
				DrawModel(items[i].Item1);
			}
		}

		void DrawModel(Model model) {
			foreach (var mesh in model.Meshes) {
				foreach (var mpart in mesh.MeshParts) {
					Device.SetVertexBuffer(mpart.VertexBuffer, mpart.VertexOffset);
					Device.Indices = mpart.IndexBuffer;
					// Only the texture is taken from the model's own effect, which must be a
					// BasicEffect; shading comes from the first pass of this component's effect.
					Device.Textures[0] = ((BasicEffect)mpart.Effect).Texture;
					Effect.CurrentTechnique.Passes[0].Apply();
					Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, mpart.NumVertices, mpart.StartIndex, mpart.PrimitiveCount);
				}
			}
		}

	}
}

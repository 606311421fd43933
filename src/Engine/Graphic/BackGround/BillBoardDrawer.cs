/*
 * Draws many textured billboards in one instanced call. The constructor uploads one shared quad
 * (four corners and six indices) plus one per-instance record for each billboard. Draw binds both
 * buffers and draws the quad once per record. An empty vertex array turns the whole drawer into a
 * no-op, and the device and buffers are then never created.
 */
using System.Linq;
using Masa.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ObdaDor.Onryo.Engine.Graphic.BackGround
{
	public class BillBoardDrawer
	{
		Texture2D Texture;
		VertexBuffer BillVertexBuffer;

		VertexBuffer BillIndexBuffer;
		IndexBuffer Index;
		readonly Effect Effect;

		readonly GraphicsDevice Device;

		VertexBufferBinding Binding;
		readonly bool Existance;

		public BillBoardDrawer(Texture2D tex, BillBoardVertex[] v, Effect effect)
		{
			// With no billboards the readonly fields stay unset. Draw checks Existance first, so
			// it never touches them.
			if (v.Length == 0)
			{
				Existance = false;
				return;
			}
			Existance = true;
			Effect = effect;
			Device = _.Game.GraphicsDevice;
			Texture = tex;
			BillVertexBuffer = new VertexBuffer(Device, typeof(BillBoardVertex), v.Length, BufferUsage.WriteOnly);
			BillVertexBuffer.SetData(v);
			// These four corners, (0,0), (0,1), (1,1) and (1,0), are shared by every billboard.
			// The effect is expected to combine them with each instance's data to place the quad.
			BillIndexBuffer = new VertexBuffer(Device, typeof(BillBoardIndexVertex), 4, BufferUsage.WriteOnly);
			BillIndexBuffer.SetData(new[]
			                        	{
			                        		new[] {0, 0},
			                        		new[] {0, 1},
			                        		new[] {1, 1},
			                        		new[] {1, 0}
			                        	}.Select(i => new Vector2(i[0], i[1])).ToArray());
			Index = new IndexBuffer(Device, IndexElementSize.SixteenBits, 6, BufferUsage.WriteOnly);
			Index.SetData(new short[] { 0, 1, 2, 0, 2, 3 });
			// An instance frequency of 1 advances this buffer one element per instance, so each
			// BillBoardVertex feeds one whole quad.
			Binding = new VertexBufferBinding(BillVertexBuffer, 0, 1);
		}

		public void Draw()
		{
			if (!Existance) return;
			Device.Indices = Index;
			Device.SetVertexBuffers(new VertexBufferBinding(BillIndexBuffer), Binding);
			Device.Textures[0] = Texture;
			Device.SamplerStates[0] = SamplerState.LinearClamp;
			Device.DepthStencilState = DepthStencilState.Default;
			Effect.CurrentTechnique.Passes[0].Apply();

			// This draws 4 vertices as 2 triangles from the six indices, repeated once for each
			// billboard. For example, 10 records draw 10 quads.
			Device.DrawInstancedPrimitives(PrimitiveType.TriangleList, 0,
				0, BillIndexBuffer.VertexCount,
				0, 2, Binding.VertexBuffer.VertexCount);
		}
	}
}

/*
 * Draws one model many times with a single instanced call per mesh part. The constructor uploads
 * the per-instance data to a GPU vertex buffer. Draw binds each part's geometry as stream 0 and
 * the instance buffer as stream 1, then draws once per part with one instance per uploaded
 * element.
 */
using System;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ObdaDor.Onryo.Engine.Graphic.BackGround
{
	/// <summary>
	/// インスタンシング描画を行うためのクラス 
	/// </summary>
    class InstancedObjectDrawer
    {
		/// <summary>
		/// 頂点バッファ
		/// </summary>
        private VertexBuffer Buffer;

		/// <summary>
		/// インスタンシング描画用バインディング情報
		/// </summary>
        private VertexBufferBinding Bind;

		/// <summary>
		/// インスタンシング描画に利用するエフェクト
		/// </summary>
        private readonly Effect InstanceEffect;

		/// <summary>
		/// 描画するモデル
		/// </summary>
		private Model Model;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="m">インスタンシング描画したいモデル</param>
		/// <param name="vertex">オブジェクトの数(数とインスタンスの数は対応する)</param>
		/// <param name="effect">エフェクト</param>
		public InstancedObjectDrawer( Model m , InstanceVertex[] vertex , Effect effect )
        {
			// 各種設定
			Model = m;
            InstanceEffect = effect;
			// The buffer holds exactly one element per instance vertex, so the instance count is
			// fixed at construction.
			Buffer = new VertexBuffer( @_.Game.GraphicsDevice , typeof( InstanceVertex ) , vertex.Length , BufferUsage.WriteOnly );
			Buffer.SetData( vertex );
			// Instance frequency 1 advances this stream once per instance rather than once per
			// vertex.
			Bind = new VertexBufferBinding( Buffer , 0 , 1 );
		}

		/// <summary>
		/// 描画
		/// </summary> 
		public void Draw()
        {
            GraphicsDevice device = @_.Game.GraphicsDevice;
            foreach( var mesh in Model.Meshes )
            {
                foreach( ModelMeshPart part in mesh.MeshParts )
                {
                    VertexBufferBinding modelvb = new VertexBufferBinding( part.VertexBuffer , part.VertexOffset );
                    // Stream 0 carries the part's geometry and stream 1 the per-instance data.
                    device.SetVertexBuffers( new[] { modelvb , Bind } );
                    device.Indices = part.IndexBuffer;
                    // The texture comes from the part's BasicEffect; a part using another effect
                    // type makes this cast throw.
                    device.Textures[0] = ((BasicEffect)part.Effect).Texture;
                    
                    // Only the first pass of the current technique is applied, after the buffers
                    // and texture are set.
                    InstanceEffect.CurrentTechnique.Passes[0].Apply();
                    // The instance count is the instance buffer's vertex count, the same as the
                    // array length passed to the constructor.
                    device.DrawInstancedPrimitives(
                        PrimitiveType.TriangleList ,
                        0 , 0 ,
                        part.NumVertices ,
                        part.StartIndex ,
                        part.PrimitiveCount ,
                        Bind.VertexBuffer.VertexCount );
                }
            }
        }
    }
}

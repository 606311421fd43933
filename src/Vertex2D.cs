/*
 * Shader vertex whose X, Y and Index are declared as one Vector3 position.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace ObdaDor.Onryo
{
	/// <summary>
	/// シェーダ用
	/// </summary>
	struct Vertex2D : IVertexType
	{
		public float X, Y, Index;

		public VertexDeclaration VertexDeclaration
		{
			get
			{
				// Index is carried in the position's Z component at offset 0.
				return new VertexDeclaration(
					new VertexElement( 0 , VertexElementFormat.Vector3 , VertexElementUsage.Position , 0 ) );
			}
		}

		public Vertex2D( float x , float y , float i )
		{
			X = x;
			Y = y;
			Index = i;
		}
	}
}

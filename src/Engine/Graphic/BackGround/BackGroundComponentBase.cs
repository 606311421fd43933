/*
 * Base for background renderers: it loads a named shader from the background effect folder and
 * sets the shared fog and view-projection parameters. Device and BackGround are fetched from the
 * global game and stage state on each access.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace ObdaDor.Onryo.Engine.Graphic.BackGround
{
	public abstract class BackGroundComponentBase
	{

		protected Effect Effect;
		protected GraphicsDevice Device {
			get { return _.Game.GraphicsDevice; }
		}

		protected BackGroundManager BackGround {
			get { return _.STG.BackGround; }
		}

		public BackGroundComponentBase(string effectName) {
			Effect = _.Game.Content.Load<Effect>(@"effect\bg\" + effectName);
		}

		public void SetFogColor(Vector3 color, float distance) {
			Effect.Parameters["FogColor"].SetValue(color);
			Effect.Parameters["FogDist"].SetValue(distance);
		}

		protected void SetViewProjection() {
			Effect.Parameters["ViewProjection"].SetValue(BackGround.View * BackGround.Projection);
		}


	}
}

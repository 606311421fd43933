/*
 * The smallest contract for a game object: an existence flag plus per-frame Update and Draw.
 */
using Microsoft.Xna.Framework;
using Masa.Util;
using Masa.Util.Collision;
using ObdaDor.Onryo.Engine;

namespace ObdaDor.Onryo.Chara
{
	public interface ICharacter
	{
		bool Existance { get; set; }

		void Update();

		void Draw();
	}
}

/*
 * Three number drawing styles, Default, Parcent and Separate, numbered 0 to 2.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace ObdaDor.Onryo.Engine.Graphic
{
	public enum NumberDrawStyle
	{
		Default,
		Parcent,
		Separate,
	}
}

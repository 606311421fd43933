/*
 * The two play difficulties; on Extreme, Big enemies clear all bullets when they die.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Masa.Util;
using Masa.Util.Input;

namespace ObdaDor.Onryo
{
	public enum Difficulty
	{
		Normal,
		Extreme,
	}
}

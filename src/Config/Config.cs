/*
 * Option enums for configuration: detail levels for background and effects, frame rate and texture
 * filter choices, the five bindable buttons, posting choices, and DigitalValue, whose members
 * equal the number in their names.
 */
using ObdaDor.Onryo.Engine;
using Microsoft.Xna.Framework.Input;
using Masa.Util;
using Masa.Util.Input;
using Microsoft.Xna.Framework;

namespace Config
{
	public enum BackGroundMode
	{
		None,
		Lite,
		Normal,
		Heavy,
	}

	public enum EffectMode
	{
		None,
		Lite,
		Normal,
		Heavy,
	}

	public enum FPSMode
	{
		Sixty,
		Thirty,
		Twenty,
	}

	public enum TextureFilterMode
	{
		Point,
		Linear,
		Anisotropic,
	}
	
	public enum ButtonType
	{
		Attack, Bomb, Near, Auto, Pause
	}

	public enum TwitterAchieveType
	{
		Post, Not
	}

	public enum TwitterAfterPlayType
	{
		Always, Ask, Not
	}
	public enum DigitalValue
	{
		Val0 = 0,
		Val25 = 25,
		Val50 = 50,
		Val75 = 75,
		Val100 = 100
	}

}

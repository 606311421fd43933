/*
 * Three named states, Hidden, Wait and Attack, with default values 0 to 2.
 */
using Masa.Util.Collision;
using Masa.Util;
using Microsoft.Xna.Framework;
using ObdaDor.Onryo.Engine;
using Masa.Util.Input;
using Microsoft.Xna.Framework.Input;
using ObdaDor.Onryo.Engine.Graphic;

namespace ObdaDor.Onryo.Chara
{
	enum OptionState
	{
		Hidden,
		Wait,
		Attack,
	}
}

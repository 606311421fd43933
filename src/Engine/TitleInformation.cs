/*
 * Shared engine types: IEngine is the Update and Draw pair. GameMode, EndType, ReplayMode and
 * STGState name the top-level modes, end kinds, replay direction and shooting-stage states.
 */
using Microsoft.Xna.Framework;
using Masa.Util.Input;
using Masa.Util;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace ObdaDor.Onryo.Engine 
{
	public enum GameMode
	{
		STG,
		Title,
	}

	interface IEngine
	{
		void Update();
		void Draw();
	}

	public enum EndType
	{
		Gameover,
		Quit,
	}

	public enum ReplayMode
	{
		Recode,
		Play,
	}

	public enum STGState
	{
		Play,
		GameOver,
		Pause,
		Ending,
		Roll,
	}
}

using Config;
using Masa.Util;
using Microsoft.Xna.Framework;


namespace ObdaDor.Onryo.Engine.Status
{
	#region
	
	/// <summary>
	/// An option selector for on/off settings.
	/// </summary>
	class BoolOptionSelecter : OptionSelecter<bool>
	{
	}

	#endregion
}

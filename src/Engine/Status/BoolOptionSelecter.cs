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
		/// <summary>
		/// labels[0] is shown for true, labels[1] for false.
		/// </summary>
		public BoolOptionSelecter(string caption, string[] labels, string propName)
			: base(caption, new[] { new ConfigValue<bool>(labels[0], true), new ConfigValue<bool>(labels[1], false) }, propName)
		{
		}
	}

	#endregion
}

/*
 * Two notification kinds, UnlockMappo and UnlockExtra.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Masa.Util.Input;
using Masa.Util;

namespace ObdaDor.Onryo.Engine.Status
{
	public enum NotificationType
	{
		UnlockMappo, UnlockExtra
	}
}

/*
 * Lets the player pick a slot for the recorded replay. Picking a slot saves the replay there with
 * its result header. Both picking a slot and backing out drop the replay and return to the
 * previous window.
 */
using Masa.Util;
using Masa.Util.Input;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;



namespace ObdaDor.Onryo.Engine.Status
{
	public class ReplaySaveWindow : ReplaySelectBase
	{
		ReplayManager replay;
		ExtraReplayHeader result;
		public ReplaySaveWindow(ReplayManager rep, ExtraReplayHeader res)
		{
			replay = rep;
			result = res;
		}

		protected override void Back()
		{
			replay = null;
			_.Title.Back();
		}

		protected override void Select(int index)
		{
			replay.SaveAs(index, result);
			replay = null;
			_.Title.Back();
		}

		public override void Draw()
		{
			base.Draw();
			_.Font.DrawString(FontType.Middle, MessageTable.ReplaySaveMessage, 4, 4, Color.White);
			Title.DrawInformationText(this);
		}
	}
}

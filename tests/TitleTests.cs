/*
 * Works the title menu of the booted game. One test opens the config window, finds the hit-rect
 * option, changes it and checks that config.xml holds the new value after leaving. The other
 * checks that entry 5 opens nothing while locked and that entry 6 opens the ship select.
 */
using System.Xml.Linq;
using Microsoft.Xna.Framework.Input;
using ObdaDor.Onryo;
using ObdaDor.Onryo.Engine.Status;
using Xunit;

namespace Tests
{
	[Collection("Game")]
	public class TitleTests
	{
		readonly GameHost host;

		public TitleTests(GameHost host)
		{
			this.host = host;
			Assert.True(host.Boot());
		}

		[Fact]
		public void ConfigWindowChangesTheHighlightedOptionAndSavesItOnLeaving()
		{
			host.Choose(1);
			Assert.IsType<ConfigWindow>(host.Top);
			bool before = _.Config.ShowHitRect;
			// Right on the entry that is highlighted at first leaves ShowHitRect alone.
			host.Press(Keys.Right);
			Assert.Equal(before, _.Config.ShowHitRect);
			host.Press(Keys.Down);
			host.Press(Keys.Down);
			// After two Down presses the hit-rect option is highlighted, so Right flips it.
			host.Press(Keys.Right);
			Assert.Equal(!before, _.Config.ShowHitRect);
			host.Press(Keys.X);
			Assert.IsType<MainTitle>(host.Top);
			// The value is read back from config.xml in the working directory.
			Assert.Equal(!before, bool.Parse(XDocument.Load("config.xml").Root.Element("ShowHitRect").Value));
		}

		[Fact]
		public void LockedMappoOpensNothingAndStartOpensTheShipSelect()
		{
			_.History.MappoUnlock.IsOpened = false;
			host.Choose(5);
			Assert.IsType<MainTitle>(host.Top);
			host.Choose(6);
			Assert.IsType<ShipSelect>(host.Top);
			host.Press(Keys.X);
			Assert.IsType<MainTitle>(host.Top);
		}
	}
}

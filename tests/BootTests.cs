using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework.Audio;
using ObdaDor.Onryo;
using ObdaDor.Onryo.Engine;
using Xunit;

namespace Tests
{
	[Collection("Game")]
	public class BootTests
	{
		readonly GameHost host;

		public BootTests(GameHost host)
		{
			this.host = host;
		}

		[Fact]
		public void BootsToTheTitleWithItsMusic()
		{
			Assert.True(host.Boot());
			host.Frames(5);
			var flags = BindingFlags.Instance | BindingFlags.NonPublic;
			var music = typeof(AudioManager).GetField("music", flags).GetValue(_.Audio);
			Assert.True(((Cue)music.GetType().GetProperty("Cue").GetValue(music)).IsPlaying);
			Assert.Contains("ゲームの初期化に成功しました", File.ReadAllText("log.txt"));
		}
	}
}

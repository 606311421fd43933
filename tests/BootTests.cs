/*
 * Checks start-up both ways. Through the shared GameHost, the game must reach the title, have its
 * music playing five frames later and log success. Run as its own process in a temporary folder
 * given a default config, it must exit within a minute and log failure.
 */
using System;
using System.Diagnostics;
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

		// The game started in a folder without data/: loading fails, which is logged, and the game ends.
		[Fact]
		public void AFailedStartIsLoggedAndTheGameEnds()
		{
			var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "onryo_failed_start")).FullName;
			var here = Environment.CurrentDirectory;
			Environment.CurrentDirectory = dir;
			Config.ConfigManager.MakeDefaultConfig();
			Environment.CurrentDirectory = here;
			using (var game = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Onryo.dll")) { WorkingDirectory = dir }))
			{
				// A game still running after the wait is killed, so the test fails without leaving
				// the process behind.
				bool ended = game.WaitForExit(60000);
				if (!ended) game.Kill();
				Assert.True(ended);
			}
			Assert.Contains("ゲームの初期化に失敗しました", File.ReadAllText(Path.Combine(dir, "log.txt")));
		}
	}
}

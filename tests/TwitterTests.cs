/*
 * Runs TwitterManager in a fresh temporary working directory with boot posting switched on.
 * Without twitter_config.xml, a post reports false and nothing is written. With the config
 * present, constructing the manager posts the boot text and the requested text also goes out, so
 * twitter_posts.txt ends up with both lines.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Config;
using ObdaDor.Onryo;
using ObdaDor.Onryo.Engine;
using Xunit;

namespace Tests
{
	public class TwitterTests
	{
		[Fact]
		public void PostsAtBootAndOnRequestOnlyWithATwitterConfig()
		{
			var dir = Directory.CreateTempSubdirectory().FullName;
			var old = Environment.CurrentDirectory;
			// The manager reads and writes files in the working directory, and the finally block
			// puts the old directory back.
			Environment.CurrentDirectory = dir;
			try
			{
				_.Config = new ConfigManager();
				_.Config.TwitterBoot = TwitterAchieveType.Post;
				var result = new TaskCompletionSource<bool>();
				new TwitterManager().Post("nothing", ok => result.SetResult(ok));
				// Reading Result blocks until the callback has reported the outcome.
				Assert.False(result.Task.Result);
				Assert.False(File.Exists("twitter_posts.txt"));

				// Any config with key, secret and name elements enables posting.
				File.WriteAllText("twitter_config.xml", "<twitter><key>k</key><secret>s</secret><name>n</name></twitter>");
				result = new TaskCompletionSource<bool>();
				new TwitterManager().Post("結果", ok => result.SetResult(ok));
				Assert.True(result.Task.Wait(5000) && result.Task.Result);
				// Polls for up to 5 seconds (50 tries of 100 ms) until both lines are in the file.
				for (int i = 0; i < 50 && File.ReadAllLines("twitter_posts.txt").Length < 2; i++) System.Threading.Thread.Sleep(100);
				var posts = File.ReadAllLines("twitter_posts.txt");
				// The two posts can land in either order, so they are sorted before the
				// comparison.
				Array.Sort(posts, StringComparer.Ordinal);
				Assert.Equal(new[] { "#怨霊 を起動しました", "結果" }, posts);
			}
			finally
			{
				Environment.CurrentDirectory = old;
			}
		}
	}
}

/*
 * Drives the booted game to check achievements, the Mappo and stage-practice unlocks, practice
 * play and the title demo. Lock clears Mappo and every stage-practice unlock before a test.
 * ExitFromPause leaves a running game through the pause menu and waits for the title. One test
 * plays a game itself when no valid replay exists, so that the idle title has a replay to show.
 */
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using ObdaDor.Onryo;
using ObdaDor.Onryo.Engine;
using ObdaDor.Onryo.Engine.Status;
using Xunit;

namespace Tests
{
	[Collection("Game")]
	public class UnlockTests
	{
		readonly GameHost host;

		public UnlockTests(GameHost host)
		{
			this.host = host;
			Assert.True(host.Boot());
		}

		static void Lock()
		{
			_.History.MappoUnlock.IsOpened = false;
			_.History.MappoUnlock.CheckFirst();
			foreach (var u in _.History.StagePracticeUnlock) u.IsOpened = false;
		}

		// Pauses and chooses "exit" (the second entry).
		void ExitFromPause()
		{
			Assert.True(host.Settle());
			// Escape pauses the game; after 10 frames, Down moves to exit and Z chooses it.
			host.Press(Keys.Escape);
			Assert.Equal(STGState.Pause, _.STG.State);
			host.Frames(10);
			host.Press(Keys.Down);
			host.Press(Keys.Z);
			Assert.True(host.RunUntil(() => _.STG == null && _.Title != null, 600) && host.Settle());
		}

		[Fact]
		public void PlayingUnlocksAchievementsWhichAreSavedAndShown()
		{
			// Achievement 0 is reset here so that starting a game can unlock it again.
			_.Achievements.Items[0].Unlocked = false;
			host.Choose(6);
			host.Press(Keys.Z);
			Assert.True(host.RunUntil(() => _.STG != null && _.STG.State == STGState.Play, 600));
			Assert.True(_.Achievements.Items[0].Unlocked);
			ExitFromPause();
			using (var reader = new BinaryReader(File.OpenRead("achv.dat")))
			{
				// The first value in achv.dat is achievement 0's unlocked flag.
				Assert.True(reader.ReadBoolean());
			}
			host.Choose(3);
			host.Press(Keys.Z);
			Assert.IsType<AchievementWindow>(host.Top);
			host.Press(Keys.X);
			Assert.IsType<MainTitle>(host.Top);
		}

		[Fact]
		public void ReachingStage2UnlocksMappoAndItsPracticeWithANoticeAndKeepsThemInTheHistory()
		{
			Lock();
			host.Choose(6);
			host.Press(Keys.Z);
			Assert.True(host.RunUntil(() => _.STG != null && _.STG.State == STGState.Play, 600));
			host.Do(() => _.STG.GoNextStage(2));
			Assert.True(host.Settle());
			Assert.Equal(2, _.STG.Stage.Number);
			Assert.True(_.History.MappoUnlock.IsOpened && _.History.StagePracticeUnlock[0].IsOpened);
			ExitFromPause();

			Assert.IsType<NotificationWindow>(host.Top);
			// A fresh PlayHistoryManager also sees both unlocks, which shows they were saved.
			var saved = new PlayHistoryManager();
			Assert.True(saved.MappoUnlock.IsOpened && saved.StagePracticeUnlock[0].IsOpened);
			host.Frames(60);
			host.Press(Keys.Z);
			Assert.IsType<MainTitle>(host.Top);
			// With Mappo unlocked, entry 5 now opens the ship select, where it opened nothing
			// while locked.
			host.Choose(5);
			Assert.IsType<ShipSelect>(host.Top);
			host.Press(Keys.X);
		}

		[Fact]
		public void PracticeStartsAtAnUnlockedStageAndSavesNoScore()
		{
			Lock();
			_.History.StagePracticeUnlock[0].IsOpened = true;
			host.Choose(4);
			Assert.IsType<PracticeWindow>(host.Top);
			// Two Down presses and a Right pick stage 2, the stage the game is later checked to
			// start at.
			host.Press(Keys.Down);
			host.Press(Keys.Down);
			host.Press(Keys.Right);
			// The score file's bytes, or null if it is missing, are kept so that any write by the
			// practice game shows up as a difference.
			var scores = File.Exists("score.dat") ? File.ReadAllBytes("score.dat") : null;
			host.Press(Keys.Z);
			var game = PlayTests.PlayUntilOver(host);
			Assert.True(game.IsPractice);
			Assert.Equal(2, game.Stage.Number);
			Assert.Equal(scores, File.Exists("score.dat") ? File.ReadAllBytes("score.dat") : null);
			host.Press(Keys.X);
			while (!(host.Top is MainTitle)) host.Press(Keys.X);
		}

		[Fact]
		public void AnIdleTitlePlaysASavedReplayAsADemoUntilAKeyIsPressed()
		{
			// The demo needs a valid saved replay, so one game is played first if there is none.
			if (!ReplayManager.EnumerateReplay().Any(ReplayManager.IsValidItem))
			{
				host.Choose(6);
				host.Press(Keys.Z);
				PlayTests.PlayUntilOver(host);
				host.Press(Keys.Z);
			}
			Assert.IsType<MainTitle>(host.Top);
			// The idle title has 1860 frames to start a demo replay.
			Assert.True(host.RunUntil(() => _.Engine.IsDemo && _.STG != null && _.STG.State == STGState.Play, 60 * 31));
			Assert.True(_.STG.IsReplay);
			host.Frames(30);
			// Z interrupts the demo and returns to the title with demo mode off.
			host.Press(Keys.Z);
			Assert.True(host.RunUntil(() => _.STG == null && _.Title != null, 60) && host.Settle());
			Assert.False(_.Engine.IsDemo);
		}
	}
}

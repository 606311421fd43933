/*
 * Drives the fully booted game through the shared GameHost. It plays a Normal game as Masakado,
 * holding fire until game over, and checks the high score. It saves the replay into slot 0 over a
 * longer file, then plays that replay from the title and expects the same score and stage.
 * PlayUntilOver is also used by UnlockTests.
 */
using System.IO;
using Microsoft.Xna.Framework.Input;
using ObdaDor.Onryo;
using ObdaDor.Onryo.Engine;
using ObdaDor.Onryo.Engine.Status;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Every class in the "Game" collection shares one GameHost, and xUnit does not run tests of
	/// one collection in parallel.
	/// </summary>
	[Collection("Game")]
	public class PlayTests
	{
		readonly GameHost host;

		public PlayTests(GameHost host)
		{
			this.host = host;
			Assert.True(host.Boot());
		}

		// Holds fire without moving until the game is over, then leaves the game-over screen.
		public static STGEngine PlayUntilOver(GameHost host)
		{
			// The game has 600 frames to reach the Play state.
			Assert.True(host.RunUntil(() => _.STG != null && _.STG.State == STGState.Play, 600));
			var game = _.STG;
			// Z is held on every frame and no direction key is pressed.
			Assert.True(host.RunUntil(() => game.State == STGState.GameOver, 100000, Keys.Z));
			host.Frames(45);
			host.Press(Keys.Z);
			Assert.True(host.RunUntil(() => _.STG == null && _.Title != null, 600) && host.Settle());
			return game;
		}

		// A Normal game as Masakado.
		[Fact]
		public void AFinishedGameIsScoredAndItsSavedReplayPlaysBackTheSame()
		{
			// With the score file removed, the stored high score can only come from this game.
			File.Delete("score.dat");
			host.Choose(6);
			host.Press(Keys.Z);
			var game = PlayUntilOver(host);
			double score = game.Status.Score;
			int stage = game.Stage.Number;
			Assert.IsType<ReplaySaveWindow>(host.Top);
			Assert.Equal(score, new ScoreManager().GetHighScore(ShipType.Masakado, Difficulty.Normal));

			// The slot holds a longer replay: it is replaced whole, nothing of it left at the end.
			long recorded = new FileInfo(@"replay\tmp").Length;
			// Slot 0 is filled with a file 1000 bytes longer than the new recording, so a write
			// that left old bytes at the end would show up as a larger length.
			File.WriteAllBytes(ReplayManager.GetFileName(0), new byte[recorded + 1000]);
			host.Press(Keys.Z);
			Assert.IsType<MainTitle>(host.Top);
			// The saved file is exactly 12 bytes longer than the recording in replay\tmp, and its
			// extra header carries the score.
			Assert.Equal(recorded + 12, new FileInfo(ReplayManager.GetFileName(0)).Length);
			Assert.Equal(score, ReplayManager.GetExtraHeader(ReplayManager.GetFileName(0)).Score);

			host.Choose(2);
			host.Press(Keys.Z);
			Assert.True(host.RunUntil(() => _.STG != null && _.STG.State == STGState.Play, 600));
			var replay = _.STG;
			Assert.True(replay.IsReplay);
			// No keys are held, so the replay alone drives the ship.
			Assert.True(host.RunUntil(() => replay.State == STGState.GameOver, 100000));
			Assert.Equal(score, replay.Status.Score);
			Assert.Equal(stage, replay.Stage.Number);
			host.Frames(45);
			host.Press(Keys.Z);
			Assert.True(host.RunUntil(() => _.Title != null, 600) && host.Settle());
		}
	}
}

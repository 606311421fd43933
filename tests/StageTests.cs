using Microsoft.Xna.Framework.Input;
using ObdaDor.Onryo;
using ObdaDor.Onryo.Engine;
using ObdaDor.Onryo.Engine.Status;
using Xunit;

namespace Tests
{
	// Plays the shipped stage data in the real game: keys go in through the keyboard and each frame
	// runs the game's own STGEngine (input, replay recording, stage script, enemies, bosses, hits).
	[Collection("Game")]
	public class StageTests
	{
		readonly GameHost host;

		public StageTests(GameHost host)
		{
			this.host = host;
			Assert.True(host.Boot());
		}

		// Starts a Normal game as the title's ship select does.
		void Begin(ShipType ship)
		{
			host.Do(() =>
			{
				_.Engine.BeginSTG(new GameStartData(ship, Difficulty.Normal));
				_.STG.Start();
			});
		}

		static bool InStageOne()
		{
			return _.STG.State == STGState.Play && _.STG.Stage != null && _.STG.StageNumber == 1;
		}

		[Fact]
		public void HoldingFireAndWeavingBeatsStageOneAndItsBossThenStageTwoBegins()
		{
			Begin(ShipType.Nanashi);
			var bossSeen = false;
			for (int i = 0; i < 40 && InStageOne(); i++)
			{
				foreach (var side in new[] { Keys.Left, Keys.Right, Keys.Right, Keys.Left })
				{
					host.RunUntil(() => !InStageOne(), 80, Keys.Z, side);
					bossSeen |= _.STG.Enemys.IsBossExist;
				}
			}
			Assert.True(bossSeen);
			Assert.True(host.RunUntil(() => _.STG.Stage != null && _.STG.StageNumber == 2, 300));
			Assert.Equal(STGState.Play, _.STG.State);
			host.Do(() => _.STG.ForceGameEnd());
			Assert.True(host.Settle());
		}

		[Fact]
		public void MissesCostLifeUntilGameOverThenTheTitle()
		{
			Begin(ShipType.Masakado);
			double before = 0;
			Assert.True(host.RunUntil(() =>
			{
				if (_.STG.Ship.TotalMissCount > 0) return true;
				before = _.STG.Ship.Life;
				return false;
			}, 3000));
			Assert.True(before - _.STG.Ship.Life > 30);
			Assert.All(_.STG.Ship.GetGaugeDeltaHistory(), d => Assert.True(double.IsFinite(d)));
			Assert.True(host.RunUntil(() => _.STG.State == STGState.GameOver, 3000));
			Assert.True(_.STG.Ship.Life <= 0);
			host.Frames(45);
			host.Press(Keys.Z);
			Assert.True(host.RunUntil(() => _.STG == null && _.Title != null, 300) && host.Settle());
			while (!(host.Top is MainTitle)) host.Press(Keys.X);
		}
	}
}

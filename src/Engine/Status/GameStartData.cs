/*
 * ShipType names the playable ships, with values matching selection indices. RankParams holds
 * optional custom difficulty numbers, which are NaN when not custom. GameStartData describes how a
 * run begins: a normal game, a practice start from a stage, or a replay loaded from a file name or
 * a header. Only the first two constructors set ReplayRocord.
 */
namespace ObdaDor.Onryo.Engine.Status
{
	public enum ShipType : short
	{
		Masakado = 0,
		Nanashi,
		Michizane,
	}

	public class RankParams
	{
		public readonly double Velocity;

		public readonly double Number;

		public readonly double Width;

		public readonly double Pace;

		public readonly bool IsCustom;

		/// <summary>
		/// Default form: IsCustom stays false and every value is NaN.
		/// </summary>
		public RankParams()
		{
			Velocity = Number = Width = Pace = double.NaN;
		}

		public RankParams(double vel, double num, double width, double pace)
		{
			IsCustom = true;
			Velocity = vel;
			Number = num;
			Width = width;
			Pace = pace;
		}
	}

	public class GameStartData
	{
		public readonly ShipType ShipType;

		public readonly bool ReplayRocord;

		public readonly string FileName;

		/// <summary>
		/// Stage 0 is a full game, and any other stage is practice.
		/// </summary>
		public bool IsPractice
		{
			get { return StartStage != 0; }
		}

		public readonly int StartStage;

		public readonly Difficulty Difficulty;

		public readonly RankParams RankParams;

		public GameStartData(ShipType ship, Difficulty dif)
		{
			ShipType = ship;
			Difficulty = dif;
			ReplayRocord = true;
			StartStage = 0;
			RankParams = new RankParams();
		}

		public GameStartData(ShipType ship, Difficulty dif, int stage, RankParams ranks)
		{
			ShipType = ship;
			Difficulty = dif;
			ReplayRocord = true;
			StartStage = stage;
			RankParams = ranks;
		}

		/// <summary>
		/// Only the file name is set, so the other fields keep their defaults: ShipType Masakado,
		/// Normal difficulty, stage 0 and RankParams null.
		/// </summary>
		public GameStartData(string fileName)
		{
			ReplayRocord = false;
			FileName = fileName;
		}

		public static GameStartData Default()
		{
			return new GameStartData(ShipType.Nanashi, Difficulty.Normal);
		}

		public GameStartData(ReplayHeader header)
		{
			ShipType = (ShipType)header.Character;
			Difficulty = (Difficulty)header.Mode;
			// The header's IsPractice value is taken as the start stage number.
			StartStage = header.IsPractice;
			RankParams = header.RankParams;
			ReplayRocord = false;
		}
	}
}

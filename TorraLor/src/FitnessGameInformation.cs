// The fitness games' rank table: the grade of a score, with the thresholds of FitnessGameLogical.setScoreRanking.
namespace QUARORIOUtils
{
	public class FitnessGameInformation
	{
		public class GameResult_RankLevel
		{
			// "S", "A", "B" or "C"
			public string levelName;
			// "", "+" or "-"
			public string plusName;
		}

		// From 10000 down in steps of 500: S, A+, A, A-, B+, B, B-, C+, C; below 6000 C-.
		static readonly int[] limits = { 10000, 9500, 9000, 8500, 8000, 7500, 7000, 6500, 6000 };
		static readonly string[] ranks = { "S", "A+", "A", "A-", "B+", "B", "B-", "C+", "C", "C-" };

		public static GameResult_RankLevel GetRank(int score)
		{
			int i = 0;
			while (i < limits.Length && score < limits[i])
				i++;
			return new GameResult_RankLevel { levelName = ranks[i].Substring(0, 1), plusName = ranks[i].Substring(1) };
		}
	}
}

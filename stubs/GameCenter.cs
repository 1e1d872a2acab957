// Stand-in for the GameCenter leaderboard plugin (GameCenter.reportScore): no network; it keeps the last
// score that each leaderboard got, for tests to read.
using System.Collections.Generic;

public static class GameCenter
{
	static Dictionary<string, long> scores = new Dictionary<string, long>();
	/// <summary>Last score reported to each leaderboard id.</summary>
	public static IReadOnlyDictionary<string, long> lastScores { get { return scores; } }

	public static void reportScore(long score, string leaderboardId) { scores[leaderboardId] = score; }
}

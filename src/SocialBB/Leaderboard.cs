// Stand-in for the project's leaderboard service: each level's best score is kept on this machine (PlayerPrefs).
using System.Collections.Generic;
using UnityEngine;

namespace SocialBB
{
	public static class Leaderboard
	{
		const string PlayerName = "You";

		static string Key(string level)
		{
			return "Leaderboard[" + level + "]";
		}

		public static void SaveScore(string level, int score)
		{
			if (PlayerPrefs.HasKey(Key(level)) && PlayerPrefs.GetInt(Key(level)) >= score) return;
			PlayerPrefs.SetInt(Key(level), score);
			PlayerPrefs.Save();
		}

		static List<PlayerScore> Scores(string level)
		{
			var scores = new List<PlayerScore>();
			if (PlayerPrefs.HasKey(Key(level)))
				scores.Add(new PlayerScore { playername = PlayerName, playerid = string.Empty, rank = 1, points = PlayerPrefs.GetInt(Key(level)) });
			return scores;
		}

		/// <summary>The request is done when constructed; yielding it waits one tick.</summary>
		public class SendAndGetLeaderboard : TickerWait
		{
			public List<PlayerScore> leaderboard;

			public SendAndGetLeaderboard(string level, int score)
			{
				SaveScore(level, score);
				leaderboard = Scores(level);
			}
		}

		public class GetGlobalLeaderboard : TickerWait
		{
			public List<PlayerScore> leaderboard;

			public GetGlobalLeaderboard(string level)
			{
				leaderboard = Scores(level);
			}
		}
	}
}

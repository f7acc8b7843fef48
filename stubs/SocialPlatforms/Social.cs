// Stand-in for Unity's UnityEngine.Social: the active social platform (Game Center by default, Google
// Play Games once PlayGamesPlatform.Activate ran). Its local player signs in at once; scores and
// achievement progress reported in this run are kept (the best of each) and acknowledged; the
// platform screens show nothing and are noted.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		private static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();
		private static readonly Dictionary<string, double> Progress = new Dictionary<string, double>();
		private static readonly List<string> Screens = new List<string>();
		private static ILocalUser _localUser;

		public static ILocalUser localUser
		{
			get { return _localUser ?? (_localUser = new LocalUser("local-gamecenter-player")); }
		}

		// Host/test read-outs: the best score reported per leaderboard id, the highest progress per
		// achievement id.
		public static IReadOnlyDictionary<string, long> ReportedScores
		{
			get { return Scores; }
		}

		public static IReadOnlyDictionary<string, double> ReportedProgress
		{
			get { return Progress; }
		}

		// Host/test read-out: the platform screens shown, in order ("achievements", "leaderboards", or
		// the id of the one leaderboard shown).
		public static IReadOnlyList<string> ShownScreens
		{
			get { return Screens; }
		}

		// Host/test hook: back to the default platform, signed out, nothing reported.
		public static void ResetStandIn()
		{
			_localUser = null;
			Scores.Clear();
			Progress.Clear();
			Screens.Clear();
		}

		internal static void Activate(ILocalUser platformUser)
		{
			_localUser = platformUser;
		}

		public static ILeaderboard CreateLeaderboard()
		{
			return new Leaderboard();
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			long best;
			if (!Scores.TryGetValue(board, out best) || score > best)
			{
				Scores[board] = score;
			}
			if (callback != null)
			{
				callback(true);
			}
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			double highest;
			if (!Progress.TryGetValue(achievementID, out highest) || progress > highest)
			{
				Progress[achievementID] = progress;
			}
			if (callback != null)
			{
				callback(true);
			}
		}

		public static void ShowAchievementsUI()
		{
			Screens.Add("achievements");
		}

		public static void ShowLeaderboardUI()
		{
			Screens.Add("leaderboards");
		}

		internal static void ShowLeaderboardUI(string leaderboardId)
		{
			Screens.Add(leaderboardId);
		}
	}
}

// Stand-in for the Unity engine: the Social API; sign-in succeeds, reports are kept in memory, callbacks come in the next frame.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		static LocalUser sUser = new LocalUser();
		static readonly List<Score> sScores = new List<Score>();
		static readonly Dictionary<string, Achievement> sAchievements = new Dictionary<string, Achievement>();
		static readonly List<Action> sPending = new List<Action>();

		public static ILocalUser localUser { get { return sUser; } }

		public static IAchievement CreateAchievement() { return new Achievement(); }

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			sScores.Add(new Score { value = score, leaderboardID = board });
			Later(callback, true);
		}
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			sAchievements[achievementID] = new Achievement { id = achievementID, percentCompleted = progress };
			Later(callback, true);
		}
		public static void LoadScores(string board, Action<IScore[]> callback)
		{
			IScore[] r = sScores.FindAll(s => s.leaderboardID == board).ToArray();
			Later(callback, r);
		}
		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			IAchievement[] r = new List<Achievement>(sAchievements.Values).ToArray();
			Later(callback, r);
		}
		/// <summary>
		/// Both only log here, while Unity opens the social platform's own view.
		/// </summary>
		public static void ShowAchievementsUI() { Debug.Log("Social: achievements UI"); }
		public static void ShowLeaderboardUI() { Debug.Log("Social: leaderboard UI"); }

		internal static void ResetAchievements(Action<bool> callback) { sAchievements.Clear(); Later(callback, true); }
		internal static void Later<T>(Action<T> callback, T value) { if (callback != null) sPending.Add(() => callback(value)); }
		internal static void RunPending()
		{
			Action[] a = sPending.ToArray();
			sPending.Clear();
			foreach (Action x in a) x();
		}
		internal static void Reset() { sUser = new LocalUser(); sScores.Clear(); sAchievements.Clear(); sPending.Clear(); }
	}
}

// Stand-in for Play Game Services: the calls the game makes; a local player signs in, scores and achievements are kept in memory.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GPGLeaderboardTimeScope { Today }

public enum GPGToastPlacement { Bottom }

public static class PlayGameServices
{
	static GPGPlayerInfo sPlayer;
	static readonly Dictionary<string, long> sBestScores = new Dictionary<string, long>();
	static readonly Dictionary<string, int> sAchievementSteps = new Dictionary<string, int>();
	static readonly HashSet<string> sUnlocked = new HashSet<string>();

	// Setting up makes the licence check, which always refuses here.
	public static void init(string clientId, bool requestAppStateScope, bool fetchMetadataAfterAuthentication, bool pauseUnityWhileShowingFullScreenViews)
	{
		Debug.Log("PlayGameServices: init " + clientId);
		GPGManager.RaiseLicenseCheckFailed();
	}

	public static void setAchievementToastSettings(GPGToastPlacement placement, int offset)
	{
		Debug.Log("PlayGameServices: achievement toasts at " + placement + ", offset " + offset);
	}

	public static void authenticate()
	{
		sPlayer = new GPGPlayerInfo { playerId = Environment.UserName, name = Environment.UserName };
		GPGManager.RaiseAuthenticationSucceeded(sPlayer.playerId);
	}

	public static bool isSignedIn() { return sPlayer != null; }
	public static GPGPlayerInfo getLocalPlayerInfo() { return sPlayer; }

	public static void showLeaderboards() { Debug.Log("PlayGameServices: show leaderboards"); }

	public static void showLeaderboard(string leaderboardId, GPGLeaderboardTimeScope scope)
	{
		Debug.Log("PlayGameServices: show leaderboard " + leaderboardId + " (" + scope + ")");
	}

	public static void showAchievements() { Debug.Log("PlayGameServices: show achievements"); }

	public static void submitScore(string leaderboardId, long score)
	{
		if (sPlayer == null) { GPGManager.RaiseSubmitScoreFailed(leaderboardId, "not signed in"); return; }
		long best;
		if (!sBestScores.TryGetValue(leaderboardId, out best) || score > best) sBestScores[leaderboardId] = score;
		Dictionary<string, object> report = new Dictionary<string, object>();
		report["leaderboardId"] = leaderboardId;
		report["score"] = score;
		report["newBest"] = sBestScores[leaderboardId] == score;
		GPGManager.RaiseSubmitScoreSucceeded(leaderboardId, report);
	}

	public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
	{
		if (sPlayer == null) { GPGManager.RaiseUnlockAchievementFailed(achievementId, "not signed in"); return; }
		GPGManager.RaiseUnlockAchievementSucceeded(achievementId, sUnlocked.Add(achievementId));
	}

	// Steps add up; the game sends percent, so 100 steps unlock.
	public static void incrementAchievement(string achievementId, int numSteps)
	{
		if (sPlayer == null) { GPGManager.RaiseIncrementAchievementFailed(achievementId, "not signed in"); return; }
		int steps;
		sAchievementSteps.TryGetValue(achievementId, out steps);
		sAchievementSteps[achievementId] = steps + numSteps;
		GPGManager.RaiseIncrementAchievementSucceeded(achievementId, steps + numSteps >= 100 && sUnlocked.Add(achievementId));
	}
}

// Stand-in for Play Game Services: the calls the game makes; a local player signs in, and scores and achievements are taken.
using System;
using UnityEngine;

/// <summary>
/// Signing in always succeeds, using the local user name. After that, scores and achievements
/// succeed at once, and before it they fail. The show calls only log.
/// </summary>
public enum GPGLeaderboardTimeScope { Today }

public enum GPGToastPlacement { Bottom }

public static class PlayGameServices
{
	static GPGPlayerInfo sPlayer;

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
		// Here the result dictionary handed to the handlers is null.
		GPGManager.RaiseSubmitScoreSucceeded(leaderboardId, null);
	}

	public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
	{
		if (sPlayer == null) { GPGManager.RaiseUnlockAchievementFailed(achievementId, "not signed in"); return; }
		GPGManager.RaiseUnlockAchievementSucceeded(achievementId, true);
	}

	// The game sends percent, so 100 steps unlock.
	public static void incrementAchievement(string achievementId, int numSteps)
	{
		if (sPlayer == null) { GPGManager.RaiseIncrementAchievementFailed(achievementId, "not signed in"); return; }
		GPGManager.RaiseIncrementAchievementSucceeded(achievementId, numSteps >= 100);
	}
}

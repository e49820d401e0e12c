// Stand-in for Game Center: the calls the game makes; a local player signs in, achievements are kept in memory.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GameCenterLeaderboardTimeScope { Today }

public static class GameCenterBinding
{
	static bool sAuthenticated;
	static readonly Dictionary<string, float> sAchievements = new Dictionary<string, float>();

	/// <summary>
	/// Always true in this stub, on any device; Game Center itself is not available on every
	/// device.
	/// </summary>
	public static bool isGameCenterAvailable() { return true; }

	// The answer comes a frame later, as from the device: the game starts this inside its own setup.
	public static void authenticateLocalPlayer()
	{
		GameCenterManager.Later(() => { sAuthenticated = true; GameCenterManager.RaisePlayerAuthenticated(); });
	}

	public static bool isPlayerAuthenticated() { return sAuthenticated; }
	/// <summary>
	/// In this stub the identifier and alias are both the operating system's user name once signed
	/// in, and null before; Game Center gives the player's own ID and alias.
	/// </summary>
	public static string playerIdentifier() { return sAuthenticated ? Environment.UserName : null; }
	public static string playerAlias() { return sAuthenticated ? Environment.UserName : null; }

	// The local player has no friends here.
	public static void retrieveFriends(bool loadProfileImages)
	{
		if (sAuthenticated) GameCenterManager.RaisePlayerDataLoaded(new List<GameCenterPlayer>());
		else GameCenterManager.RaiseLoadPlayerDataFailed("no player signed in");
	}

	public static void reportScore(long score, string leaderboardId)
	{
		if (!sAuthenticated) { GameCenterManager.RaiseReportScoreFailed(leaderboardId); return; }
		// The score is stored and sent nowhere in this stub; success is raised at once.
		GameCenterManager.RaiseReportScoreFinished(leaderboardId);
	}

	public static void reportAchievement(string identifier, float percentComplete)
	{
		if (!sAuthenticated) { GameCenterManager.RaiseReportAchievementFailed(identifier); return; }
		float old;
		if (!sAchievements.TryGetValue(identifier, out old) || percentComplete > old) sAchievements[identifier] = percentComplete;
		GameCenterManager.RaiseReportAchievementFinished(identifier);
	}

	public static void resetAchievements()
	{
		sAchievements.Clear();
		Debug.Log("GameCenter: achievements reset");
	}

	// The only load call the game makes: answers with the achievements reported so far.
	public static void retrieveAchievementMetadata()
	{
		if (!sAuthenticated) { GameCenterManager.RaiseLoadAchievementsFailed("no player signed in"); return; }
		List<GameCenterAchievement> list = new List<GameCenterAchievement>();
		foreach (KeyValuePair<string, float> a in sAchievements)
			list.Add(new GameCenterAchievement { identifier = a.Key, percentComplete = a.Value, completed = a.Value >= 100f });
		GameCenterManager.RaiseAchievementsLoaded(list);
	}

	public static void showAchievements() { Debug.Log("GameCenter: show achievements"); }

	public static void showLeaderboardWithTimeScope(GameCenterLeaderboardTimeScope scope)
	{
		Debug.Log("GameCenter: show leaderboards (" + scope + ")");
	}

	public static void showLeaderboardWithTimeScopeAndLeaderboard(GameCenterLeaderboardTimeScope scope, string leaderboardId)
	{
		Debug.Log("GameCenter: show leaderboard " + leaderboardId + " (" + scope + ")");
	}

	public static void issueScoreChallenge(long score, long context, string leaderboardId, string[] playerIds, string message)
	{
		Debug.Log("GameCenter: challenge " + playerIds.Length + " player(s) on " + leaderboardId + " with " + score + ": " + message);
	}
}

// Stand-in for Game Center: the manager whose static events carry the service's answers.
using System;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable CS0067 // events the service can raise but this stand-in never does

/// <summary>
/// The Raise methods fire their event at once. Later instead queues an answer and, on first use,
/// creates a GameObject that survives scene loads and carries this component. Its Update runs the
/// queued answers in the next frame.
/// </summary>
public class GameCenterManager : MonoBehaviour
{
	public static event Action playerAuthenticated;
	public static event Action<string> playerFailedToAuthenticate;
	public static event Action<string> reportScoreFinished;
	public static event Action<string> reportScoreFailed;
	public static event Action<string> reportAchievementFinished;
	public static event Action<string> reportAchievementFailed;
	public static event Action<List<GameCenterPlayer>> playerDataLoaded;
	public static event Action<string> loadPlayerDataFailed;
	public static event Action<GameCenterChallenge> localPlayerDidSelectChallengeEvent;
	public static event Action<GameCenterChallenge> localPlayerDidCompleteChallengeEvent;
	public static event Action<GameCenterChallenge> remotePlayerDidCompleteChallengeEvent;
	public static event Action<List<GameCenterAchievement>> achievementsLoaded;
	public static event Action<string> loadAchievementsFailed;

	internal static void RaisePlayerAuthenticated() { if (playerAuthenticated != null) playerAuthenticated(); }
	internal static void RaiseReportScoreFinished(string id) { if (reportScoreFinished != null) reportScoreFinished(id); }
	internal static void RaiseReportScoreFailed(string id) { if (reportScoreFailed != null) reportScoreFailed(id); }
	internal static void RaiseReportAchievementFinished(string id) { if (reportAchievementFinished != null) reportAchievementFinished(id); }
	internal static void RaiseReportAchievementFailed(string id) { if (reportAchievementFailed != null) reportAchievementFailed(id); }
	internal static void RaisePlayerDataLoaded(List<GameCenterPlayer> p) { if (playerDataLoaded != null) playerDataLoaded(p); }
	internal static void RaiseLoadPlayerDataFailed(string e) { if (loadPlayerDataFailed != null) loadPlayerDataFailed(e); }
	internal static void RaiseAchievementsLoaded(List<GameCenterAchievement> a) { if (achievementsLoaded != null) achievementsLoaded(a); }
	internal static void RaiseLoadAchievementsFailed(string e) { if (loadAchievementsFailed != null) loadAchievementsFailed(e); }

	// Answers that arrive later are run from this component's Update in the next frame.
	static readonly Queue<Action> sPending = new Queue<Action>();
	static GameCenterManager sInstance;

	internal static void Later(Action answer)
	{
		sPending.Enqueue(answer);
		if (sInstance == null)
		{
			GameObject go = new GameObject("GameCenterManager");
			DontDestroyOnLoad(go);
			sInstance = go.AddComponent<GameCenterManager>();
		}
	}

	void Update()
	{
		// The count is taken first, so answers queued while this loop runs wait for the next
		// Update.
		int n = sPending.Count;
		for (int i = 0; i < n; i++) sPending.Dequeue()();
	}
}

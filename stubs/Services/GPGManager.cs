// Stand-in for Play Game Services: the manager whose static events carry the service's answers.
using System;
using System.Collections.Generic;

#pragma warning disable CS0067 // events the service can raise but this stand-in never does

public static class GPGManager
{
	public static event Action<string> authenticationSucceededEvent;
	public static event Action<string> authenticationFailedEvent;
	public static event Action licenseCheckFailedEvent;
	public static event Action<string> profileImageLoadedAtPathEvent;
	public static event Action userSignedOutEvent;
	public static event Action<string> reloadDataForKeyFailedEvent;
	public static event Action<string> reloadDataForKeySucceededEvent;
	public static event Action<string> loadCloudDataForKeyFailedEvent;
	public static event Action<int, string> loadCloudDataForKeySucceededEvent;
	public static event Action<string> updateCloudDataForKeyFailedEvent;
	public static event Action<int, string> updateCloudDataForKeySucceededEvent;
	public static event Action<string> clearCloudDataForKeyFailedEvent;
	public static event Action<string> clearCloudDataForKeySucceededEvent;
	public static event Action<string> deleteCloudDataForKeyFailedEvent;
	public static event Action<string> deleteCloudDataForKeySucceededEvent;
	public static event Action<string, string> unlockAchievementFailedEvent;
	public static event Action<string, bool> unlockAchievementSucceededEvent;
	public static event Action<string, string> incrementAchievementFailedEvent;
	public static event Action<string, bool> incrementAchievementSucceededEvent;
	public static event Action<string, string> revealAchievementFailedEvent;
	public static event Action<string> revealAchievementSucceededEvent;
	public static event Action<string, string> submitScoreFailedEvent;
	public static event Action<string, Dictionary<string, object>> submitScoreSucceededEvent;
	public static event Action<string, string> loadScoresFailedEvent;
	public static event Action<List<GPGScore>> loadScoresSucceededEvent;

	internal static void RaiseAuthenticationSucceeded(string id) { if (authenticationSucceededEvent != null) authenticationSucceededEvent(id); }
	internal static void RaiseLicenseCheckFailed() { if (licenseCheckFailedEvent != null) licenseCheckFailedEvent(); }
	internal static void RaiseUnlockAchievementFailed(string id, string e) { if (unlockAchievementFailedEvent != null) unlockAchievementFailedEvent(id, e); }
	internal static void RaiseUnlockAchievementSucceeded(string id, bool newly) { if (unlockAchievementSucceededEvent != null) unlockAchievementSucceededEvent(id, newly); }
	internal static void RaiseIncrementAchievementFailed(string id, string e) { if (incrementAchievementFailedEvent != null) incrementAchievementFailedEvent(id, e); }
	internal static void RaiseIncrementAchievementSucceeded(string id, bool newly) { if (incrementAchievementSucceededEvent != null) incrementAchievementSucceededEvent(id, newly); }
	internal static void RaiseSubmitScoreFailed(string id, string e) { if (submitScoreFailedEvent != null) submitScoreFailedEvent(id, e); }
	internal static void RaiseSubmitScoreSucceeded(string id, Dictionary<string, object> r) { if (submitScoreSucceededEvent != null) submitScoreSucceededEvent(id, r); }
}

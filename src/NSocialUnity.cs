/*
 * Implements the social layer on Unity's built-in Social API, whose requests take callbacks
 * instead of raising events. Construction starts local-user authentication at once, and
 * ProcessAuthentication marks it finished whether or not it succeeded. Score and achievement
 * reports pass their results to the active player profile. Loaded scores and achievements are only
 * counted in the log, and the status properties read Social.localUser directly.
 */
using UnityEngine;

public class NSocialUnity : NSocial 
{
	public NSocialUnity() {
		UnityEngine.Social.localUser.Authenticate(ProcessAuthentication);
	}
	
	private void ProcessAuthentication (bool bSuccess) {
        Debug.Log("Social::ProcessAuthentication: " + bSuccess);
		
		if (bSuccess) {
            Debug.Log("User: id = " + UnityEngine.Social.localUser.id);
			Debug.Log("User: name = " + UnityEngine.Social.localUser.userName);
            Debug.Log("User: authenticated = " + UnityEngine.Social.localUser.authenticated);
            Debug.Log("User: state = " + UnityEngine.Social.localUser.state);
        }

        // Set on failure too, so "finished" means an answer arrived, not that sign-in succeeded.
        mAuthenticationFinished = true;
		NotifyAuthenticationFinished();
	}

    public override void ResetAll () {
        // Calls the Game Center platform directly, and the empty callback discards the result.
        UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform.ResetAllAchievements (ProcessResetAllAchievements);
    }
	
	private void ProcessResetAllAchievements (bool bSuccess) {
    }

    public override void ShowScoresUI() {
        UnityEngine.Social.ShowLeaderboardUI();
    }

    public override void ReportScore(long score, string boardID) {
        Debug.Log ("Reporting score " + score + " on leaderboard " + boardID);
        UnityEngine.Social.ReportScore(score, boardID, ProcessScoreReported);
    }

    private void ProcessScoreReported (bool bSuccess) {
        Debug.Log (bSuccess ? "Reported score successfully" : "Failed to report score");

        NPlayerProfile profile = NAppProfile.GetInstance().ActivePlayerProfile;
        if (profile != null)
        {
            // Unity's callback carries only the success flag, so no board ID is available and an
            // empty string is passed as the score ID.
            profile.NotifyScoreUploaded(string.Empty, bSuccess);
        }
    }

    public override void LoadScores (string scoreID) {
        UnityEngine.Social.LoadScores(scoreID, ProcessLoadedScores);
    }
	
	private void ProcessLoadedScores (UnityEngine.SocialPlatforms.IScore[] scores) {
		// A null array returns quietly. Otherwise the scores are only counted.
		if (scores == null) return;
        Debug.Log("ProcessLoadedScores:: Got " + scores.Length + " scores");
    }

    public override void ShowAchievementsUI () {
        UnityEngine.Social.ShowAchievementsUI();
    }

    // Unlocking is reporting full progress.
    public override void UnlockAchievement(string achievementID) {
        ReportAchievement(achievementID, 100.0);
    }

    public override void ReportAchievement(string achievementID, double percent) {
        Debug.Log ("Reporting achievement " + achievementID + " at " + percent);
        UnityEngine.SocialPlatforms.IAchievement achievement = UnityEngine.Social.CreateAchievement();
        achievement.id = achievementID;
        achievement.percentCompleted = percent;
        // The progress callback gives only a success flag, so the lambda captures achievementID to
        // pass it along.
        achievement.ReportProgress(bSuccess => ProcessAchievementReported(achievementID, bSuccess));
    }

    private void ProcessAchievementReported (string achievementID, bool bSuccess) {
        Debug.Log (bSuccess ? "Reported achievement successfully" : "Failed to report achievement");

        NPlayerProfile profile = NAppProfile.GetInstance().ActivePlayerProfile;
        if (profile != null)
        {
            NAchievementsProfile achievements = profile.AchievementsProfile;
            if (achievements != null)
            {
                // The ID reported is kept with the answer, so the achievement is marked uploaded.
                achievements.AchievementUploadCallback(achievementID, bSuccess);
            }
        }
    }

    public override void LoadAchievements() {
        UnityEngine.Social.LoadAchievements(ProcessLoadedAchievements);
    }

    private void ProcessLoadedAchievements (UnityEngine.SocialPlatforms.IAchievement[] achievements) {
        if (achievements == null) return;
        Debug.Log("ProcessLoadedAchievements:: Got " + achievements.Length + " achievements");
    }

    //query status
    public override bool UserAuthenticated
    {
        get { return UnityEngine.Social.localUser.authenticated; }
    }

    public override string UserID
    {
        get { return UnityEngine.Social.localUser.id; }
    }

    public override string UserName
    {
		get { return UnityEngine.Social.localUser.userName; }
    }

    public override bool UserIsOffline
    {
        // Only the Offline state counts as offline. Any other UserState reads as not offline.
        get { return (UnityEngine.Social.localUser.state == UnityEngine.SocialPlatforms.UserState.Offline); }
    }
}

/*
 * Base class for platform social services such as leaderboards, achievements and challenges. Every
 * virtual member defaults to a no-op or to an unsupported, unauthenticated, offline answer, so
 * subclasses override only what their platform provides. Only authentication completion is shared:
 * a subclass calls NotifyAuthenticationFinished, which sets the flag and notifies the app profile.
 */
using UnityEngine;

// Base class.  Forces and clarifies an interface for target platforms.
public class NSocial
{
    protected bool mAuthenticationFinished;

    public NSocial()
    {
        mAuthenticationFinished = false;
    }

    public bool AuthenticationFinished { get { return mAuthenticationFinished; } }

    public virtual bool IsPlatformSupported { get { return false; } }
    public virtual void Shutdown() { }

    public virtual void AuthenticateLocalPlayer() { }
    public virtual void ResetAll() { }
    /// <summary>
    /// Sets the flag before calling back, so the profile's callback already sees
    /// AuthenticationFinished as true. If no profile instance exists, only the flag changes.
    /// </summary>
    public void NotifyAuthenticationFinished()
    {
        mAuthenticationFinished = true;
        NAppProfile profile = NAppProfile.GetInstance();
        if (profile != null)
        {
            profile.SocialUserAuthenticationCallback();
        }
    }

    // UI related functions
    public virtual void ShowScoresUI() { }
    public virtual void ShowScoresUILeaderboardID(string boardID) { }
    public virtual void ReportScore(long score, string boardID) { }
    public virtual void LoadScores(string scoreID) { }
    public virtual void IssueScoreChallengeToFriends(long score, string scoreID) { }
    public virtual void ShowAchievementsUI() { }
    public virtual void UnlockAchievement(string achievementID) { }
    public virtual void ReportAchievement(string achievementID, double percent) { }
    public virtual void LoadAchievements() { }

    //Getters
    public virtual bool UserAuthenticated { get { return false; } }
    public virtual string UserID { get { return string.Empty; } }
    public virtual string UserName { get { return string.Empty; } }
    public virtual bool UserIsOffline { get { return true; } }
    public virtual bool ChallengesSupported { get { return false; } }

}

/*
 * Connects the game's social layer to Google Play Game Services on Android. Requests go out
 * through PlayGameServices, and their results come back later as GPGManager events that this class
 * handles. The constructor subscribes every handler and initializes the service, and Shutdown
 * removes the same set, so the two lists must stay in step. Most request methods first check the
 * platform and the sign-in state and do nothing if either fails. Score and achievement results go
 * to the active player profile through ReportScoreFinished and ReportAchievementFinished, and
 * sign-in changes are broadcast as a "SocialUserStatus" message.
 */
using System.Collections.Generic;

    /// <summary>
    /// Social for Prime Google Play Games.
    /// </summary>
    public class NSocialPrimeGP : NSocial
    {
	    public NSocialPrimeGP()
	    {
		    // Off Android nothing is subscribed or initialized, so the instance does nothing
		    // there. Shutdown makes the same test, so it only unsubscribes handlers that were
		    // added.
		    if (IsPlatformSupported)
		    {
				UnityEngine.Debug.Log("NSocialPrimeGP::NSocialPrimeGP()");

                // Cleared before any subscription or init, so no handler can run before the flag
                // has a defined value.
                mAuthenticationFinished = false;

				// GPGManager events are static, so each subscription holds a reference to this
				// instance until Shutdown removes it. A handler added here but left out of
				// Shutdown keeps firing after shutdown.
				GPGManager.authenticationSucceededEvent += authenticationSucceededEvent;
				GPGManager.authenticationFailedEvent += authenticationFailedEvent;
				GPGManager.licenseCheckFailedEvent += licenseCheckFailedEvent;
				GPGManager.profileImageLoadedAtPathEvent += profileImageLoadedAtPathEvent;
				GPGManager.userSignedOutEvent += userSignedOutEvent;
				GPGManager.reloadDataForKeyFailedEvent += reloadDataForKeyFailedEvent;
				GPGManager.reloadDataForKeySucceededEvent += reloadDataForKeySucceededEvent;
				GPGManager.loadCloudDataForKeyFailedEvent += loadCloudDataForKeyFailedEvent;
				GPGManager.loadCloudDataForKeySucceededEvent += loadCloudDataForKeySucceededEvent;
				GPGManager.updateCloudDataForKeyFailedEvent += updateCloudDataForKeyFailedEvent;
				GPGManager.updateCloudDataForKeySucceededEvent += updateCloudDataForKeySucceededEvent;
				GPGManager.clearCloudDataForKeyFailedEvent += clearCloudDataForKeyFailedEvent;
				GPGManager.clearCloudDataForKeySucceededEvent += clearCloudDataForKeySucceededEvent;
				GPGManager.deleteCloudDataForKeyFailedEvent += deleteCloudDataForKeyFailedEvent;
				GPGManager.deleteCloudDataForKeySucceededEvent += deleteCloudDataForKeySucceededEvent;
				GPGManager.unlockAchievementFailedEvent += unlockAchievementFailedEvent;
				GPGManager.unlockAchievementSucceededEvent += unlockAchievementSucceededEvent;
				GPGManager.incrementAchievementFailedEvent += incrementAchievementFailedEvent;
				GPGManager.incrementAchievementSucceededEvent += incrementAchievementSucceededEvent;
				GPGManager.revealAchievementFailedEvent += revealAchievementFailedEvent;
				GPGManager.revealAchievementSucceededEvent += revealAchievementSucceededEvent;
				GPGManager.submitScoreFailedEvent += submitScoreFailedEvent;
				GPGManager.submitScoreSucceededEvent += submitScoreSucceededEvent;
				GPGManager.loadScoresFailedEvent += loadScoresFailedEvent;
				GPGManager.loadScoresSucceededEvent += loadScoresSucceededEvent;

				// Called only after every handler is attached, so results from init and from later
				// requests reach their handlers.
				PlayGameServices.init("YOUR_CLIENT_ID.apps.googleusercontent.com", true, true, true);

				// Achievement toasts are placed at the bottom of the screen.
				PlayGameServices.setAchievementToastSettings(GPGToastPlacement.Bottom, 50);
		    }
	    }

        public override bool IsPlatformSupported
        {
            get { return UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android; }
        }

	    public override void Shutdown()
	    {
		    UnityEngine.Debug.Log("NSocialPrimeGP::Shutdown()");

		    if (IsPlatformSupported)
		    {
				// Mirrors the constructor's list one for one. Removing a delegate that was never
				// added does nothing for C# events.
				GPGManager.authenticationSucceededEvent -= authenticationSucceededEvent;
				GPGManager.authenticationFailedEvent -= authenticationFailedEvent;
				GPGManager.licenseCheckFailedEvent -= licenseCheckFailedEvent;
				GPGManager.profileImageLoadedAtPathEvent -= profileImageLoadedAtPathEvent;
				GPGManager.userSignedOutEvent -= userSignedOutEvent;
				GPGManager.reloadDataForKeyFailedEvent -= reloadDataForKeyFailedEvent;
				GPGManager.reloadDataForKeySucceededEvent -= reloadDataForKeySucceededEvent;
				GPGManager.loadCloudDataForKeyFailedEvent -= loadCloudDataForKeyFailedEvent;
				GPGManager.loadCloudDataForKeySucceededEvent -= loadCloudDataForKeySucceededEvent;
				GPGManager.updateCloudDataForKeyFailedEvent -= updateCloudDataForKeyFailedEvent;
				GPGManager.updateCloudDataForKeySucceededEvent -= updateCloudDataForKeySucceededEvent;
				GPGManager.clearCloudDataForKeyFailedEvent -= clearCloudDataForKeyFailedEvent;
				GPGManager.clearCloudDataForKeySucceededEvent -= clearCloudDataForKeySucceededEvent;
				GPGManager.deleteCloudDataForKeyFailedEvent -= deleteCloudDataForKeyFailedEvent;
				GPGManager.deleteCloudDataForKeySucceededEvent -= deleteCloudDataForKeySucceededEvent;
				GPGManager.unlockAchievementFailedEvent -= unlockAchievementFailedEvent;
				GPGManager.unlockAchievementSucceededEvent -= unlockAchievementSucceededEvent;
				GPGManager.incrementAchievementFailedEvent -= incrementAchievementFailedEvent;
				GPGManager.incrementAchievementSucceededEvent -= incrementAchievementSucceededEvent;
				GPGManager.revealAchievementFailedEvent -= revealAchievementFailedEvent;
				GPGManager.revealAchievementSucceededEvent -= revealAchievementSucceededEvent;
				GPGManager.submitScoreFailedEvent -= submitScoreFailedEvent;
				GPGManager.submitScoreSucceededEvent -= submitScoreSucceededEvent;
				GPGManager.loadScoresFailedEvent -= loadScoresFailedEvent;
				GPGManager.loadScoresSucceededEvent -= loadScoresSucceededEvent;
		    }
	    }

	    public override void AuthenticateLocalPlayer()
	    {
		    // Sign-in runs asynchronously, and its outcome arrives through
		    // authenticationSucceededEvent or authenticationFailedEvent rather than as a return
		    // value.
		    PlayGameServices.authenticate();
	    }

        public override bool UserAuthenticated
        {
            // The platform test short-circuits, so isSignedIn is never called off Android.
            get { return IsPlatformSupported && PlayGameServices.isSignedIn(); }
        }

        public override string UserID
        {
            get {
                GPGPlayerInfo player = PlayGameServices.getLocalPlayerInfo();
                // Returns an empty string rather than null when getLocalPlayerInfo gives no
                // player.
                return (player != null) ? player.playerId : string.Empty;
            }
        }

        public override string UserName
        {
            get
            {
                GPGPlayerInfo player = PlayGameServices.getLocalPlayerInfo();
                // Same fallback as UserID: an empty string when no player info is available.
                return (player != null) ? player.name : string.Empty;
            }
        }

        public override bool UserIsOffline
        {
            get
            {
                // The exact negation of UserAuthenticated, so off Android the user always counts
                // as offline.
                return !IsPlatformSupported || !PlayGameServices.isSignedIn();
            }
        }

        public override void ShowScoresUI()
        {
			if (IsPlatformSupported && PlayGameServices.isSignedIn())
			{
				PlayGameServices.showLeaderboards();
			}
        }

        public override void ShowScoresUILeaderboardID(string boardID)
        {
			if (IsPlatformSupported && PlayGameServices.isSignedIn())
			{
				// Opens the board with the Today time scope, not an all-time view.
				PlayGameServices.showLeaderboard(boardID, GPGLeaderboardTimeScope.Today);
			}
        }

        public override void ReportScore(long score, string boardID)
        {
			if (IsPlatformSupported && PlayGameServices.isSignedIn())
			{
				// Takes the board first and the score second, the reverse of this method's
				// parameters. The result comes back through submitScoreSucceededEvent or
				// submitScoreFailedEvent.
				PlayGameServices.submitScore(boardID, score);
			}
        }

        public override void LoadScores(string scoreID)
        {
			// Logs on every platform and starts no request, so none of this class's methods
			// trigger the subscribed loadScores events.
			UnityEngine.Debug.LogWarning("LoadScores not implemented!");
        }

        /// <summary>
        /// Notify the game that we have finished the request to report the score.
        /// </summary>
        /// <param name="scoreID"></param>
        /// <param name="bSuccess"></param>
        private void ReportScoreFinished(string scoreID, bool bSuccess)
        {
            // Called by both submitScore handlers with the leaderboard ID as scoreID. If there is
            // no active player profile, the result is logged and dropped.
            UnityEngine.Debug.Log("Reported score finished: " + scoreID + ", success:" + bSuccess);

            NPlayerProfile profile = NAppProfile.GetInstance().ActivePlayerProfile;
            if (profile != null)
            {
                profile.NotifyScoreUploaded(scoreID, bSuccess);
            }
        }

        public override void ShowAchievementsUI()
        {
			if (IsPlatformSupported && PlayGameServices.isSignedIn())
			{
				PlayGameServices.showAchievements();
			}
        }

        public override void UnlockAchievement(string achievementID)
        {
			if (IsPlatformSupported && PlayGameServices.isSignedIn())
			{
				// The result arrives through the unlockAchievement events, which feed
				// ReportAchievementFinished.
				PlayGameServices.unlockAchievement(achievementID, true);
			}
        }

        public override void ReportAchievement(string achievementID, double percent)
        {
			if (IsPlatformSupported && PlayGameServices.isSignedIn())
			{
				// The cast truncates toward zero before the value is passed as the increment, so
				// 42.9 becomes 42 and anything below 1 becomes 0.
				PlayGameServices.incrementAchievement(achievementID, (int)percent);
			}
        }

        public override void LoadAchievements()
        {
			// Only logs, and only on Android. On other platforms the call does nothing.
			if (IsPlatformSupported)
			{
				UnityEngine.Debug.LogWarning("LoadAchievements not implemented!");
			}
        }

        /// <summary>
        /// Notify the game that we have finished the request to report the achievement.
        /// </summary>
        /// <param name="achievementID"></param>
        /// <param name="bSuccess"></param>
        private void ReportAchievementFinished(string achievementID, bool bSuccess)
        {
            // Shared by the unlock, increment and reveal handlers, so a successful reveal is also
            // reported as an upload success. A null profile or a null achievements profile drops
            // the result.
            UnityEngine.Debug.Log("ReportAchievementFinished: " + achievementID + ", success: " + bSuccess);

            NPlayerProfile profile = NAppProfile.GetInstance().ActivePlayerProfile;
            if (profile != null)
            {
                NAchievementsProfile achievements = profile.AchievementsProfile;
                if (achievements != null)
                {
                    achievements.AchievementUploadCallback(achievementID, bSuccess);
                }
            }
        }


        #region GPGM Event Handlers

        private void authenticationSucceededEvent(string param)
        {
            UnityEngine.Debug.Log("authenticationSucceededEvent: " + param);
            // Only this handler sets the flag (and tells the app profile), and the failure handler
            // below broadcasts without it.
            NotifyAuthenticationFinished();

            // Success, failure and sign-out all raise this same message with no payload, so
            // listeners must query UserAuthenticated or UserIsOffline to learn the new state.
            Messenger.Broadcast("SocialUserStatus");
        }

        private void authenticationFailedEvent(string error)
        {
            UnityEngine.Debug.Log("authenticationFailedEvent: " + error);

            Messenger.Broadcast("SocialUserStatus");
        }

        private void licenseCheckFailedEvent()
        {
            // Only logs. A failed license check neither changes sign-in state nor notifies anyone
            // here.
            UnityEngine.Debug.Log("licenseCheckFailedEvent");
        }

        private void profileImageLoadedAtPathEvent(string path)
        {
            UnityEngine.Debug.Log("profileImageLoadedAtPathEvent: " + path);
        }

        private void userSignedOutEvent()
        {
            UnityEngine.Debug.Log("userSignedOutEvent");

            Messenger.Broadcast("SocialUserStatus");
        }

        /// <summary>
        /// The reload and cloud-data handlers from here down only log. None of this class's methods
        /// start those requests.
        /// </summary>
        private void reloadDataForKeyFailedEvent(string error)
        {
            UnityEngine.Debug.Log("reloadDataForKeyFailedEvent: " + error);
        }

        private void reloadDataForKeySucceededEvent(string param)
        {
            UnityEngine.Debug.Log("reloadDataForKeySucceededEvent: " + param);
        }

        private void loadCloudDataForKeyFailedEvent(string error)
        {
            UnityEngine.Debug.Log("loadCloudDataForKeyFailedEvent: " + error);
        }

        private void loadCloudDataForKeySucceededEvent(int key, string data)
        {
            UnityEngine.Debug.Log("loadCloudDataForKeySucceededEvent:" + data);
        }

        private void updateCloudDataForKeyFailedEvent(string error)
        {
            UnityEngine.Debug.Log("updateCloudDataForKeyFailedEvent: " + error);
        }

        private void updateCloudDataForKeySucceededEvent(int key, string data)
        {
            UnityEngine.Debug.Log("updateCloudDataForKeySucceededEvent: " + data);
        }

        private void clearCloudDataForKeyFailedEvent(string error)
        {
            UnityEngine.Debug.Log("clearCloudDataForKeyFailedEvent: " + error);
        }

        private void clearCloudDataForKeySucceededEvent(string param)
        {
            UnityEngine.Debug.Log("clearCloudDataForKeySucceededEvent: " + param);
        }

        private void deleteCloudDataForKeyFailedEvent(string error)
        {
            UnityEngine.Debug.Log("deleteCloudDataForKeyFailedEvent: " + error);
        }

        private void deleteCloudDataForKeySucceededEvent(string param)
        {
            UnityEngine.Debug.Log("deleteCloudDataForKeySucceededEvent: " + param);
        }

        private void unlockAchievementFailedEvent(string achievementId, string error)
        {
            UnityEngine.Debug.Log("unlockAchievementFailedEvent. achievementId: " + achievementId + ", error: " + error);
            ReportAchievementFinished(achievementId, false);
        }

        private void unlockAchievementSucceededEvent(string achievementId, bool newlyUnlocked)
        {
            UnityEngine.Debug.Log("unlockAchievementSucceededEvent. achievementId: " + achievementId + ", newlyUnlocked: " + newlyUnlocked);
            // newlyUnlocked is ignored, so unlocking an achievement that was already unlocked
            // still counts as success.
            ReportAchievementFinished(achievementId, true);
        }

        private void incrementAchievementFailedEvent(string achievementId, string error)
        {
            UnityEngine.Debug.Log("incrementAchievementFailedEvent. achievementId: " + achievementId + ", error: " + error);
            ReportAchievementFinished(achievementId, false);
        }

        private void incrementAchievementSucceededEvent(string achievementId, bool newlyUnlocked)
        {
            UnityEngine.Debug.Log("incrementAchievementSucceededEvent. achievementId: " + achievementId + ", newlyUnlocked: " + newlyUnlocked);
            ReportAchievementFinished(achievementId, true);
        }

        private void revealAchievementFailedEvent(string achievementId, string error)
        {
            UnityEngine.Debug.Log("revealAchievementFailedEvent. achievementId: " + achievementId + ", error: " + error);
            ReportAchievementFinished(achievementId, false);
        }

        private void revealAchievementSucceededEvent(string achievementId)
        {
            UnityEngine.Debug.Log("revealAchievementSucceededEvent: " + achievementId);
            ReportAchievementFinished(achievementId, true);
        }

        private void submitScoreFailedEvent(string leaderboardId, string error)
        {
            UnityEngine.Debug.Log("submitScoreFailedEvent. leaderboardId: " + leaderboardId + ", error: " + error);
            ReportScoreFinished(leaderboardId, false);
        }

        private void submitScoreSucceededEvent(string leaderboardId, Dictionary<string, object> scoreReport)
        {
            // scoreReport is not read. Only the leaderboard ID and the success flag are passed on.
            UnityEngine.Debug.Log("submitScoreSucceededEvent");
            ReportScoreFinished(leaderboardId, true);
        }

        private void loadScoresFailedEvent(string leaderboardId, string error)
        {
            UnityEngine.Debug.Log("loadScoresFailedEvent. leaderboardId: " + leaderboardId + ", error: " + error);
        }

        private void loadScoresSucceededEvent(List<GPGScore> scores)
        {
            // The loaded scores are discarded after logging.
            UnityEngine.Debug.Log("loadScoresSucceededEvent");
        }

        #endregion
    }

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game Center implementation of NSocial, active only on the iPhone player. The constructor
/// subscribes to the plugin's static events, and Shutdown must run to remove them again.
/// </summary>
public class NSocialPrime: NSocial
{
	/* GameCenter strategy: use this class (formerly known as PrimeUtils), 
	   and the following resources from http://prime31.com/store/item/97:
			+ /Resources/GameCenterPlugin.bundle
			+ /Plugins/GameCenter/_Scripts/GameCenterBinding.cs
			+ /Plugins/GameCenter/_Scripts/GameCenterManager.cs
			+ /Plugins/GameCenter/_Scripts/GameCenterReceiver.cs
			+ /Plugins/GameCenter/_Scripts/GameCenterModels.cs
			
			- do not include /GameCenter/_Scripts/GameCenterInit.cs

		other notes:
			+ this requires the following manual step: add frameworks to Xcode project:
			     i.e.   * GameKit.framework
			            * iAd.framework
						 * StoreKit.framework
						 
			See for GC SDK setup instructions and how to remove compile errors:
				http://prime31.zendesk.com/entries/21085777-GameCenter-Native-Plugin-iOS-and-Mac-OSX
				http://prime31.zendesk.com/entries/21093023-How-to-Setup-the-xCode-project-for-GameCenter
			
			+ Make sure to call GameCenterBinding.resetAchievements() during the development process, as incorrectly progressing
			  through the achievements will make them impossible to reset back to 0!! (I think)
			  Resetting also seems to work in the iTunes Connect, but use the GC API too just to be safe.
			+ Weird that GC returns 1.0 progress for non-completed achievement.
	
			- I don't use their generic leaderboard functionality: when reporting scores, always do so for a certain
			  leaderboard identifier
	*/
	
	private List<GameCenterPlayer> mFriendsList;
	private List<GameCenterLeaderboard> mLeaderboards;
	private List<GameCenterAchievementMetadata> mAchievementMetadata;
	
	public NSocialPrime() 
	{
		// Handlers are attached only when Game Center is available. Shutdown removes them without
		// that check, which is harmless because removing a handler that was never added does
		// nothing in C#.
		if(IsPlatformSupported && GameCenterBinding.isGameCenterAvailable())
		{			
    	   Debug.Log("Game Center is available. Doing setup.");
			
			// Authentication must be done before score submission, otherwise the later informs that
			// "no player signed in!".
			mAuthenticationFinished = false;
		
			// Listen to all game center events			
			// the local player ---------------------------------------------
	        GameCenterManager.playerAuthenticated += PlayerAuthenticated;
	        GameCenterManager.playerFailedToAuthenticate += PlayerFailedToAuthenticate;
			
			// scores -------------------------------------------------------
	        GameCenterManager.reportScoreFinished += ReportScoreFinished;
	        GameCenterManager.reportScoreFailed += ReportScoreFailed;
			
			// achievements -------------------------------------------------
			GameCenterManager.reportAchievementFinished += ReportAchievementFinished;
			GameCenterManager.reportAchievementFailed += ReportAchievementFailed;
			GameCenterManager.playerDataLoaded += PlayerDataLoaded;
        	GameCenterManager.loadPlayerDataFailed += PlayerDataFailed;
			
			// challenges ---------------------------------------------------
	        GameCenterManager.localPlayerDidSelectChallengeEvent += PlayerSelectedChallenge;
			GameCenterManager.localPlayerDidCompleteChallengeEvent += PlayerCompletedChallenge;
			GameCenterManager.remotePlayerDidCompleteChallengeEvent += RemotePlayerCompletedChallenge;
		
			// Finally reload the achievement state, as the API doesn't trigger callbacks when achievements are
			// completed (our client API does). 
			GameCenterManager.achievementsLoaded += AchievementsLoaded;	
			GameCenterManager.loadAchievementsFailed += LoadAchievementsFailed;	
			
            // Authentication starts only after every handler is attached, so the
            // playerAuthenticated or playerFailedToAuthenticate event cannot be missed.
            AuthenticateLocalPlayer();
		}	
	}
	
	
	// ---------------------------------------------
	
	public override bool IsPlatformSupported
	{ 
		get 
		{
			return Application.platform == RuntimePlatform.IPhonePlayer;
		}
	}
	
	// ---------------------------------------------
	
	public override void Shutdown()
	{
		Debug.Log("NSocialPrimce::Shutdown()");
		if (IsPlatformSupported)
		{
			// Un-register for all events
	        GameCenterManager.playerAuthenticated -= PlayerAuthenticated;
	        GameCenterManager.playerFailedToAuthenticate -= PlayerFailedToAuthenticate;
			
	        GameCenterManager.reportScoreFinished -= ReportScoreFinished;
	        GameCenterManager.reportScoreFailed -= ReportScoreFailed;
			
			GameCenterManager.reportAchievementFinished -= ReportAchievementFinished;
			GameCenterManager.reportAchievementFailed -= ReportAchievementFailed;
			GameCenterManager.playerDataLoaded -= PlayerDataLoaded;
        	GameCenterManager.loadPlayerDataFailed -= PlayerDataFailed;
			
	        GameCenterManager.localPlayerDidSelectChallengeEvent -= PlayerSelectedChallenge;
			GameCenterManager.localPlayerDidCompleteChallengeEvent -= PlayerCompletedChallenge;
			GameCenterManager.remotePlayerDidCompleteChallengeEvent -= RemotePlayerCompletedChallenge;
			
			GameCenterManager.achievementsLoaded -= AchievementsLoaded;	
			GameCenterManager.loadAchievementsFailed -= LoadAchievementsFailed;	
		}
	}
	
	// ---------------------------------------------
	
	public override void AuthenticateLocalPlayer()
	{
		// If the player is already authenticated, nothing is called, so PlayerAuthenticated does
		// not fire again and the friends list is not reloaded.
		if (IsPlatformSupported && GameCenterBinding.isGameCenterAvailable() && !GameCenterBinding.isPlayerAuthenticated()) 
		{
			// Call API
			GameCenterBinding.authenticateLocalPlayer();
	      }
	}

	// GameCenter FUNCTIONS ------------

	private void PlayerAuthenticated()
	{
      Debug.Log("NSocialPrime::PlayerAuthenticated");
      Debug.Log("User: id = " + GameCenterBinding.playerIdentifier() );
      Debug.Log("User: name = " + GameCenterBinding.playerAlias() );
		
		if ( IsPlatformSupported )
		{
			// load the authenticated user's friends list (not blocking)
			GameCenterBinding.retrieveFriends(false);
		}
		
		// Notify observers that auth has finished
		NotifyAuthenticationFinished();
	}
	
	private void PlayerFailedToAuthenticate(string reason)
	{
      Debug.Log("NSocialPrime::PlayerFailedToAuthenticate: " + reason);
		// Failure also counts as finished, so anything waiting on authentication is released
		// either way. Callers must read UserAuthenticated to learn the outcome.
		NotifyAuthenticationFinished();
	}
	
	private void PlayerDataLoaded( List<GameCenterPlayer> playerList )
	{
		Debug.Log("NSocialPrime::PlayerDataLoaded: " + playerList);
		mFriendsList = playerList;
	}
	
	private void PlayerDataFailed( string error )
	{
		Debug.Log("NSocialPrime::PlayerDataFailed: " + error);
		// The list is set to null rather than empty, so challenges are skipped entirely after a
		// failed load.
		mFriendsList = null;
	}
	
	public override void ResetAll() 
	{
		GameCenterBinding.resetAchievements();
	}

	/* SCORES USER INTERFACE (i.e. LEADERBOARDS) ------------------------------- */

	public override void ShowScoresUI()
	{
        if ( IsPlatformSupported && GameCenterBinding.isGameCenterAvailable() )
        {
            // Both leaderboard screens open on the daily time scope.
            GameCenterBinding.showLeaderboardWithTimeScope( GameCenterLeaderboardTimeScope.Today );
        }
	}

	public override void ShowScoresUILeaderboardID(string boardID)
	{
        if (IsPlatformSupported && GameCenterBinding.isGameCenterAvailable())
        {
            GameCenterBinding.showLeaderboardWithTimeScopeAndLeaderboard(GameCenterLeaderboardTimeScope.Today, boardID);
        }
	}
	
	
	/* SCORES UTILS           --------------------------------------- */

	
	public override void ReportScore(long score, string boardID)
	{
       if ( IsPlatformSupported && GameCenterBinding.isGameCenterAvailable() )
		{
	          GameCenterBinding.reportScore(score, boardID);
		}
	}
	
	public override void LoadScores(string scoreID)
	{
		Debug.LogWarning("LoadScores not implemented!");
	}
	
	public override void IssueScoreChallengeToFriends(long score, string scoreID)
	{
		// An empty friends list is not filtered out; an empty ID array is still passed to the
		// plugin.
		if ( IsPlatformSupported && GameCenterBinding.isGameCenterAvailable() && mFriendsList != null)
		{
			int nPlayers 				= mFriendsList.Count;
			List<string> lstPlayerIDs 	= new List<string>();
			for ( int p = 0; p < nPlayers; p++ )
				lstPlayerIDs.Add( mFriendsList[p].playerId );
	
	        // Every loaded friend is challenged with the same fixed message.
	        GameCenterBinding.issueScoreChallenge (score, 0, scoreID, lstPlayerIDs.ToArray(), "Beat my score!");			
		}
	}
	
	// GameCenter FUNCTIONS ------------

	private void ReportScoreFinished(string msg)
	{
      Debug.Log("Reported score successfully: " + msg);
		// Upload results are forwarded only to the profile active when the callback fires. If
		// there is none, the result is lost.
		NPlayerProfile profile = NAppProfile.GetInstance().ActivePlayerProfile;
		if (profile != null)
			profile.NotifyScoreUploaded(msg, true);
	}

	private void ReportScoreFailed(string msg)
	{
      Debug.Log("Reported score failed: " + msg);
		NPlayerProfile profile = NAppProfile.GetInstance().ActivePlayerProfile;
		if (profile != null)
			profile.NotifyScoreUploaded(msg, false);
	}


	
	/* ACHIEVEMENTS USER INTERFACE   --------------------------------------- */

	public override void ShowAchievementsUI()
	{
	    if ( IsPlatformSupported && GameCenterBinding.isGameCenterAvailable() )
		{
	        GameCenterBinding.showAchievements();
		}
	}
	
	
	/* ACHIEVEMENTS UTILS --------------------------------------- */
	
	public override void UnlockAchievement(string achievementID)
	{
	    if ( IsPlatformSupported && GameCenterBinding.isGameCenterAvailable() )
		{
	        // 100 here means fully complete, so percentages are on a 0 to 100 scale, not 0 to 1.
	        GameCenterBinding.reportAchievement (achievementID, 100f);
		}
	}
	
	public override void ReportAchievement(string achievementID, double percent)
	{
	    if ( IsPlatformSupported && GameCenterBinding.isGameCenterAvailable() )
		{
	        // The double is narrowed to float, the type the plugin takes.
	        GameCenterBinding.reportAchievement (achievementID, (float)percent);
		}
	}
	
	public override void LoadAchievements()
	{
		if ( IsPlatformSupported )
		{
        	GameCenterBinding.retrieveAchievementMetadata();
        }
	}
		
	// GameCenter FUNCTIONS ------------
	
	private void ReportAchievementFinished(string msg)
	{
		Debug.Log("ReportAchievementFinished: " + msg);
		NPlayerProfile profile = NAppProfile.GetInstance().ActivePlayerProfile;
		if (profile == null) 
			return;
		NAchievementsProfile achievementsProfile = profile.AchievementsProfile;
		if (achievementsProfile != null)
			achievementsProfile.AchievementUploadCallback(msg, true);
	}
	
	private void ReportAchievementFailed(string msg)
	{
		Debug.Log("ReportAchievementFailed: " + msg);
		NPlayerProfile profile = NAppProfile.GetInstance().ActivePlayerProfile;
		if (profile == null) 
			return;
		NAchievementsProfile achievementsProfile = profile.AchievementsProfile;
		if (achievementsProfile != null)
			achievementsProfile.AchievementUploadCallback(msg, false);
	}
	
	/// <summary>
	/// A failed load is ignored, so no achievements are restored from the service.
	/// </summary>
	private void LoadAchievementsFailed( string msg )
	{
	}
	
	/// <summary>
	/// Copies achievements the game service reports as completed into the active player's profile.
	/// If no player profile is active, the whole list is dropped.
	/// </summary>
	private void AchievementsLoaded( List<GameCenterAchievement> achievements )
	{
		NPlayerProfile profile = NAppProfile.GetInstance().ActivePlayerProfile;
		if (profile == null) 
			return;
		NAchievementsProfile achievementsProfile = profile.AchievementsProfile;
		if (achievementsProfile == null)
			return;
		
		// Notify client that these achievements were completed.
		int nAchievements = achievements.Count;
	    for( int a = 0; a < nAchievements; a++ )
	    {
	    	GameCenterAchievement achievement = achievements[a];
	    	// Only completed achievements are restored. Partly done ones are skipped, and nothing
	    	// already marked in the profile is ever cleared here.
	    	if (achievement.completed)
	    	{
				// identifier is probably an encoded string w/ full achievement path; parse
				// and re-encode unless change can be made GameCenterAchievements, altho
				// very bizzare with the '.' separators.  I don't get why game center doesn't
				// store the identifiers with slashes, as the event callback and the DB
				// records it fine.  But this way it works with no change needed for the
				// AchievementsProfile.
				int finalDot = achievement.identifier.LastIndexOf(".");
				// For an identifier such as "grp.sub.win" the name becomes "win", the part after
				// the final dot. An identifier with no dot is
				// passed through whole.
				string achievementName = achievement.identifier;
				if (finalDot >= 0)
					achievementName = achievementName.Substring(finalDot + 1);

				Debug.Log("Achievement: marking as complete from GC: id=" + achievementName);
				achievementsProfile.MarkAsAchieved(achievementName, false, false);
	    	}

		}   // iter each achievement
	} // AchievementsLoaded
	
	
	
	/* CHALLENGES UTILS --------------------------------------- */
	
	private void PlayerSelectedChallenge( GameCenterChallenge challenge )
	{
		Debug.Log("PlayerSelectedChallenge: " + challenge.ToString());
	}
	private void PlayerCompletedChallenge( GameCenterChallenge challenge )
	{
		Debug.Log("PlayerCompletedChallenge: " + challenge.ToString());
	}
	private void RemotePlayerCompletedChallenge( GameCenterChallenge challenge )
	{
		Debug.Log("RemotePlayerCompletedChallenge: " + challenge.ToString());
	}
	
	
	// User -------------
	
	public override bool UserAuthenticated
	{ get { return IsPlatformSupported && GameCenterBinding.isPlayerAuthenticated(); } }
	
	public override string UserID
	{ get { return GameCenterBinding.playerIdentifier(); } }
	
	public override string UserName
	{ get { return GameCenterBinding.playerAlias(); } }
	
	/// <summary>
	/// Any platform other than iPhone also counts as offline.
	/// </summary>
	public override bool UserIsOffline
	{ get { return !IsPlatformSupported || !GameCenterBinding.isGameCenterAvailable(); } }
		
	public override bool ChallengesSupported
	{
		get
		{
			// Challenges additionally need OS major version 6 or later.
			return IsPlatformSupported && ( NAppProfile.GetInstance().Platform.OSMajorVersion >= 6 );
		}
	}


}

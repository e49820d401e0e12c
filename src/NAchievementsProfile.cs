/*
 * Keeps a fixed set of achievements keyed by internal id, plus freighter and laser kill counters,
 * and stores both in a profile table under "ACHVMT_" keys. Game events such as OnPlayStage,
 * OnCompleteStage and the two kill updaters test their conditions and call MarkAsAchieved.
 * MarkAsAchieved sets the achieved flag once, can flag the entry for upload and send the unlock to
 * the active social service, and can show a popup. An entry stays flagged until
 * AchievementUploadCallback reports success for its social id, and UploadPendingAchievements
 * resends all flagged entries. LoadAll only updates entries the constructor created, so it must
 * run after construction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; 

public class NAchievementsProfile
{	
	/// <summary>
	/// These marks are used by the kill checks and also written into description text when the
	/// constructor runs, so changing them later leaves existing descriptions showing the old
	/// numbers.
	/// </summary>
	public static int FreighterKillMark = 100;
	public static int LaserKillMark = 1000;
	public static int TotalEnerjulesCollection = 100000;
	public static int SingleEnerjulesColection = 10000;
	public static int SurvivalTimeMinutes = 10;
	public static int SurvivalClub = 100000;

	public class NAchievement
	{
		/// <summary>
		/// mID is both the dictionary key and the suffix of the saved keys; mSocialID is what gets
		/// sent to the social service and matched in the upload callback.
		/// </summary>
		public string mID;
		public int mPoints;
		public string mMenuName;
		public string mMenuDescription;
		
		public bool mAchieved;
		/// <summary>
		/// Set when an unlock is sent and cleared only by a successful callback; it is saved, so a
		/// pending unlock survives a restart.
		/// </summary>
		public bool mRequiresUpload;
		public string mSocialID;
		public NAchievement(string id, int points, string menuName, string menuDescription, string socialID)
		{
			this.mID = id;
			this.mPoints = points;			
			this.mMenuName = menuName;
			this.mMenuDescription = menuDescription;
			this.mAchieved = false;
			this.mRequiresUpload = false;			
			this.mSocialID = socialID;
		}
	};

	/// <summary>
	/// Keyed by internal id; the same id must be used in MarkAsAchieved calls and in each stage's
	/// mAchievementName.
	/// </summary>
	Dictionary<string, NAchievement> mAchievements;
	
	/// <summary>
	/// Running totals that are saved and loaded with the flags and compared against the static
	/// marks.
	/// </summary>
	int mNumFreighterKills;
	int mNumLaserKills;
	
	// Ensure that achievements are instantiated in same way across profiles.
	public NAchievementsProfile()
	{
		mAchievements = new Dictionary<string, NAchievement>();
		// Row order is internal id, social id, points, menu name, description, which is not the
		// order the NAchievement constructor takes.
		AddAchievement("completeStage1", "ACHIEVEMENT_ID_01", 20, "Complete Stage 1", "Complete Stage 1 on any difficulty.");
		AddAchievement("completeStage2", "ACHIEVEMENT_ID_02", 20, "Complete Stage 2", "Complete Stage 2 on any difficulty.");
		AddAchievement("completeStage3", "ACHIEVEMENT_ID_03", 20, "Complete Stage 3", "Complete Stage 3 on any difficulty.");
		AddAchievement("completeStage4", "ACHIEVEMENT_ID_04", 20, "Complete Stage 4", "Complete Stage 4 on any difficulty.");
		AddAchievement("completeStage5", "ACHIEVEMENT_ID_05", 20, "Complete Stage 5", "Complete Stage 5 on any difficulty.");
		AddAchievement("maximumOwnage", "ACHIEVEMENT_ID_06", 50, "Maximum Ownage", "Achieve 100% kills on Stages 1 to 5 on any difficulty.");
		AddAchievement("jamn", "ACHIEVEMENT_ID_07", 50, "Jam'n", "Have 3 weapons and 2 modules in inventory.");
		AddAchievement("maximumDamage", "ACHIEVEMENT_ID_08", 50, "Maximum Damage", "Fully upgrade a weapon.");
		AddAchievement("miles", "ACHIEVEMENT_ID_09", 50, "J.A.M. Miles", "Accumulate 60 minutes of flight time.");
		// Numbers are joined in at construction, e.g. "Collect 10000 Enerjules in a single
		// mission." with the current mark.
		AddAchievement("riskyBusiness", "ACHIEVEMENT_ID_10", 20, "Risky Business", "Collect " + SingleEnerjulesColection.ToString() + " Enerjules in a single mission." );
		AddAchievement("deckedOut", "ACHIEVEMENT_ID_11", 20, "Decked Out", "Play a stage with 2 modules equipped.");
		AddAchievement("freighterHater", "ACHIEVEMENT_ID_12", 30, "Freighter Hater", "Destroy " + FreighterKillMark + " Freighters.");
		AddAchievement("shockTherapy", "ACHIEVEMENT_ID_13", 20, "Shock Therapy", "Destroy 10 enemies with a single Shockwave.");
		AddAchievement("pewPew", "ACHIEVEMENT_ID_14", 20, "Pew Pew", "Kill " + LaserKillMark + " enemies with the Laser.");
		AddAchievement("looksKill", "ACHIEVEMENT_ID_15", 20, "Looks Could Kill", "Play a stage with a custom paint job.");
		AddAchievement("juicedUp", "ACHIEVEMENT_ID_16", 20, "Juiced Up", "Collect " + TotalEnerjulesCollection.ToString() + " Enerjules in total in game.");
		AddAchievement("braggingRights", "ACHIEVEMENT_ID_17", 100, "Bragging Rights", "Complete Stages 1 to 5 on Hard.");
		AddAchievement("jetHero", "ACHIEVEMENT_ID_18", 100, "Jet Hero", "Complete Stages 1 to 5 on Insane with 100% kills.");
		AddAchievement("surviveTime", "ACHIEVEMENT_ID_19", 100, "Sole Survivor", "Last at least " + SurvivalTimeMinutes + " minutes in Survival.");
		AddAchievement("hundredClub", "ACHIEVEMENT_ID_20", 50, "100K Club", "Earn " + SurvivalClub + " points in Survival in a single run." );	
	}
	
	/// <summary>
	/// The current in-memory values are the defaults, so keys missing from a fresh table leave
	/// flags false and counters zero.
	/// </summary>
	public void LoadAll(NProfileTable profileTable)
	{
		string idPrefix = "ACHVMT_";
		foreach(KeyValuePair<string, NAchievement> achievement in mAchievements)
		{		
			achievement.Value.mAchieved = profileTable.GetBool(idPrefix + achievement.Value.mID, achievement.Value.mAchieved);
			// The prefix already ends in an underscore, so this key has a double one, e.g.
			// "ACHVMT__rup_jamn".
			achievement.Value.mRequiresUpload = profileTable.GetBool(idPrefix + "_rup_" + achievement.Value.mID, achievement.Value.mRequiresUpload);
		}		
		// Reads the key "ACHVMT_TRK_FRGTKILLS".
		mNumFreighterKills = profileTable.GetInt(idPrefix + "TRK_" + "FRGTKILLS", mNumFreighterKills);
		mNumLaserKills = profileTable.GetInt(idPrefix + "TRK_" + "LSRKILLS", mNumLaserKills);
	}
	
	/// <summary>
	/// Writes exactly the keys LoadAll reads; renaming a key on only one side loses saved progress.
	/// </summary>
	public void SaveAll(NProfileTable profileTable)
	{
		string idPrefix = "ACHVMT_";
		foreach(KeyValuePair<string, NAchievement> achievement in mAchievements)
		{		
			profileTable.SetBool(idPrefix + achievement.Value.mID, achievement.Value.mAchieved);
			profileTable.SetBool(idPrefix + "_rup_" + achievement.Value.mID, achievement.Value.mRequiresUpload);
		}		
		profileTable.SetInt(idPrefix + "TRK_" + "FRGTKILLS", mNumFreighterKills);
		profileTable.SetInt(idPrefix + "TRK_" + "LSRKILLS", mNumLaserKills);
	}
	
	private void AddAchievement(string id, string socialID, int points, string menuName, string menuDescription)
	{
		// Assigning through the indexer means a duplicate id replaces the earlier entry instead of
		// throwing.
		mAchievements[id] = new NAchievement(id, points, menuName, menuDescription, socialID);
	}
	
	/// <summary>
	/// Returns null for an unknown id, and OnCompleteStage uses its ids' results directly, so those
	/// ids must stay registered.
	/// </summary>
	public NAchievement GetAchievementByID(string id)
	{
		if(mAchievements.ContainsKey(id))
		{
			return mAchievements[id];
		}
		return null;
	}
	
	/// <summary>
	/// Lets foreach run over the profile itself, as the upload methods do.
	/// </summary>
	public IEnumerator<KeyValuePair<string, NAchievement>> GetEnumerator()
	{
		return mAchievements.GetEnumerator();		
	}
	
	public int NumberOfAchievements
	{
		get { return mAchievements.Count; }
	}
	
	public void MarkAsAchieved(string id, bool bDisplayMenu, bool bUpload)
	{
		NAchievement achievement = GetAchievementByID(id);
		// Unknown or already achieved ids do nothing, so calling this repeatedly sends only one
		// upload and shows only one popup per unlock.
		if(achievement!=null && !achievement.mAchieved)
		{	
			achievement.mAchieved = true;
			if(bUpload)
			{
				// The flag is set before sending so the unlock can be retried if no successful
				// callback arrives.
				achievement.mRequiresUpload = true;
				UploadAchievement(achievement);
			}
			if(bDisplayMenu)
			{
				NAppProfile profile = NAppProfile.GetInstance();
				NSocial social = NAppProfile.GetInstance().ActiveSocial;
				// The popup is skipped only when the leaderboard platform is Google Play and a
				// signed-in social user exists.
				if(NAppProfile.GetInstance().Platform.LEADERBOARD != NPlatform.NLEADERBOARD.NLEADERBOARD_GOOGLEPLAY || social == null || !social.UserAuthenticated)
				{
					// The in-game HUD takes precedence over the menu; if neither exists, no popup
					// appears but the achievement still stays achieved.
					if(GameDirector.GetInstance() != null)
					{
						GameDirector.GetInstance().NHUD.ShowAchievementPopup(achievement);
					}
					else if(NMenuManager.GetInstance() != null)
					{
						NMenuManager.GetInstance().ShowAchievementPopup(achievement);
					}
				}
			}
		}
	}
	
		
	public void OnPlayStage(NPlayerProfile playerProfile)
	{
		NInventoryVehicleProfile vehicleProfile = playerProfile.ActiveVehicleProfile;
		
		// Module slots are numbered 1 to 3; any two of them filled earn it.
		if((vehicleProfile.GetEquippedModuleAt(1)!=null ? 1 : 0)
		+ (vehicleProfile.GetEquippedModuleAt(2)!=null ? 1 : 0)
		+ (vehicleProfile.GetEquippedModuleAt(3)!=null ? 1 : 0) >= 2)
		{
			MarkAsAchieved("deckedOut", true, true);
		}
		// Any skin other than the two standard ones counts as custom.
		if(vehicleProfile.EquippedSkin.ItemInfo.UniqueName != NInventoryManager.NITEM_SKIN_JET_STANDARD &&
		   vehicleProfile.EquippedSkin.ItemInfo.UniqueName != NInventoryManager.NITEM_SKIN_HELI_STANDARD)
		{
			MarkAsAchieved("looksKill", true, true);
		}		
	}
	
	public void OnCompleteStage(NPlayerProfile playerProfile, NStagePlayerProfile stagePlayerProfile, NStageDifficultyProfile diffProfile)
	{		
		// Awards the finished stage's own achievement; if mAchievementName is not a registered id,
		// nothing happens.
		MarkAsAchieved(stagePlayerProfile.StageProfile.mAchievementName, true, true);
				

		// Maximum Ownage
		NStagePlayerProfile stage1PlayerProfile = playerProfile.GetStagePlayerProfile(NStageProfile.NStageIndex.NSTAGE1);
		// Difficulty indices 1, 2 and 3 are named Easy, Normal and Hard here.
		NStageDifficultyProfile stage1EasyDiffProfile = stage1PlayerProfile.GetStageDifficulty(1);
		NStageDifficultyProfile stage1NormalDiffProfile = stage1PlayerProfile.GetStageDifficulty(2);
		NStageDifficultyProfile stage1HardDiffProfile = stage1PlayerProfile.GetStageDifficulty(3);
		NStagePlayerProfile stage2PlayerProfile = playerProfile.GetStagePlayerProfile(NStageProfile.NStageIndex.NSTAGE2);
		NStageDifficultyProfile stage2EasyDiffProfile = stage2PlayerProfile.GetStageDifficulty(1);
		NStageDifficultyProfile stage2NormalDiffProfile = stage2PlayerProfile.GetStageDifficulty(2);
		NStageDifficultyProfile stage2HardDiffProfile = stage2PlayerProfile.GetStageDifficulty(3);
		NStagePlayerProfile stage3PlayerProfile = playerProfile.GetStagePlayerProfile(NStageProfile.NStageIndex.NSTAGE3);
		NStageDifficultyProfile stage3EasyDiffProfile = stage3PlayerProfile.GetStageDifficulty(1);
		NStageDifficultyProfile stage3NormalDiffProfile = stage3PlayerProfile.GetStageDifficulty(2);
		NStageDifficultyProfile stage3HardDiffProfile = stage3PlayerProfile.GetStageDifficulty(3);
		NStagePlayerProfile stage4PlayerProfile = playerProfile.GetStagePlayerProfile(NStageProfile.NStageIndex.NSTAGE4);
		NStageDifficultyProfile stage4EasyDiffProfile = stage4PlayerProfile.GetStageDifficulty(1);
		NStageDifficultyProfile stage4NormalDiffProfile = stage4PlayerProfile.GetStageDifficulty(2);
		NStageDifficultyProfile stage4HardDiffProfile = stage4PlayerProfile.GetStageDifficulty(3);
		NStagePlayerProfile stage5PlayerProfile = playerProfile.GetStagePlayerProfile(NStageProfile.NStageIndex.NSTAGE5);
		NStageDifficultyProfile stage5EasyDiffProfile = stage5PlayerProfile.GetStageDifficulty(1);
		NStageDifficultyProfile stage5NormalDiffProfile = stage5PlayerProfile.GetStageDifficulty(2);
		NStageDifficultyProfile stage5HardDiffProfile = stage5PlayerProfile.GetStageDifficulty(3);
		if(!GetAchievementByID("maximumOwnage").mAchieved)
		{
			// The nested ifs require every stage to pass, while any one difficulty can pass a
			// stage; e.g. stage 1 at 100% on Easy and stages 2 to 5 at 100% on Hard qualifies.
			if (stage1EasyDiffProfile.mPercentKills >= 100 || stage1NormalDiffProfile.mPercentKills >= 100 || stage1HardDiffProfile.mPercentKills >= 100)
			if (stage2EasyDiffProfile.mPercentKills >= 100 || stage2NormalDiffProfile.mPercentKills >= 100 || stage2HardDiffProfile.mPercentKills >= 100)
			if (stage3EasyDiffProfile.mPercentKills >= 100 || stage3NormalDiffProfile.mPercentKills >= 100 || stage3HardDiffProfile.mPercentKills >= 100)
			if (stage4EasyDiffProfile.mPercentKills >= 100 || stage4NormalDiffProfile.mPercentKills >= 100 || stage4HardDiffProfile.mPercentKills >= 100)
			if (stage5EasyDiffProfile.mPercentKills >= 100 || stage5NormalDiffProfile.mPercentKills >= 100 || stage5HardDiffProfile.mPercentKills >= 100)
			{
				MarkAsAchieved("maximumOwnage",true,true);
			}
		}
		
		// Check Bragging Rights
		if(!GetAchievementByID("braggingRights").mAchieved)
		{
			// Needs Completed status on difficulty index 2 for all five stages.
			if(stage1NormalDiffProfile.mStageStatus == NStageDifficultyProfile.StageStatus.STAGE_STATUS_COMPLETED &&
				stage2NormalDiffProfile.mStageStatus == NStageDifficultyProfile.StageStatus.STAGE_STATUS_COMPLETED &&
				stage3NormalDiffProfile.mStageStatus == NStageDifficultyProfile.StageStatus.STAGE_STATUS_COMPLETED &&
				stage4NormalDiffProfile.mStageStatus == NStageDifficultyProfile.StageStatus.STAGE_STATUS_COMPLETED &&
				stage5NormalDiffProfile.mStageStatus == NStageDifficultyProfile.StageStatus.STAGE_STATUS_COMPLETED)
			{
				MarkAsAchieved("braggingRights",true,true);
			}
		}
		
		// Check Jet Hero
		if(!GetAchievementByID("jetHero").mAchieved)
		{
			// For each stage, completion and at least 100% kills must both be on difficulty index
			// 3.
			if(stage1HardDiffProfile.mStageStatus == NStageDifficultyProfile.StageStatus.STAGE_STATUS_COMPLETED
				&& stage1HardDiffProfile.mPercentKills >= 100 &&
				stage2HardDiffProfile.mStageStatus == NStageDifficultyProfile.StageStatus.STAGE_STATUS_COMPLETED
				&& stage2HardDiffProfile.mPercentKills >= 100 &&
				stage3HardDiffProfile.mStageStatus == NStageDifficultyProfile.StageStatus.STAGE_STATUS_COMPLETED
				&& stage3HardDiffProfile.mPercentKills >= 100 &&
				stage4HardDiffProfile.mStageStatus == NStageDifficultyProfile.StageStatus.STAGE_STATUS_COMPLETED
				&& stage4HardDiffProfile.mPercentKills >= 100 &&
				stage5HardDiffProfile.mStageStatus == NStageDifficultyProfile.StageStatus.STAGE_STATUS_COMPLETED
				&& stage5HardDiffProfile.mPercentKills >= 100)
			{
				MarkAsAchieved("jetHero",true,true);
			}
		}
	}
	
	/// <summary>
	/// Awards the achievement only on the call that crosses the mark: from 98 with increment 5, 98
	/// &lt; 100 and 103 &gt;= 100, so it triggers; a later call from 103 does not. The count keeps
	/// growing past the mark.
	/// </summary>
	public void UpdateFreigherKills(int increment)
	{		
		if(mNumFreighterKills < FreighterKillMark && mNumFreighterKills+increment >= FreighterKillMark)
		{
			MarkAsAchieved("freighterHater",true,true);
		}
		mNumFreighterKills+=increment;
	}
	
	public void UpdateLaserKills(int increment)
	{
		// Same rule as freighters, against LaserKillMark.
		if(mNumLaserKills < LaserKillMark && mNumLaserKills+increment >= LaserKillMark)
		{
			MarkAsAchieved("pewPew",true,true);
		}
		mNumLaserKills+=increment;
	}
	
	public void UploadPendingAchievements()
	{	
		// Resends every entry still flagged, whether or not its earlier attempt failed.
		foreach(KeyValuePair<string, NAchievement> achievementkvp in this)
		{
			NAchievement achievement = achievementkvp.Value;
			if(achievement.mRequiresUpload)
			{
				UploadAchievement(achievement);
			}
		}	
	}
	
	public void UploadAchievement(NAchievement achievement)
	{
		NSocial social = NAppProfile.GetInstance().ActiveSocial;
		// Sends the unlock only when the user is signed in; otherwise the upload flag stays set
		// for a later retry.
		if(social.UserAuthenticated)
		{	
			social.UnlockAchievement(achievement.mSocialID);
		}
	}
	
	public void AchievementUploadCallback( string msg, bool bSuccess )
	{
		string appIDPrefix = NAppProfile.GetInstance().Platform.AppIDPrefix;		
		foreach(KeyValuePair<string, NAchievement> achievementkvp in this)
		{
			NAchievement achievement = achievementkvp.Value;			
			// msg is matched against the social id, and only entries still pending change: success
			// clears the flag, failure keeps it.
			if(achievement.mSocialID == msg && achievement.mRequiresUpload)
			{
				achievement.mRequiresUpload = !bSuccess;				
			}
		}
	}
}

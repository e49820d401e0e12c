/*
 * Holds a static table of six stage records, each pairing a stage index and play mode with its
 * menu label, scene file name, credit cost, localized description, achievement key and leaderboard
 * key. DoInitialStageSetup builds the table once. The static lookups then scan it in order to
 * translate between indices, file names and profiles, with the main menu handled as a fixed name
 * outside the table. DoInitialStageSetup must run before any lookup, because each lookup reads the
 * array's Length.
 */
using UnityEngine;

public class NStageProfile {
	/// <summary>
	/// Values run NSTAGE_START=0, NSTAGE_MAINMENU=1, NSTAGE_LOADING=2, then NSTAGE1=3 through
	/// NSTAGE6=8, so a stage's enum value is not its slot in the profile array; lookups match on
	/// StageIndex instead.
	/// </summary>
	public enum NStageIndex {
		NSTAGE_NONE = -1,
		
		NSTAGE_START = 0,
		
		NSTAGE_MAINMENU,
		NSTAGE_LOADING,
		
		NSTAGE1,
		NSTAGE2,
		NSTAGE3,
		NSTAGE4,
		NSTAGE5,
		NSTAGE6
	}
	
	public enum NStageMode {
		NSTAGE_MODE_CAMPAIGN = 0,
		NSTAGE_MODE_SURVIVAL
	}
	
	public static int	MAX_DIFFICULTY = 3;
	/// <summary>
	/// Sets the array length when the table is first built; DoInitialStageSetup fills slots 0
	/// through 5 by hand, so this must stay 6 or more.
	/// </summary>
	public static int	MAX_STAGES = 6;
	
	static NStageProfile[] mStageProfiles;
	
	// Instance members
	NStageIndex mStageIndex;
	NStageMode	mStageMode;
	string 		mStageMenuName;
	string 		mStageFileName;
	int 		mCreditsRequired;
	string 		mStageDescription;
	public string mAchievementName;
	public string mLeaderBoardID;
	
	public NStageIndex StageIndex { get { return mStageIndex; } }
	public NStageMode  StageMode { get { return mStageMode; } }
	public string	StageMenuName { get { return mStageMenuName; } }
	public string 	StageFileName { get { return mStageFileName; } }
	public int		CreditsRequired { get { return mCreditsRequired; } }
	public string   StageDescription { get { return mStageDescription; } }
	public string	LeaderBoardID { get { return mLeaderBoardID; } }
	
	public NStageProfile(NStageIndex stageIndex, NStageMode stageMode, string menuName, 
		string stageFileName, int numCreditsRequired, string stageDescription, string achievementName, string leaderBoardID)
	{
		mStageIndex 		= stageIndex;
		mStageMode			= stageMode;
		mStageMenuName		= menuName;
		mStageFileName 		= stageFileName;
		mCreditsRequired 	= numCreditsRequired;
		mStageDescription 	= stageDescription;
		mAchievementName	= achievementName;
		mLeaderBoardID		= leaderBoardID;
	}
	
	public static void DoInitialStageSetup() {
		// The null check makes setup run once; later calls keep the first table, including
		// descriptions fetched from the localizer at that time.
		if (mStageProfiles == null) {
			mStageProfiles = new NStageProfile[MAX_STAGES];
			
			NLocalize localizer = NAppProfile.GetInstance().Localize;
			
			int stage2Credits = 10000;
			int stage3Credits = 15000;
			int stage4Credits = 20000;
			int stage5Credits = 25000;
			
			// Freemium mode raises each unlock cost, for example stage 3 from 15000 to 50000
			// credits.
			if (NAppProfile.FREEMIUM_MODE) {
				stage2Credits = 20000;
				stage3Credits = 50000;
				stage4Credits = 80000;
				stage5Credits = 100000;
			}
			
			string[] mRankIDs = new string[6]{
				"LEADERBOARD_ID_STAGE1",
				"LEADERBOARD_ID_STAGE2",
				"LEADERBOARD_ID_STAGE3",
				"LEADERBOARD_ID_STAGE4",
				"LEADERBOARD_ID_STAGE5",
				"LEADERBOARD_ID_STAGE6"
			};
			
			// Slots 0 to 5 hold NSTAGE1 to NSTAGE6 in order; stage 1 and the survival stage 6 both
			// cost 0 credits.
			mStageProfiles[0]  = new NStageProfile(NStageIndex.NSTAGE1, NStageMode.NSTAGE_MODE_CAMPAIGN, "Stage 1", "P9_Stage1", 0, localizer.GetText( "stage1Desc" ),"completeStage1", mRankIDs[0]);
			mStageProfiles[1] = new NStageProfile(NStageIndex.NSTAGE2, NStageMode.NSTAGE_MODE_CAMPAIGN, "Stage 2", "P9_Stage2", stage2Credits, localizer.GetText( "stage2Desc" ),"completeStage2", mRankIDs[1]);
			mStageProfiles[2] = new NStageProfile(NStageIndex.NSTAGE3, NStageMode.NSTAGE_MODE_CAMPAIGN, "Stage 3", "P9_Stage3", stage3Credits, localizer.GetText( "stage3Desc" ),"completeStage3", mRankIDs[2]);
			mStageProfiles[3] = new NStageProfile(NStageIndex.NSTAGE4, NStageMode.NSTAGE_MODE_CAMPAIGN, "Stage 4", "P9_Stage4", stage4Credits, localizer.GetText( "stage4Desc" ),"completeStage4", mRankIDs[3]);
			mStageProfiles[4] = new NStageProfile(NStageIndex.NSTAGE5, NStageMode.NSTAGE_MODE_CAMPAIGN, "Stage 5", "P9_Stage5", stage5Credits, localizer.GetText( "stage5Desc" ), "completeStage5",mRankIDs[4]);
			mStageProfiles[5] = new NStageProfile(NStageIndex.NSTAGE6, NStageMode.NSTAGE_MODE_SURVIVAL, "Stage 6", "P9_Stage6", 0, localizer.GetText( "stage6Desc" ), "completeStage6",mRankIDs[5]);
		}
	}
	
	public static NStageIndex TranslateStageNameToIndex(string fileName)
	{
		// The main menu has no profile, so it is matched by name before the scan; any name not
		// found returns NSTAGE_NONE.
		if (fileName == "P9_NMenu") {
			return NStageIndex.NSTAGE_MAINMENU;
		}
		
		
		for (int index = 0; index < mStageProfiles.Length; index++) {
			if (mStageProfiles[index].StageFileName == fileName) {
				return mStageProfiles[index].StageIndex;
			}
		}
		
		return NStageIndex.NSTAGE_NONE;
	}
	
	/// <summary>
	/// Inverse of TranslateStageNameToIndex; indices without a profile, such as NSTAGE_LOADING or
	/// NSTAGE_NONE, return null.
	/// </summary>
	public static string TranslateStageIndexToName(NStageIndex index){
		if (index == NStageIndex.NSTAGE_MAINMENU){
			return "P9_NMenu";
		}
		
		for (int i = 0; i < mStageProfiles.Length; i++){
			if (mStageProfiles[i].StageIndex == index){
				return mStageProfiles[i].StageFileName;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns null for the main menu and loading indices, since only the six stages have profiles.
	/// </summary>
	public static NStageProfile GetStageProfile(NStageIndex stageIndex) {
		for (int index = 0; index < mStageProfiles.Length; index++) {
			if (mStageProfiles[index].StageIndex == stageIndex) {
				return mStageProfiles[index];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Gives the same result as TranslateStageIndexToName for every index.
	/// </summary>
	public static string GetStageFileName(NStageIndex stageIndex) {
		if (stageIndex == NStageIndex.NSTAGE_MAINMENU) {
			return "P9_NMenu";
		}
		
		for (int index = 0; index < mStageProfiles.Length; index++) {
			if (mStageProfiles[index].StageIndex == stageIndex) {
				return mStageProfiles[index].StageFileName;
			}
		}
		
		return null;
	}
}

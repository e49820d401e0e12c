using UnityEngine;

// NStageDifficultyProfile
//
// One player's record of one stage at one difficulty: lock and completion status, rating, and
// the best results reached. Owned by NStagePlayerProfile, saved inside the player's table.
public class NStageDifficultyProfile
{
	// The values are the difficulty numbers used everywhere else (1 to NStageProfile.MAX_DIFFICULTY).
	public enum NStageDifficulty
	{
		NSTAGE_DIFFICULTY_NONE = 0,
		NSTAGE_DIFFICULTY_NORMAL = 1,
		NSTAGE_DIFFICULTY_HARD = 2,
		NSTAGE_DIFFICULTY_INSANE = 3
	}

	// Saved as ints, so the order must not change.
	public enum StageStatus
	{
		STAGE_STATUS_LOCKED = 0,
		STAGE_STATUS_UNLOCKED,
		STAGE_STATUS_COMPLETED
	}

	public enum StageRating
	{
		SR_None = 0,
		SR_Bronze,
		SR_Silver,
		SR_Gold
	}

	public NStageDifficulty mDifficulty;
	public StageStatus mStageStatus;
	public StageRating mRating;
	public int mKills;
	public int mPercentKills;
	public int mEnergyCollected;
	public int mFlightTime;			// seconds
	public int mMaxPointsMultiplier;

	private int mHighScore;

	public NStageDifficultyProfile(NStageDifficulty difficulty)
	{
		mDifficulty = difficulty;
		mStageStatus = StageStatus.STAGE_STATUS_LOCKED;
		mRating = StageRating.SR_None;
	}

	// Setting a run's score keeps it only when it beats the best so far.
	public int HighScore
	{
		get{ return mHighScore; }
		set{ mHighScore = Mathf.Max(mHighScore, value); }
	}

	public void LoadAll(NProfileTable profileTable, string key)
	{
		mStageStatus			= (StageStatus)profileTable.GetInt(key + "ST", (int)mStageStatus);
		mRating					= (StageRating)profileTable.GetInt(key + "RT", (int)mRating);
		mHighScore				= profileTable.GetInt(key + "HS", mHighScore);
		mKills					= profileTable.GetInt(key + "K", mKills);
		mPercentKills			= profileTable.GetInt(key + "PK", mPercentKills);
		mEnergyCollected		= profileTable.GetInt(key + "EC", mEnergyCollected);
		mFlightTime				= profileTable.GetInt(key + "FT", mFlightTime);
		mMaxPointsMultiplier	= profileTable.GetInt(key + "MPM", mMaxPointsMultiplier);
	}

	public void SaveAll(NProfileTable profileTable, string key)
	{
		profileTable.SetInt(key + "ST", (int)mStageStatus);
		profileTable.SetInt(key + "RT", (int)mRating);
		profileTable.SetInt(key + "HS", mHighScore);
		profileTable.SetInt(key + "K", mKills);
		profileTable.SetInt(key + "PK", mPercentKills);
		profileTable.SetInt(key + "EC", mEnergyCollected);
		profileTable.SetInt(key + "FT", mFlightTime);
		profileTable.SetInt(key + "MPM", mMaxPointsMultiplier);
	}
}

using UnityEngine;

// NStagePlayerProfile
//
// One player's record of one stage: a NStageDifficultyProfile per difficulty (1 to
// NStageProfile.MAX_DIFFICULTY), the difficulty chosen in the stage menu, the points scored
// there, and the best score still waiting to go to the stage's leaderboard.
public class NStagePlayerProfile
{
	private NStageProfile mStageProfile;
	// indexed by difficulty; element 0 is unused.
	private NStageDifficultyProfile[] mDifficultyProfiles;
	private int mActiveDifficulty;

	// every score added here, for the player's total points.
	private long mTotalPoints;
	// best score not yet accepted by the leaderboard (0: none), and the one being sent.
	private int mScoreToUpload;
	private int mScoreInFlight;

	public NStagePlayerProfile(NStageProfile stageProfile)
	{
		mStageProfile = stageProfile;
		mDifficultyProfiles = new NStageDifficultyProfile[NStageProfile.MAX_DIFFICULTY + 1];
		for (int i = 1; i <= NStageProfile.MAX_DIFFICULTY; ++i)
		{
			mDifficultyProfiles[i] = new NStageDifficultyProfile((NStageDifficultyProfile.NStageDifficulty)i);
		}
		mActiveDifficulty = 1;
	}

	public NStageProfile.NStageIndex StageIndex
	{
		get{ return mStageProfile.StageIndex; }
	}

	public NStageProfile StageProfile
	{
		get{ return mStageProfile; }
	}

	// The difficulty shown and launched from the stage menu.
	public int ActiveDifficulty
	{
		get{ return mActiveDifficulty; }
		set{ mActiveDifficulty = value; }
	}

	public long TotalPoints
	{
		get{ return mTotalPoints; }
	}

	// Null for a difficulty outside 1 to MAX_DIFFICULTY.
	public NStageDifficultyProfile GetStageDifficulty(int difficulty)
	{
		if (difficulty >= 1 && difficulty <= NStageProfile.MAX_DIFFICULTY)
		{
			return mDifficultyProfiles[difficulty];
		}
		return null;
	}

	public NStageDifficultyProfile GetActiveDifficultyProfile()
	{
		return GetStageDifficulty(mActiveDifficulty);
	}

	public bool IsStageLocked(NStageDifficultyProfile.NStageDifficulty difficulty)
	{
		NStageDifficultyProfile difficultyProfile = GetStageDifficulty((int)difficulty);
		return difficultyProfile == null || difficultyProfile.mStageStatus == NStageDifficultyProfile.StageStatus.STAGE_STATUS_LOCKED;
	}

	// Locked becomes unlocked; an unlocked or completed difficulty is left as it is.
	public void UnlockDifficulty(int difficulty)
	{
		NStageDifficultyProfile difficultyProfile = GetStageDifficulty(difficulty);
		if (difficultyProfile != null && difficultyProfile.mStageStatus == NStageDifficultyProfile.StageStatus.STAGE_STATUS_LOCKED)
		{
			difficultyProfile.mStageStatus = NStageDifficultyProfile.StageStatus.STAGE_STATUS_UNLOCKED;
		}
	}

	public bool IsCompletedOnAnyDifficulty()
	{
		for (int i = 1; i <= NStageProfile.MAX_DIFFICULTY; ++i)
		{
			if (mDifficultyProfiles[i].mStageStatus == NStageDifficultyProfile.StageStatus.STAGE_STATUS_COMPLETED)
			{
				return true;
			}
		}
		return false;
	}

	// Counts the score into the total points and queues it for the leaderboard when it beats the
	// one already waiting.
	public void AddScore(int score)
	{
		if (score <= 0)
		{
			return;
		}
		mTotalPoints += score;
		mScoreToUpload = Mathf.Max(mScoreToUpload, score);
	}

	// Sends the waiting score when a user is signed in; it stays queued until the social layer
	// reports success (NotifyScoreUploaded).
	public void UploadNextScore()
	{
		NSocial social = NAppProfile.GetInstance().ActiveSocial;
		if (mScoreToUpload > 0 && social != null && social.UserAuthenticated)
		{
			// set first: the report may answer at once.
			mScoreInFlight = mScoreToUpload;
			social.ReportScore(mScoreToUpload, mStageProfile.LeaderBoardID);
		}
	}

	// boardID may be empty when the social layer does not say which board answered.
	public void NotifyScoreUploaded(string boardID, bool bSuccess)
	{
		if (mScoreInFlight <= 0 || (!string.IsNullOrEmpty(boardID) && boardID != mStageProfile.LeaderBoardID))
		{
			return;
		}
		// A better score added while this one was in flight stays queued.
		if (bSuccess && mScoreToUpload == mScoreInFlight)
		{
			mScoreToUpload = 0;
		}
		mScoreInFlight = 0;
	}

	// key is this stage's prefix in the player's table, e.g. "STG3_".
	public void LoadAll(NProfileTable profileTable, string key)
	{
		ActiveDifficulty = profileTable.GetInt(key + "AD", mActiveDifficulty);
		long totalPoints;
		if (long.TryParse(profileTable.GetString(key + "TP", "0"), out totalPoints))
		{
			mTotalPoints = totalPoints;
		}
		mScoreToUpload = profileTable.GetInt(key + "UP", mScoreToUpload);
		mScoreInFlight = 0;
		for (int i = 1; i <= NStageProfile.MAX_DIFFICULTY; ++i)
		{
			mDifficultyProfiles[i].LoadAll(profileTable, key + "D" + i + "_");
		}
	}

	public void SaveAll(NProfileTable profileTable, string key)
	{
		profileTable.SetInt(key + "AD", mActiveDifficulty);
		profileTable.SetString(key + "TP", mTotalPoints.ToString());
		profileTable.SetInt(key + "UP", mScoreToUpload);
		for (int i = 1; i <= NStageProfile.MAX_DIFFICULTY; ++i)
		{
			mDifficultyProfiles[i].SaveAll(profileTable, key + "D" + i + "_");
		}
	}
}

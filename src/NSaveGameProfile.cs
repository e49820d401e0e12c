// NSaveGameProfile
//
// A saved game to resume: the stage and the difficulty (1 to NStageProfile.MAX_DIFFICULTY) it was
// played at. NAppProfile.LoadSavedGame loads that stage from it.
public class NSaveGameProfile
{
	private NStageProfile.NStageIndex mStageIndex;
	private int mDifficulty;

	public NSaveGameProfile(NStageProfile.NStageIndex stageIndex, int difficulty)
	{
		mStageIndex = stageIndex;
		mDifficulty = difficulty;
	}

	public NStageProfile.NStageIndex StageIndex
	{
		get{ return mStageIndex; }
	}

	public int Difficulty
	{
		get{ return mDifficulty; }
	}
}

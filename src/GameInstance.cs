/*
 * Tracks the statistics of one play session and writes them to the player's saved profile when it
 * ends. Start calls ResetStats, which reads stage mode and difficulty from the active profile's
 * current stage, and then opens a timed analytics event for the stage. During play the public
 * methods update score, kills, energy credits, the points multiplier and flight time, push changes
 * to the HUD and check achievement thresholds as they go. SetEndState must be called before
 * EndGameSession for a victory to count. EndGameSession runs once: CalculateEndGame rates the
 * stage, awards bonus credits and closes the analytics event, then campaign and survival runs
 * merge their results into the saved difficulty profile and save it.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameInstance : MonoBehaviour
{
    private int mKills = 0;
    private int mScore = 0;
    private int mCredits = 0;
    /// <summary>
    /// Set only by CalculateEndGame at the end of a session; ResetStats clears it, so it stays zero
    /// during play.
    /// </summary>
    private int mBonusCredits = 0;
    private bool mVictory = false;
    private int mTotalEnemies = 0;
    /// <summary>
    /// Copied from the stage profile's ActiveDifficulty and forced to 3 in survival; it scales both
    /// AddScore and the completion bonus.
    /// </summary>
    private int mDifficulty = 0;
    /// <summary>
    /// Seconds flown this session, summed by Tick.
    /// </summary>
    private float mFlightTime = 0.0f;
    /// <summary>
    /// The profile's flight time as captured at reset, so Tick can tell when this session pushes
    /// the combined total past an hour.
    /// </summary>
    private float mTotalFlightTime = 0.0f;
    public float mOneArmorTime = 0.0f;

    /// <summary>
    /// Starts at 1 after reset; the highest value is kept separately and is never lowered by
    /// ResetPointsMultiplier.
    /// </summary>
    private int mPointsMultiplier = 0;
    private int mPointsMultiplierHighest = 0;

    public int mPlayerDiedEventID = 0;
    public int mCheckpointID = 0;
    public int mBossesKilled = 0;
    public int mDamageTaken = 0;
    public int mShockwavesUsed = 0;
    public int mShockwaveKills = 0;
    public int mMissileDamage = 0;
    public int mLaserDamage = 0;
    public int mRocketDamage = 0;
    public int mFlamethrowerDamage = 0;

    private NStageProfile.NStageMode mStageMode = NStageProfile.NStageMode.NSTAGE_MODE_CAMPAIGN;
    private NStagePlayerProfile mStageProfile = null;

    /// <summary>
    /// Guards EndGameSession so results are applied and saved only once per session; ResetStats
    /// clears it.
    /// </summary>
    private bool mEndGameProcessed = false;

    // Getters
    public int Kills { get { return mKills; } }
    public int Score { get { return mScore; } }
    public int Credits { get { return mCredits; } }
    public int BonusCredits { get { return mBonusCredits; } }
    public bool Victory { get { return mVictory; } }
    public int TotalEnemies { get { return mTotalEnemies; } }
    public int Difficulty { get { return mDifficulty; } }
    public float FlightTime { get { return mFlightTime; } }
    public int PointsMultiplayer { get { return mPointsMultiplier; } }
    public int PointsMultiplerHighest { get { return mPointsMultiplierHighest; } }

    // Based on difficulty multiplier
    public int GetCompletionBonus()
    {
        // For example, a victory at difficulty 2 adds 20000 and a loss adds nothing.
        return mVictory ? (10000 * mDifficulty) : 0;
    }

    public int GetTotalScore()
    {
        return mScore + GetCompletionBonus();
    }

    public NStageProfile.NStageMode StageMode { get { return mStageMode; } }

    /// <summary>
    /// Floors kills over total enemies as a percentage but never reports below 1 once any kill
    /// counts; for example, 1 of 250 gives 0.4, which becomes 1, and 3 of 4 gives 75. With no
    /// enemies or no kills it returns 0, which also avoids dividing by zero.
    /// </summary>
    public int PercentKills
    {
        get
        {
            int percent = 0;
            if (mTotalEnemies > 0 && mKills > 0)
            {
                Debug.Log("Kills: " + mKills + ", total: " + mTotalEnemies);
                percent = Mathf.FloorToInt(((float)mKills / (float)mTotalEnemies) * 100.0f);
                percent = (int)(((float)mKills / (float)mTotalEnemies) * 100.0f);
                percent = Mathf.Max(1, percent);
            }
            return percent;
        }
    }

    void Start()
    {
        // Must run first, because it sets mStageProfile, whose stage index keys the analytics
        // event below.
        ResetStats();

        NAppProfile.GetInstance().ActivePlayerProfile.AddMissionFlown(1);
        Debug.Log("GameInstance::Start Log Event");
        NAppProfile.GetInstance().mFlurry.LogEvent(mStageProfile.StageIndex.ToString(), true);
    }

    // Set base values
    public void ResetStats()
    {
        // Cleared so that a session reset here can be ended and saved again.
        mEndGameProcessed = false;

        mKills = 0;
        mScore = 0;
        mCredits = 0;
        mBonusCredits = 0;
        mVictory = false;
        mTotalEnemies = 0;

        mBossesKilled = 0;
        mDamageTaken = 0;
        mShockwavesUsed = 0;
        mShockwaveKills = 0;
        mOneArmorTime = 0.0f;
        mMissileDamage = 0;
        mLaserDamage = 0;
        mRocketDamage = 0;
        mFlamethrowerDamage = 0;
        mCheckpointID = -1;

        NPlayerProfile activeProfile = NAppProfile.GetInstance().ActivePlayerProfile;
        if (activeProfile != null)
        {
            // If either profile is missing, mode and difficulty keep their earlier values;
            // mStageMode starts as campaign.
            mStageProfile = activeProfile.GetCurrentStagePlayerProfile();
            if (mStageProfile != null)
            {
                mStageMode = mStageProfile.StageProfile.StageMode;
                mDifficulty = mStageProfile.ActiveDifficulty;
            }
            else
            {
                Debug.LogError("Unable to get current NStagePlayerProfile for loading.");
            }
        }
        else
        {
            Debug.LogError("Unable to get current NPlayerProfile for loading.");
        }

        if (mStageMode == NStageProfile.NStageMode.NSTAGE_MODE_SURVIVAL)
        {
            mDifficulty = 3; // Highest difficulty (Nightmare) should always be enabled for survival mode.
        }

        // PercentKills divides by this; SetTotalEnemies can replace it later.
        mTotalEnemies = GameDirector.GetInstance().GetTotalStageEnemies();

        mFlightTime = 0.0f;
        mTotalFlightTime = activeProfile.FlightTime;

        // A multiplier of 1 lets base points through unchanged; at 0 AddScore would add nothing.
        mPointsMultiplier = 1;
        mPointsMultiplierHighest = 1;
        GameDirector.GetInstance().NHUD.SetPointsMultiplier(mPointsMultiplier);
    }

    public void EndGameSession()
    {
        if (mEndGameProcessed)
        {
            return;
        }
        mEndGameProcessed = true;

        // Runs before the mode and profile checks, so rating, bonus credits and analytics happen
        // in every mode, and it sets the mBonusCredits saved below.
        CalculateEndGame();

        NAppProfile applicationProfile = NAppProfile.GetInstance();
        NPlayerProfile activeProfile = applicationProfile.ActivePlayerProfile;
        if (activeProfile == null)
        {
            return;
        }

        // Results from any other stage mode are not written to the profile.
        if (mStageMode == NStageProfile.NStageMode.NSTAGE_MODE_CAMPAIGN || mStageMode == NStageProfile.NStageMode.NSTAGE_MODE_SURVIVAL)
        {
            // Update profile stats
            activeProfile.AddFlightTime((int)mFlightTime);
            activeProfile.AddTotalKills(mKills);

            // Save High score (including completion bonus).
            int totalScore = GetTotalScore();
            mStageProfile = activeProfile.GetCurrentStagePlayerProfile();
            if (mStageProfile != null)
            {
                // A total of zero is neither added nor uploaded.
                if (totalScore > 0)
                {
                    mStageProfile.AddScore(totalScore);
                    mStageProfile.UploadNextScore();
                }

                // Save profile.
                int difficulty = mStageProfile.ActiveDifficulty;
                NStageDifficultyProfile difficultyProfile = mStageProfile.GetStageDifficulty(difficulty);
                if (difficultyProfile != null)
                {
                    // Each field keeps the best value seen across runs; the HighScore setter keeps
                    // the higher score itself.
                    difficultyProfile.mPercentKills = Mathf.Max(PercentKills, difficultyProfile.mPercentKills);
                    // Energy recorded per run includes the bonus from CalculateEndGame.
                    difficultyProfile.mEnergyCollected = Mathf.Max(mCredits + mBonusCredits, difficultyProfile.mEnergyCollected);
                    difficultyProfile.mMaxPointsMultiplier = Mathf.Max(mPointsMultiplierHighest, difficultyProfile.mMaxPointsMultiplier);
                    difficultyProfile.HighScore = totalScore;
                    difficultyProfile.mKills = Mathf.Max(mKills, difficultyProfile.mKills);
                    difficultyProfile.mFlightTime = Mathf.Max((int)mFlightTime, difficultyProfile.mFlightTime);
                    // Survival victories never mark the stage as completed.
                    if (mVictory && mStageMode != NStageProfile.NStageMode.NSTAGE_MODE_SURVIVAL)
                    {
                        difficultyProfile.mStageStatus = NStageDifficultyProfile.StageStatus.STAGE_STATUS_COMPLETED;
                    }
                    // The objectives count this session's results too (both modes), before the save.
                    activeProfile.ObjectivesProfile.OnCompleteStage(activeProfile, mStageProfile, difficultyProfile, this);
                    Debug.Log("GameInstance::SaveToProfile SAVING PROFILE");
                    activeProfile.SaveAll();
                }
                else
                {
                    Debug.LogError("Unable to get current NStageDifficultyProfile for saving.");
                }
            }
            else
            {
                Debug.LogError("Unable to get current NStagePlayerProfile for saving.");
            }
        }
    }

    public void AddScore(int addValue)
    {
        // For example, 50 base points with multiplier 3 at difficulty 2 add 300.
        addValue *= (mPointsMultiplier * mDifficulty);

        // Negative values lower the score, but it is clamped so it never falls below 0.
        mScore = Mathf.Max(mScore + addValue, 0);

        // Notify HUDManager to update player's score on HUD
        HUDManager HUD = GameDirector.GetInstance().NHUD;
        HUD.UpdateScore(mScore);

        //UpdateAchievement: points in Survival Mode
        NAchievementsProfile achievementsProf = NAppProfile.GetInstance().ActivePlayerProfile.AchievementsProfile;
        // Once the score reaches the threshold, the achievement is marked again on every later
        // call in survival, not just on the crossing.
        if (StageMode == NStageProfile.NStageMode.NSTAGE_MODE_SURVIVAL && mScore >= NAchievementsProfile.SurvivalClub)
        {
            achievementsProf.MarkAsAchieved("hundredClub", true, true);
        }
    }

    public void AddKill(int addValue)
    {
        // Unlike AddScore, this leaves the HUD untouched.
        mKills += addValue;
    }

    public void IncrementPointsMultiplier(int amount)
    {
        mPointsMultiplier += amount;
        GameDirector.GetInstance().NHUD.SetPointsMultiplier(mPointsMultiplier);
        // The peak only rises: for example, 1 raised by 2 gives 3 and a peak of 3, and a later
        // reset to 1 leaves the peak at 3.
        mPointsMultiplierHighest = Mathf.Max(mPointsMultiplier, mPointsMultiplierHighest);
    }
    public void ResetPointsMultiplier()
    {
        // Reset to 1 rather than 0 so that scoring continues at base rate.
        mPointsMultiplier = 1;
        GameDirector.GetInstance().NHUD.SetPointsMultiplier(mPointsMultiplier);
    }

    /// <summary>
    /// Credits energy to both the profile's collected and unused totals. The collected-total
    /// achievement fires only on the call whose addition crosses its threshold, found by comparing
    /// the totals before and after. The single-session achievement checks mCredits on every call,
    /// and that value never includes the bonus.
    /// </summary>
    private void AddEJToProfile(int addValue)
    {
        NPlayerProfile activeProfile = NAppProfile.GetInstance().ActivePlayerProfile;

        // UpdateAchievement: collect enerjules in one flyby
        int _before = activeProfile.PlayerEJGameCollected;
        activeProfile.AddEJGameCollected(addValue);
        activeProfile.AddEJUnused(addValue);
        int _after = activeProfile.PlayerEJGameCollected;
        if (_before < NAchievementsProfile.TotalEnerjulesCollection &&
            _after >= NAchievementsProfile.TotalEnerjulesCollection)
        {
            activeProfile.AchievementsProfile.MarkAsAchieved("juicedUp", true, true);
        }
        if (mCredits >= NAchievementsProfile.SingleEnerjulesColection)
        {
            activeProfile.AchievementsProfile.MarkAsAchieved("riskyBusiness", true, true);
        }
    }

    // Called by HUD to track how many Enerjules the player collected
    public void AddEJGameCollected(int addValue)
    {
        GameDirector GD = GameDirector.GetInstance();

        // Updated before AddEJToProfile so that its single-session check sees the new total.
        mCredits += addValue;
        AddEJToProfile(addValue);

        HUDManager HUD = GD.NHUD;
        HUD.UpdatePlayerCredits(mCredits);
    }

    // Set end state variables
    public void SetEndState(bool bVictory)
    {
        mVictory = bVictory;
    }

    public void SetTotalEnemies(int numEnemies)
    {
        // Replaces the count that ResetStats took from GameDirector.
        mTotalEnemies = numEnemies;
    }

    public void CalculateEndGame()
    {
        NAppProfile applicationProfile = NAppProfile.GetInstance();
        NPlayerProfile activeProfile = applicationProfile.ActivePlayerProfile;

        int percentKills = PercentKills;
        // Ratings only improve. 100% gives gold, and 75% or more gives silver unless the stage is
        // already gold. Anything else gives bronze only if there was no rating, so an earlier
        // silver with 50% now stays silver. A loss leaves the rating as it was.
        NStageDifficultyProfile activeDifficultyProfile = mStageProfile.GetActiveDifficultyProfile();

        if (Victory)
        {
            if (percentKills >= 100)
            {
                activeDifficultyProfile.mRating = NStageDifficultyProfile.StageRating.SR_Gold;
            }
            else if (percentKills >= 75 && activeDifficultyProfile.mRating != NStageDifficultyProfile.StageRating.SR_Gold)
            {
                activeDifficultyProfile.mRating = NStageDifficultyProfile.StageRating.SR_Silver;
            }
            else if (activeDifficultyProfile.mRating == NStageDifficultyProfile.StageRating.SR_None)
            {
                activeDifficultyProfile.mRating = NStageDifficultyProfile.StageRating.SR_Bronze;
            }

            // Track total stages completed.
            activeProfile.AddMissionCompleted(1);

            // if stage mode is campaign, give bonus
            if (mStageMode == NStageProfile.NStageMode.NSTAGE_MODE_CAMPAIGN)
            {
                // Calculate the bonus credits to award.
                if (activeDifficultyProfile.mDifficulty == NStageDifficultyProfile.NStageDifficulty.NSTAGE_DIFFICULTY_NORMAL)
                {
                    // Campaign bonus equals a share of the energy collected: 25%, 50% or 100% for
                    // difficulty 1, 2 or 3. For example, 400 energy at difficulty 2 gives 200
                    // bonus. Other difficulties leave mBonusCredits unchanged.
                    mBonusCredits = (int)(mCredits * 0.25f);
                }
                else if (activeDifficultyProfile.mDifficulty == NStageDifficultyProfile.NStageDifficulty.NSTAGE_DIFFICULTY_HARD)
                {
                    mBonusCredits = (int)(mCredits * 0.50f);
                }
                else if (activeDifficultyProfile.mDifficulty == NStageDifficultyProfile.NStageDifficulty.NSTAGE_DIFFICULTY_INSANE)
                {
                    mBonusCredits = mCredits;
                }
            }
        }
        else
        {
            // Without a victory there is no bonus; a victory outside campaign keeps the zero set
            // at reset.
            mBonusCredits = 0;
        }

        // Called even when the bonus is zero, so the single-session energy check runs again at the
        // end.
        AddEJToProfile(mBonusCredits);

        //Flurry log
        Debug.Log("GameInstance::EndGame Log Event");
        // Closes the timed event opened in Start under the same stage-index key, then logs a
        // summary event whose values are all strings.
        NAppProfile.GetInstance().mFlurry.EndTimedEvent(mStageProfile.StageIndex.ToString());
        Dictionary<string, string> newParams = new Dictionary<string, string>();
        newParams.Add("diff", mDifficulty.ToString());
        newParams.Add("kill", mKills.ToString());
        newParams.Add("win", mVictory.ToString());
        newParams.Add("time", mFlightTime.ToString());
        newParams.Add("score", mScore.ToString());
        newParams.Add("ej", mCredits.ToString());
        NAppProfile.GetInstance().mFlurry.LogEvent("gameEnd" + mStageProfile.StageIndex.ToString(), newParams, false);
    }

    public void Tick(float fTime)
    {
        // Called with elapsed seconds; the sum is cast to whole seconds when saved.
        mFlightTime += fTime;

        // Achievements
        NAchievementsProfile achievementsProf = NAppProfile.GetInstance().ActivePlayerProfile.AchievementsProfile;
        // Fires only if the profile had under an hour before this session; for example, 3500 prior
        // seconds plus 100 flown reach 3600. It repeats on each later Tick of the session.
        if (mTotalFlightTime < 3600.0f && mFlightTime + mTotalFlightTime >= 3600.0f)
        {
            achievementsProf.MarkAsAchieved("miles", true, true);
        }
        if (StageMode == NStageProfile.NStageMode.NSTAGE_MODE_SURVIVAL &&
            mFlightTime >= NAchievementsProfile.SurvivalTimeMinutes * 60)
        {
            achievementsProf.MarkAsAchieved("surviveTime", true, true);
        }
    }
}

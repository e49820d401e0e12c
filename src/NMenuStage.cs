/*
 * Shows the stage selector: a draggable list of stage boxes plus one detail panel per stage,
 * filled from the active player profile. Opening hides every panel, shows the one for
 * vActiveStageIndex, colours the boxes, scrolls to that stage and plays the nav panel animation.
 * Box selection and unlocking re-run PopulateStats and RefreshStageBoxes, and cycling difficulty
 * re-runs PopulateStats. Launch waits half a second in a coroutine before NMenuManager starts the
 * stage. A failed unlock opens the NMenuPlay popup, whose answers come back through the popup
 * callbacks here.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Nexus Interface about each stage's stats and general info.
/// </summary>
public class NMenuStage : NMenu
{
    public GameObject mNavPanel;

    /// <summary>
    /// Detail panel currently shown; it stays null until PopulateStageInfo finds a panel for a
    /// stage. The launch, unlock and difficulty callbacks read it to know which stage is selected.
    /// </summary>
    private NMenuStageInfo mActiveStageInfo;

    public UIDraggablePanel mDragPanel;

    /// <summary>
    /// One box per stage. RefreshStageBoxes only updates them when the count equals
    /// NStageProfile.MAX_STAGES.
    /// </summary>
    public List<NMenuStageBox> mStageBoxes = new List<NMenuStageBox>();

    /// <summary>
    /// Detail panels, looked up by their mStageIndex; GetStageInfo returns the first match.
    /// </summary>
    public List<NMenuStageInfo> mStageInfos = new List<NMenuStageInfo>();

   	public override void NOpen ()
	{
		base.NOpen ();

        // Every panel is hidden first, so only the one PopulateStageInfo activates stays visible.
        // This also makes its activeSelf check reactivate a panel that was active before the menu
        // closed.
        for (int i = 0, l = mStageInfos.Count; i < l; ++i)
        {
            NGUITools.SetActive(mStageInfos[i].gameObject, false);
        }

        NPlayerProfile profile = NAppProfile.GetInstance().ActivePlayerProfile;
        NStageProfile.NStageIndex stageIndex = profile.vActiveStageIndex;

        PopulateStageInfo(stageIndex);
        RefreshStageBoxes();

        float dragAmount = 0f;
        // Scroll position for each stage as a fraction of the drag range, from 0 for NSTAGE1 to 1
        // for NSTAGE6; for example, NSTAGE4 gives 2/3, about 0.667. Any other index leaves it at
        // 0.
        if (stageIndex == NStageProfile.NStageIndex.NSTAGE1)
        {
            dragAmount = 0f;
        }
        else if (stageIndex == NStageProfile.NStageIndex.NSTAGE2)
        {
            dragAmount = (float)1/3; // 0.3333f
        }
        else if (stageIndex == NStageProfile.NStageIndex.NSTAGE3)
        {
            dragAmount = 1f/2;
        }
        else if (stageIndex == NStageProfile.NStageIndex.NSTAGE4)
        {
            dragAmount = 2f/3;
        }
        else if (stageIndex == NStageProfile.NStageIndex.NSTAGE5)
        {
            dragAmount = 5f/6;
        }
        else if (stageIndex == NStageProfile.NStageIndex.NSTAGE6)
        {
            dragAmount = 1f;
        }

        // Only the vertical amount is set; the horizontal amount is 0, and the last argument
        // leaves the scrollbars un-updated.
        mDragPanel.SetDragAmount(0f, dragAmount, false);

        // If the nav panel is still animating, CrossFade blends into the in-clip; otherwise the
        // clip plays from its start.
        if (mNavPanel.animation.isPlaying)
        {
            mNavPanel.animation.CrossFade("NMenuStageNavPanelIn");
        }
        else
        {
            mNavPanel.animation.Play("NMenuStageNavPanelIn");
        }
	}

    protected override bool IsReadyToFinishOpening()
    {
        if (base.IsReadyToFinishOpening())
        {
            bool bNavPanelAnimationPlaying = mNavPanel.animation.isPlaying;
            // The active panel's own animation must also stop; with no active panel, only the nav
            // panel is waited for.
            bool bActiveStageInfoAnimationPlaying = mActiveStageInfo != null && mActiveStageInfo.animation.isPlaying;
            return !bNavPanelAnimationPlaying && !bActiveStageInfoAnimationPlaying;
        }

        return false;
    }

    protected override bool IsReadyToFinishClosing()
    {
        if (base.IsReadyToFinishClosing())
        {
            bool bNavPanelAnimationPlaying = mNavPanel.animation.isPlaying;
            bool bActiveStageInfoAnimationPlaying = mActiveStageInfo != null && mActiveStageInfo.animation.isPlaying;
            return !bNavPanelAnimationPlaying && !bActiveStageInfoAnimationPlaying;
        }

        return false;
    }

    protected override void InternalStartClosing()
	{
        if (mNavPanel.animation.isPlaying)
        {
            mNavPanel.animation.CrossFade("NMenuStageNavPanelOut");
        }
        else
        {
            mNavPanel.animation.Play("NMenuStageNavPanelOut");
        }

        // The active panel is deactivated along with the nav panel's out-animation, and
        // IsReadyToFinishClosing waits until both stop animating.
        if (mActiveStageInfo != null)
        {
            mActiveStageInfo.DeactiveMenu();
        }

        base.InternalStartClosing();
	}

	/// <summary>
	/// Linear search that returns null when no panel is configured for the index.
	/// </summary>
	NMenuStageInfo GetStageInfo(NStageProfile.NStageIndex stageIndex)
    {
        for (int i = 0, l = mStageInfos.Count; i < l; ++i)
        {
            if (mStageInfos[i].mStageIndex == stageIndex)
            {
                return mStageInfos[i];
            }
        }

        return null;
    }

    NMenuStageBox GetStageBox(NStageProfile.NStageIndex stageIndex)
    {
        for (int i = 0, l = mStageBoxes.Count; i < l; ++i)
        {
            if (mStageBoxes[i].mStageIndex == stageIndex)
            {
                return mStageBoxes[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Makes the panel for stageIndex the visible one and fills it for the stage's active
    /// difficulty. The old panel is swapped out only when a different panel is chosen or the same
    /// one is inactive, so reselecting the shown stage just refreshes its stats. With no panel for
    /// the index, nothing changes, including the stored selection.
    /// </summary>
    private void PopulateStageInfo(NStageProfile.NStageIndex stageIndex)
    {
        NPlayerProfile profile = NAppProfile.GetInstance().ActivePlayerProfile;
        NStagePlayerProfile stageProfile = profile.GetStagePlayerProfile(stageIndex);

        NMenuStageInfo stageInfo = GetStageInfo(stageIndex);
        
        if (stageInfo != null)
        {
            if (stageInfo != mActiveStageInfo || !mActiveStageInfo.gameObject.activeSelf)
            {
                // Deactivate previously active Stage Info
                if (mActiveStageInfo != null)
                {
                    mActiveStageInfo.DeactiveMenu();
                }

                // Activate current StageInfo
                mActiveStageInfo = stageInfo;
                mActiveStageInfo.ActivateMenu();
            }

            PopulateStats(stageProfile.ActiveDifficulty, stageProfile, stageInfo);

            // The selection is written back to the profile, and RefreshStageBoxes reads it to
            // choose the yellow box, so this must happen before that call.
            profile.vActiveStageIndex = stageIndex;
        }
    }

	/// <summary>
	/// Writes one panel's labels, stars and buttons for one difficulty. Campaign stages show the
	/// difficulty name, status, kill percentage and rating star. Survival stages show Insane,
	/// flight time and kill count, and disable the difficulty button. Both modes then show EJ, high
	/// score, multiplier and the lock state. A stage in any other mode has no widget changed.
	/// </summary>
	private void PopulateStats(int stageDifficulty, NStagePlayerProfile stageProfile, NMenuStageInfo stageInfo)
    {
        NStageProfile definitiveStageProfile = NStageProfile.GetStageProfile(stageProfile.StageIndex);
        NStageDifficultyProfile difficultyProfile = stageProfile.GetStageDifficulty(stageDifficulty);

        if (stageProfile.StageProfile.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_CAMPAIGN)
        {
            // Difficulty 2 reads Hard, 3 reads Insane, and any other value, including 1, reads
            // Normal.
            if (stageDifficulty == 2)
            {
                stageInfo.mLabelDifficulty.text = "Hard";
            }
            else if (stageDifficulty == 3)
            {
                stageInfo.mLabelDifficulty.text = "Insane";
            }
            else // normal
            {
                stageInfo.mLabelDifficulty.text = "Normal";
            }

            stageInfo.mLabelStatus.text = "Status:\n    ";
            // A status outside the three handled values leaves only the "Status:" prefix.
            if (difficultyProfile.mStageStatus == NStageDifficultyProfile.StageStatus.STAGE_STATUS_LOCKED)
            {
                stageInfo.mLabelStatus.text += "Locked";
            }
            else if (difficultyProfile.mStageStatus == NStageDifficultyProfile.StageStatus.STAGE_STATUS_UNLOCKED)
            {
                stageInfo.mLabelStatus.text += "Incomplete";
            }
            else if (difficultyProfile.mStageStatus == NStageDifficultyProfile.StageStatus.STAGE_STATUS_COMPLETED)
            {
                stageInfo.mLabelStatus.text += "Completed";
            }

            stageInfo.mLabelKills.text = "Kills:\n    " + difficultyProfile.mPercentKills + "%";

            SetAwardsSpritesInfo(stageProfile, stageInfo);

            // Earned ratings show the matching star in full colour; no rating shows a grey white
            // star.
            if (difficultyProfile.mRating == NStageDifficultyProfile.StageRating.SR_Gold)
            {
                stageInfo.mRatingAward.spriteName = "GoldStar";
                stageInfo.mRatingAward.color = Color.white;
            }
            else if (difficultyProfile.mRating == NStageDifficultyProfile.StageRating.SR_Silver)
            {
                stageInfo.mRatingAward.spriteName = "SilverStar";
                stageInfo.mRatingAward.color = Color.white;
            }
            else if (difficultyProfile.mRating == NStageDifficultyProfile.StageRating.SR_Bronze)
            {
                stageInfo.mRatingAward.spriteName = "BronzeStar";
                stageInfo.mRatingAward.color = Color.white;
            }
            else
            {
                stageInfo.mRatingAward.spriteName = "WhiteStar";
                stageInfo.mRatingAward.color = Color.gray;
            }
        }
        else if (stageProfile.StageProfile.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_SURVIVAL)
        {
            stageInfo.mLabelDifficulty.text = "Insane";

            // Splits whole seconds into hours, minutes and seconds and omits zero parts. For
            // example, 3725 gives 1 h with 125 left, then 2 m with 5 left, shown as "1h 2m 5s". 60
            // gives "1m " with a trailing space, and 0 gives "0".
            int time = difficultyProfile.mFlightTime;
            int hours = time/3600;
            time -= hours*3600;
            int minutes = time/60;
            time -= minutes*60;
            int seconds = time;

            string strTime = string.Empty;

            if (hours > 0)
            {
                strTime = hours.ToString() + "h ";
            }

            if (minutes > 0)
            {
                strTime = strTime + minutes.ToString() + "m ";
            }

            if (seconds > 0)
            {
                strTime = strTime + seconds.ToString() + "s";
            }

            if (strTime == string.Empty)
            {
                strTime = "0";
            }

            stageInfo.mLabelStatus.text = "Time:\n    " + strTime;

            stageInfo.mLabelKills.text = "Kills:\n    " + difficultyProfile.mKills;

            // Survival shows no rating star, and its difficulty button is disabled, matching
            // OnDifficultyButton, which only cycles campaign stages.
            NGUITools.SetActive(stageInfo.mRatingAward.gameObject, false);

            UIButton difficultyBtn = stageInfo.mDifficultyGO.GetComponent<UIButton>();
            difficultyBtn.isEnabled = false;
        }

        if (stageProfile.StageProfile.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_CAMPAIGN ||
            stageProfile.StageProfile.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_SURVIVAL)
        {
            stageInfo.mLabelEnerjules.text = "Enerjules:\n    " + difficultyProfile.mEnergyCollected;
            stageInfo.mLabelScore.text = "Highscore:\n    " + difficultyProfile.HighScore;

            stageInfo.mLabelMultiplier.text = "Max Multiplier:\n    " + difficultyProfile.mMaxPointsMultiplier + "x";

            // A locked stage hides the launch button and shows the unlock button. In demo mode
            // that button is disabled and labelled Locked, with the EJ cost and icon hidden;
            // otherwise it shows CreditsRequired beside the EJ icon.
            if (difficultyProfile.mStageStatus == NStageDifficultyProfile.StageStatus.STAGE_STATUS_LOCKED)
            {
                NGUITools.SetActive(stageInfo.mLaunchButtonGO, false);

                if (NAppProfile.DEMO_MODE)
                {
                    stageInfo.mDescription.text = NAppProfile.GetInstance().Localize.GetText("stageDemoLocked");

                    stageInfo.mUnlockButtonLabel.text = "Locked";
                    stageInfo.mUnlockButtonLabel.transform.localPosition = new Vector3(0, 0, -2);
                    NGUITools.SetActive(stageInfo.mUnlockButtonEJLabel.gameObject, false);
                    NGUITools.SetActive(stageInfo.mUnlockButton.gameObject, true);
                    stageInfo.mUnlockButton.isEnabled = false;

                    NGUITools.SetActive(stageInfo.mEJIcon.gameObject, false);
                }
                else
                {
                    stageInfo.mDescription.text = NAppProfile.GetInstance().Localize.GetText("stageLocked") + definitiveStageProfile.CreditsRequired+" EJ.";

                    NGUITools.SetActive(stageInfo.mUnlockButtonEJLabel.gameObject, true);
                    stageInfo.mUnlockButtonEJLabel.text = definitiveStageProfile.CreditsRequired.ToString();
                    NGUITools.SetActive(stageInfo.mUnlockButton.gameObject, true);

                    NGUITools.SetActive(stageInfo.mEJIcon.gameObject, true);
                }
            }
            else if (difficultyProfile.mStageStatus == NStageDifficultyProfile.StageStatus.STAGE_STATUS_UNLOCKED)
            {
                // Unlocked and completed stages are handled alike: description shown, launch
                // button shown, unlock button hidden.
                stageInfo.mDescription.text = definitiveStageProfile.StageDescription;
                NGUITools.SetActive(stageInfo.mLaunchButtonGO, true);
                NGUITools.SetActive(stageInfo.mUnlockButton.gameObject, false);
            }
            else if (difficultyProfile.mStageStatus == NStageDifficultyProfile.StageStatus.STAGE_STATUS_COMPLETED)
            {
                stageInfo.mDescription.text = definitiveStageProfile.StageDescription;
                NGUITools.SetActive(stageInfo.mLaunchButtonGO, true);
                NGUITools.SetActive(stageInfo.mUnlockButton.gameObject, false);
            }
        }
    }

    /// <summary>
    /// Colours each box yellow for the selected stage, otherwise red when difficulty 1 is locked
    /// and cyan when it is not, so selection wins over lock state. The award stars are refreshed
    /// too. A box count other than MAX_STAGES only logs an error and changes nothing.
    /// </summary>
    private void RefreshStageBoxes()
    {
        NPlayerProfile playerProfile = NAppProfile.GetInstance().ActivePlayerProfile;
        NStageProfile.NStageIndex selectedStageIndex = playerProfile.vActiveStageIndex;
        int numBoxes = mStageBoxes.Count;

        if (numBoxes == NStageProfile.MAX_STAGES)
        {
            for (int i = 0; i < numBoxes; ++i)
            {
                NStagePlayerProfile stageProfile = playerProfile.GetStagePlayerProfile(mStageBoxes[i].mStageIndex);
                NStageDifficultyProfile difficultyProfile = stageProfile.GetStageDifficulty(1);

                if (selectedStageIndex == mStageBoxes[i].mStageIndex)
                {
                    mStageBoxes[i].mBoxBG.color = Color.yellow;
                }
                else if (difficultyProfile.mStageStatus == NStageDifficultyProfile.StageStatus.STAGE_STATUS_LOCKED)
                {
                    mStageBoxes[i].mBoxBG.color = Color.red;
                }
                else
                {
                    mStageBoxes[i].mBoxBG.color = Color.cyan;
                }

                SetAwardsSpriteBoxes(stageProfile, mStageBoxes[i]);
            }
        }
        else
        {
            Debug.LogError("Number of NStageBoxes don't match up with number of stages.");
        }
    }

    /// <summary>
    /// Sets the award sprite mSpriteAwards[i-1] from the rating of difficulty i, for i from 1 to 3.
    /// A difficulty whose profile is null keeps its previous sprite, and survival stages hide all
    /// three sprites.
    /// </summary>
    private void SetAwardsSpritesInfo(NStagePlayerProfile stageProfile, NMenuStageInfo stageInfo)
    {
        if (stageProfile.StageProfile.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_CAMPAIGN)
        {
            for (int i = 1; i <= 3; ++i)
            {
                NStageDifficultyProfile difficultyProfile = stageProfile.GetStageDifficulty(i);

                if (difficultyProfile != null)
                {
                    if (difficultyProfile.mRating == NStageDifficultyProfile.StageRating.SR_Gold)
                    {
                        stageInfo.mSpriteAwards[i-1].spriteName = "GoldStar";
                        stageInfo.mSpriteAwards[i-1].color = Color.white;
                    }
                    else if (difficultyProfile.mRating == NStageDifficultyProfile.StageRating.SR_Silver)
                    {
                        stageInfo.mSpriteAwards[i-1].spriteName = "SilverStar";
                        stageInfo.mSpriteAwards[i-1].color = Color.white;
                    }
                    else if (difficultyProfile.mRating == NStageDifficultyProfile.StageRating.SR_Bronze)
                    {
                        stageInfo.mSpriteAwards[i-1].spriteName = "BronzeStar";
                        stageInfo.mSpriteAwards[i-1].color = Color.white;
                    }
                    else
                    {
                        stageInfo.mSpriteAwards[i-1].spriteName = "WhiteStar";
                        stageInfo.mSpriteAwards[i-1].color = Color.gray;
                    }
                }
            }
        }
        else if (stageProfile.StageProfile.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_SURVIVAL)
        {
            for (int i = 1; i <= 3; ++i)
            {
                NGUITools.SetActive(stageInfo.mSpriteAwards[i-1].gameObject, false);
            }
        }

    }

    /// <summary>
    /// Uses the same rating-to-star mapping as SetAwardsSpritesInfo, applied to one stage box's
    /// three award sprites.
    /// </summary>
    private void SetAwardsSpriteBoxes(NStagePlayerProfile stageProfile, NMenuStageBox stageBox)
    {
        if (stageProfile.StageProfile.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_CAMPAIGN)
        {
            for (int i = 1; i <= 3; ++i)
            {
                NStageDifficultyProfile difficultyProfile = stageProfile.GetStageDifficulty(i);

                if (difficultyProfile != null)
                {
                    if (difficultyProfile.mRating == NStageDifficultyProfile.StageRating.SR_Gold)
                    {
                        stageBox.mSpriteAwards[i-1].spriteName = "GoldStar";
                        stageBox.mSpriteAwards[i-1].color = Color.white;
                    }
                    else if (difficultyProfile.mRating == NStageDifficultyProfile.StageRating.SR_Silver)
                    {
                        stageBox.mSpriteAwards[i-1].spriteName = "SilverStar";
                        stageBox.mSpriteAwards[i-1].color = Color.white;
                    }
                    else if (difficultyProfile.mRating == NStageDifficultyProfile.StageRating.SR_Bronze)
                    {
                        stageBox.mSpriteAwards[i-1].spriteName = "BronzeStar";
                        stageBox.mSpriteAwards[i-1].color = Color.white;
                    }
                    else
                    {
                        stageBox.mSpriteAwards[i-1].spriteName = "WhiteStar";
                        stageBox.mSpriteAwards[i-1].color = Color.gray;
                    }
                }
            }
        }
        else if (stageProfile.StageProfile.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_SURVIVAL)
        {
            for (int i = 1; i <= 3; ++i)
            {
                NGUITools.SetActive(stageBox.mSpriteAwards[i-1].gameObject, false);
            }
        }
    }

    // callback from UIButton
    public void OnStageButton(GameObject go)
    {
        NMenuManager.GetInstance().PlayMenuButtonConfirm();

        // Clicks from an object without an NMenuStageBox only play the confirm sound.
        NMenuStageBox msb = go.GetComponent<NMenuStageBox>();

        if (msb != null)
        {
            NStageProfile.NStageIndex stageIndex = msb.mStageIndex;

            PopulateStageInfo(stageIndex);
            RefreshStageBoxes();
        }
    }

    // callback from UIButton
    public void OnDifficultyButton()
    {
        NMenuManager.GetInstance().PlayMenuButtonConfirm();

        if (mActiveStageInfo != null)
        {
            NPlayerProfile profile = NAppProfile.GetInstance().ActivePlayerProfile;
            NStagePlayerProfile stageProfile = profile.GetStagePlayerProfile(mActiveStageInfo.mStageIndex);

            if (stageProfile.StageProfile.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_CAMPAIGN)
            {
                // Campaign difficulty steps up by one and wraps from MAX_DIFFICULTY back to 1. The
                // new value is stored in the stage profile before the panel is refilled for it;
                // survival stages ignore the press.
                int diffIndex = stageProfile.ActiveDifficulty;

                ++diffIndex;
                if (diffIndex > NStageProfile.MAX_DIFFICULTY)
                {
                    diffIndex = 1;
                }

                stageProfile.ActiveDifficulty = diffIndex;

                NMenuStageInfo stageInfo = GetStageInfo(stageProfile.StageIndex);
                PopulateStats(diffIndex, stageProfile, stageInfo);
            }
        }
    }

    // callback from UIButton
    public void OnLaunchButton()
    {
        // In demo mode only NSTAGE1 can launch; any other selection returns before the confirm
        // sound plays.
        if (NAppProfile.DEMO_MODE)
        {
            if (mActiveStageInfo == null || mActiveStageInfo.mStageIndex != NStageProfile.NStageIndex.NSTAGE1)
                return;
        }

        NMenuManager.GetInstance().PlayMenuButtonConfirm();

        StartCoroutine(DelayLaunchStageButton(0.5f));
    }

    IEnumerator DelayLaunchStageButton(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        // The selection is read again after the wait, so a stage picked during the delay is the
        // one launched. A locked active difficulty is not launched.
        if (mActiveStageInfo != null)
        {
            NPlayerProfile playerProfile = NAppProfile.GetInstance().ActivePlayerProfile;
            NStagePlayerProfile stagePlayerProfile = playerProfile.GetStagePlayerProfile(mActiveStageInfo.mStageIndex);
            NStageDifficultyProfile diffProfile = stagePlayerProfile.GetActiveDifficultyProfile();

            if (diffProfile.mStageStatus != NStageDifficultyProfile.StageStatus.STAGE_STATUS_LOCKED)
		    {
                NMenuManager.GetInstance().LaunchStage(stagePlayerProfile.StageIndex, stagePlayerProfile.ActiveDifficulty);
            }
        }
    }

    // callback from UIButton
    public void OnStageUnlockButton()
    {
        NMenuManager.GetInstance().PlayMenuButtonConfirm();

        if (mActiveStageInfo != null)
        {
            NPlayerProfile playerProfile = NAppProfile.GetInstance().ActivePlayerProfile;
            NStagePlayerProfile stagePlayerProfile = playerProfile.GetStagePlayerProfile(mActiveStageInfo.mStageIndex);
            NStageDifficultyProfile diffProfile = stagePlayerProfile.GetActiveDifficultyProfile();

            // Only a locked active difficulty can be bought. A balance equal to CreditsRequired is
            // enough. The cost moves from unused to used EJ and the stage is unlocked. The panel,
            // the boxes and the tab bar's EJ label are then refreshed.
            if (diffProfile.mStageStatus == NStageDifficultyProfile.StageStatus.STAGE_STATUS_LOCKED)
            {
                NStageProfile stageProfile = NStageProfile.GetStageProfile(stagePlayerProfile.StageIndex);

                int numEJUnused = playerProfile.PlayerEJUnused;

                if (numEJUnused >= stageProfile.CreditsRequired)
                {
                    playerProfile.DecrementEJUnused(stageProfile.CreditsRequired);
                    playerProfile.AddEJUsed(stageProfile.CreditsRequired);

                    playerProfile.UnlockStage(stagePlayerProfile.StageIndex, -1);

                    // refresh
                    PopulateStats(stagePlayerProfile.ActiveDifficulty, stagePlayerProfile, mActiveStageInfo);

                    RefreshStageBoxes();

                    NMenuPlay playMenu = NMenuManager.GetInstance().GetRootChildMenu("NMenuPlay") as NMenuPlay;
                    playMenu.RefreshPlayerProfile();
                }
                else
                {
                    // When there is not enough EJ, the NMenuPlay popup is set up with the
                    // "nomoney" tag, which the two popup callbacks below check.
                    NMenuPlay playMenu = NMenuManager.GetInstance().GetRootChildMenu("NMenuPlay") as NMenuPlay;
                    NMenuPopup popupMenu = playMenu.GetChildMenu("NMenuPopup") as NMenuPopup;

                    if (popupMenu != null)
                    {
                        popupMenu.SetCallbackMenu(this, "nomoney");
                        popupMenu.mLabelDescription.text = NAppProfile.GetInstance().Localize.GetText("nomoney");
                        popupMenu.mLabelCancel.text = "Ok";

                        // With no store, the confirm choice is hidden and emptied, leaving only
                        // Ok.
                        if (NAppProfile.DEMO_MODE ||
                            !NPlatform.GetInstance().StoreEnabled)
                        {
                            NGUITools.SetActive(popupMenu.mLabelConfirm.gameObject, false);
                            popupMenu.mLabelConfirm.text = string.Empty;
                        }
                        else
                        {
                            popupMenu.mLabelConfirm.text = "Open\nStore";
                        }

                        playMenu.OpenChildMenu("NMenuPopup", true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Confirming the no-money popup switches the tab bar to the store; other tags are ignored.
    /// </summary>
    public override void OnPopupCallbackConfirm(string msg)
    {
        if (msg == "nomoney")
        {
            NMenuPlay playMenu = NMenuManager.GetInstance().GetRootChildMenu("NMenuPlay") as NMenuPlay;
            playMenu.OpenStoreMenu();
        }
    }

    /// <summary>
    /// Cancelling the no-money popup returns the tab bar to the stage tab.
    /// </summary>
    public override void OnPopupCallbackCancel(string msg)
    {
        if (msg == "nomoney")
        {
            NMenuPlay playMenu = NMenuManager.GetInstance().GetRootChildMenu("NMenuPlay") as NMenuPlay;
            playMenu.OpenStageMenu();
        }
    }
}

/*
 * End-of-stage results panel. NOpen reads the finished game instance and the active player
 * profile, lays the panel out for campaign or survival mode, fills the plain labels and prepares
 * several number animators without starting them. EndGameAnimationInFinished starts the first
 * animator. Each animator is given this game object and a callback method name, and each callback
 * starts the next animator, so the values count up one after another. Tick must run every frame
 * for the animators to advance. A campaign victory can unlock stages and save the profile, and a
 * social-status listener keeps the leaderboard button visible only for an authenticated user.
 */
using UnityEngine;

public class NMenuEndGame : NMenu
{
	public UILabel mMissionStatusLabel;

	public UILabel mScoreLabel;

	public NTextNumAnimator mScoreValueLabel;

	public UILabel mKillsLabel;

	public UILabel mKillsValueLabel;

	public UILabel mPointsMultiplierLabel;

	public UILabel mPointsMultiplierValueLabel;

	public UILabel mBonusLabel;

	public NTextNumAnimator mBonusValueLabel;

	public UILabel mTotalScoreLabel;

	public NTextNumAnimator mTotalScoreNumAnimator;

	public UILabel mEJCollectedLabel;

	public NTextNumAnimator mEJCollectedValue;

	public UILabel mEJBonusLabel;

	public NTextNumAnimator mEJBonusValue;

	public UILabel mEJTotalLabel;

	public NTextNumAnimator mEJTotalValue;

	public UILabel mTimeLabel;

	public UILabel mTimeValueLabel;

	public GameObject mReplayButtonButtonGO;

	public GameObject mHomeButtonGO;

	public UIButton mGameControllerButton;

	public UISprite mAwardSprite;

	public UILabel mDifficultyLabel;

	public UISprite mBGSprite;

	public GameObject mStatsPanelGO;

	/// <summary>
	/// Background Y scale used by both the campaign and the survival layouts.
	/// </summary>
	public float mBG_CampaignHeight;

	public float mBG_TutorialHeight;

	public float mButtons_CampaignHeight;

	public float mButtons_TutorialHeight;

	public float mMissionLabel_CampaignHeight;

	public float mMissionLabel_TutorialHeight;

	/// <summary>
	/// Delay passed to every number animator set up in NOpen.
	/// </summary>
	private float mNumAnimDelay = 0.025f;

	public override void NOpen()
	{
		base.NOpen();
		if (base.animation != null)
		{
			base.animation.Play("NMenuEndGamePanelIn");
		}
		GameDirector.GetInstance().NHUD.ShowEndGameHUD();
		NAppProfile instance = NAppProfile.GetInstance();
		NPlayerProfile activePlayerProfile = instance.ActivePlayerProfile;
		GameInstance mGameInstance = GameDirector.GetInstance().mGameInstance;
		// With no next stage the index is NSTAGE_NONE, nStagePlayerProfile stays null and the
		// next-stage unlock below is skipped.
		NStageProfile.NStageIndex nextStageIndex = activePlayerProfile.GetNextStageIndex(instance.CurrentStageIndex);
		NStagePlayerProfile nStagePlayerProfile = null;
		if (nextStageIndex != NStageProfile.NStageIndex.NSTAGE_NONE)
		{
			nStagePlayerProfile = activePlayerProfile.GetStagePlayerProfile(nextStageIndex);
		}
		if (mGameInstance.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_CAMPAIGN)
		{
			bool victory = mGameInstance.Victory;
			int percentKills = mGameInstance.PercentKills;
			// Transform position and scale return struct copies, so each value is changed on a
			// local and then assigned back.
			Vector3 localScale = this.mBGSprite.transform.localScale;
			localScale.y = this.mBG_CampaignHeight;
			this.mBGSprite.transform.localScale = localScale;
			Vector3 localPosition = this.mHomeButtonGO.transform.localPosition;
			localPosition.y = this.mButtons_CampaignHeight;
			// In freemium mode the replay button is hidden and the home button is centred at x =
			// 0.
			if (NAppProfile.FREEMIUM_MODE)
			{
				localPosition.x = 0f;
				NGUITools.SetActive(this.mReplayButtonButtonGO, false);
			}
			else
			{
				Vector3 localPosition2 = this.mReplayButtonButtonGO.transform.localPosition;
				localPosition2.y = this.mButtons_CampaignHeight;
				this.mReplayButtonButtonGO.transform.localPosition = localPosition2;
			}
			// Assigned after the branch so both the y change and any freemium x change take
			// effect.
			this.mHomeButtonGO.transform.localPosition = localPosition;
			Vector3 localPosition3 = this.mMissionStatusLabel.transform.localPosition;
			localPosition3.y = this.mMissionLabel_CampaignHeight;
			this.mMissionStatusLabel.transform.localPosition = localPosition3;
			NStagePlayerProfile currentStagePlayerProfile = activePlayerProfile.GetCurrentStagePlayerProfile();
			NStageDifficultyProfile activeDifficultyProfile = currentStagePlayerProfile.GetActiveDifficultyProfile();
			// Chain order in campaign: collected credits, bonus credits, total credits, game
			// score, completion bonus, total score. This animator is started by
			// CallbackTotalEnerjules.
			this.mScoreValueLabel.SetupAnimation(mGameInstance.Score, 0, 1000, this.mNumAnimDelay, base.gameObject, "CallbackGameScore");
			this.mPointsMultiplierValueLabel.text = mGameInstance.PointsMultiplerHighest.ToString() + "x";
			this.mKillsValueLabel.text = percentKills.ToString() + "%";
			string text = string.Empty;
			// Difficulties 1 to 3 map to names; any other value leaves the text empty, so the
			// label reads " Difficulty".
			switch (mGameInstance.Difficulty)
			{
			case 1:
				text = "Normal";
				break;
			case 2:
				text = "Hard";
				break;
			case 3:
				text = "Insane";
				break;
			}
			this.mDifficultyLabel.text = text + " Difficulty";
			NGUITools.SetActive(this.mDifficultyLabel.gameObject, true);
			if (victory)
			{
				this.mMissionStatusLabel.text = "Mission Completed";
				this.mMissionStatusLabel.color = new Color(0f, 0.91764706f, 1f, 1f);
				// If either the hard or the insane difficulty is still locked, UnlockStage is
				// called for this stage and the profile is saved.
				if (currentStagePlayerProfile.IsStageLocked(NStageDifficultyProfile.NStageDifficulty.NSTAGE_DIFFICULTY_HARD) || currentStagePlayerProfile.IsStageLocked(NStageDifficultyProfile.NStageDifficulty.NSTAGE_DIFFICULTY_INSANE))
				{
					activePlayerProfile.UnlockStage(currentStagePlayerProfile.StageIndex, NStageDifficultyProfile.NStageDifficulty.NSTAGE_DIFFICULTY_NONE);
					activePlayerProfile.SaveAll();
				}
				// The next stage is unlocked only outside demo mode, only when a next stage exists
				// and only while its normal difficulty is locked.
				if (!NAppProfile.DEMO_MODE)
				{
					if (nStagePlayerProfile != null && nStagePlayerProfile.IsStageLocked(NStageDifficultyProfile.NStageDifficulty.NSTAGE_DIFFICULTY_NORMAL))
					{
						activePlayerProfile.UnlockStage(nStagePlayerProfile.StageIndex, NStageDifficultyProfile.NStageDifficulty.NSTAGE_DIFFICULTY_NONE);
						activePlayerProfile.SaveAll();
					}
				}
				// Achievements are notified on every victory, whether or not anything was
				// unlocked.
				activePlayerProfile.AchievementsProfile.OnCompleteStage(NAppProfile.GetInstance().ActivePlayerProfile, currentStagePlayerProfile, activeDifficultyProfile);
			}
			else
			{
				this.mMissionStatusLabel.text = "Mission Failed";
				this.mMissionStatusLabel.color = Color.red;
			}
			this.mBonusValueLabel.SetupAnimation(mGameInstance.GetCompletionBonus(), 0, 1000, this.mNumAnimDelay, base.gameObject, "CallbackBonusScore");
			int totalScore = mGameInstance.GetTotalScore();
			this.mTotalScoreNumAnimator.SetupAnimation(totalScore, 0, 1000, this.mNumAnimDelay, base.gameObject, "CallbackTotalScore");
			this.mEJCollectedValue.SetupAnimation(mGameInstance.Credits, 0, 1000, this.mNumAnimDelay, base.gameObject, "CallbackCollectedEnerjules");
			this.mEJBonusValue.SetupAnimation(mGameInstance.BonusCredits, 0, 1000, this.mNumAnimDelay, base.gameObject, "CallbackBonusEnerjules");
			NGUITools.SetActive(this.mTimeLabel.gameObject, false);
			NGUITools.SetActive(this.mTimeValueLabel.gameObject, false);
			// The credits total shows the profile's unused credits, not the sum of the collected
			// and bonus values.
			this.mEJTotalValue.SetupAnimation(activePlayerProfile.PlayerEJUnused, 0, 1000, this.mNumAnimDelay, base.gameObject, "CallbackTotalEnerjules");
			// Award thresholds: a victory with 100% kills gets gold, 75–99% silver and anything
			// lower bronze. For example, a victory with 80% kills shows the silver star, while any
			// defeat shows a gray white star regardless of kills.
			if (victory && percentKills >= 100)
			{
				this.mAwardSprite.spriteName = "GoldStar";
				this.mAwardSprite.color = Color.white;
			}
			else if (victory && percentKills >= 75)
			{
				this.mAwardSprite.spriteName = "SilverStar";
				this.mAwardSprite.color = Color.white;
			}
			else if (victory)
			{
				this.mAwardSprite.spriteName = "BronzeStar";
				this.mAwardSprite.color = Color.white;
			}
			else
			{
				this.mAwardSprite.spriteName = "WhiteStar";
				this.mAwardSprite.color = Color.gray;
			}
		}
		else if (mGameInstance.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_SURVIVAL)
		{
			Vector3 localScale2 = this.mBGSprite.transform.localScale;
			localScale2.y = this.mBG_CampaignHeight;
			this.mBGSprite.transform.localScale = localScale2;
			Vector3 localPosition4 = this.mHomeButtonGO.transform.localPosition;
			localPosition4.y = this.mButtons_CampaignHeight;
			if (NAppProfile.FREEMIUM_MODE)
			{
				localPosition4.x = 0f;
				NGUITools.SetActive(this.mReplayButtonButtonGO, false);
			}
			else
			{
				Vector3 localPosition5 = this.mReplayButtonButtonGO.transform.localPosition;
				localPosition5.y = this.mButtons_CampaignHeight;
				this.mReplayButtonButtonGO.transform.localPosition = localPosition5;
			}
			this.mHomeButtonGO.transform.localPosition = localPosition4;
			Vector3 localPosition6 = this.mMissionStatusLabel.transform.localPosition;
			localPosition6.y = this.mMissionLabel_CampaignHeight;
			this.mMissionStatusLabel.transform.localPosition = localPosition6;
			int totalScore2 = mGameInstance.GetTotalScore();
			// In survival this animator is started by CallbackTotalEnerjuleseSurvival and ends the
			// chain.
			this.mScoreValueLabel.SetupAnimation(totalScore2, 0, 1000, this.mNumAnimDelay, base.gameObject, "CallbackTotalScore");
			this.mMissionStatusLabel.text = "Survival";
			this.mMissionStatusLabel.color = Color.red;
			this.mDifficultyLabel.text = "Insane";
			NGUITools.SetActive(this.mDifficultyLabel.gameObject, true);
			this.mPointsMultiplierValueLabel.text = mGameInstance.PointsMultiplerHighest.ToString() + "x";
			this.mKillsValueLabel.text = mGameInstance.Kills.ToString();
			NGUITools.SetActive(this.mBonusLabel.gameObject, false);
			NGUITools.SetActive(this.mBonusValueLabel.gameObject, false);
			NGUITools.SetActive(this.mTotalScoreLabel.gameObject, false);
			NGUITools.SetActive(this.mTotalScoreNumAnimator.gameObject, false);
			this.mEJCollectedValue.SetupAnimation(mGameInstance.Credits, 0, 1000, this.mNumAnimDelay, base.gameObject, "CallbackCollectedEnerjules");
			// Bonus credits are animated from 0 so the chain still passes through this animator to
			// reach the credits total.
			this.mEJBonusValue.SetupAnimation(0, 0, 1000, this.mNumAnimDelay, base.gameObject, "CallbackBonusEnerjules");
			// Flight time is truncated to whole seconds and split into hours, minutes and seconds,
			// omitting zero parts. For example, 3725 s gives "1h 2m 5s", 3600 s gives "1h " and 0
			// s gives "0".
			int num = (int)mGameInstance.FlightTime;
			int num2 = num / 3600;
			num -= num2 * 3600;
			int num3 = num / 60;
			num -= num3 * 60;
			string text2 = string.Empty;
			if (num2 > 0)
			{
				text2 = num2.ToString() + "h ";
			}
			if (num3 > 0)
			{
				text2 = text2 + num3.ToString() + "m ";
			}
			if (num > 0)
			{
				text2 = text2 + num.ToString() + "s";
			}
			if (text2 == string.Empty)
			{
				text2 = "0";
			}
			this.mTimeValueLabel.text = text2;
			this.mEJTotalValue.SetupAnimation(activePlayerProfile.PlayerEJUnused, 0, 1000, this.mNumAnimDelay, base.gameObject, "CallbackTotalEnerjuleseSurvival");
			NGUITools.SetActive(this.mAwardSprite.gameObject, false);
		}
		// Refreshes once now, then listens for later login status changes.
		this.RefreshGameControllerButton();
		Messenger.AddListener("SocialUserStatus", new Callback(this.RefreshGameControllerButton));
	}

	public override void NClose()
	{
		// A new delegate for the same instance and method compares equal, so this removes the
		// listener added in NOpen.
		Messenger.RemoveListener("SocialUserStatus", new Callback(this.RefreshGameControllerButton));
		base.NClose();
	}

	protected override bool IsReadyToFinishOpening()
	{
		return base.IsReadyToFinishOpening() && (base.animation == null || !base.animation.isPlaying);
	}

	protected override bool IsReadyToFinishClosing()
	{
		return base.IsReadyToFinishClosing() && (base.animation == null || !base.animation.isPlaying);
	}

	protected override void InternalStartClosing()
	{
		if (base.animation != null)
		{
			base.animation.Play("NMenuEndGamePanelOut");
		}
		base.InternalStartClosing();
	}

	/// <summary>
	/// Every animator is ticked here, including hidden or unstarted ones.
	/// </summary>
	public override void Tick()
	{
		base.Tick();
		this.mEJCollectedValue.Tick();
		this.mEJBonusValue.Tick();
		this.mEJTotalValue.Tick();
		this.mBonusValueLabel.Tick();
		this.mScoreValueLabel.Tick();
		this.mTotalScoreNumAnimator.Tick();
	}

	private void EndGameAnimationInFinished()
	{
		this.mEJCollectedValue.StartAnimation();
	}

	private void OnReplayButton()
	{
		GameDirector instance = GameDirector.GetInstance();
		instance.NAudioManager.PlayMenuButtonConfirm();
		// After a defeat with a checkpoint reached (ID above -1), the restart menu lets the player
		// choose. Otherwise the starting event is cleared and the level restarts after 1 second.
		if (!instance.mGameInstance.Victory && instance.mGameInstance.mCheckpointID > -1)
		{
			GameDirector.GetInstance().NHUD.OpenMenu("RestartStageMenu", true);
		}
		else
		{
			NAppProfile.GetInstance().mStartingEventID = -1;
			instance.Player.DoFlyOut();
			instance.RequestToRestartLevel(1f);
			GameDirector.GetInstance().NHUD.CloseMenu(this.mMenuName);
		}
	}

	private void OnHomeButton()
	{
		GameDirector instance = GameDirector.GetInstance();
		instance.NAudioManager.PlayMenuButtonConfirm();
		instance.Player.DoFlyOut();
		NAppProfile.GetInstance().mStartingEventID = -1;
		instance.RequestToMainMenu(1f);
		GameDirector.GetInstance().NHUD.CloseMenu(this.mMenuName);
	}

	private void OnGameControllerButton()
	{
		NAppProfile instance = NAppProfile.GetInstance();
		NSocial activeSocial = instance.ActiveSocial;
		// Does nothing unless a social service is authenticated and both the player and current
		// stage profiles exist.
		if (activeSocial != null && activeSocial.UserAuthenticated)
		{
			NPlayerProfile activePlayerProfile = instance.ActivePlayerProfile;
			if (activePlayerProfile != null)
			{
				NStagePlayerProfile currentStagePlayerProfile = activePlayerProfile.GetCurrentStagePlayerProfile();
				if (currentStagePlayerProfile != null)
				{
					NAppProfile.GetInstance().ActiveSocial.ShowScoresUILeaderboardID(currentStagePlayerProfile.StageProfile.LeaderBoardID);
				}
			}
		}
	}

	private void RefreshGameControllerButton()
	{
		NSocial activeSocial = NAppProfile.GetInstance().ActiveSocial;
		bool active = activeSocial != null && activeSocial.UserAuthenticated;
		NGUITools.SetActive(this.mGameControllerButton.gameObject, active);
	}

	public void CallbackCollectedEnerjules()
	{
		this.mEJBonusValue.StartAnimation();
	}

	private void CallbackBonusEnerjules()
	{
		this.mEJTotalValue.StartAnimation();
	}

	private void CallbackTotalEnerjules()
	{
		this.mScoreValueLabel.StartAnimation();
	}

	private void CallbackGameScore()
	{
		this.mBonusValueLabel.StartAnimation();
	}

	private void CallbackTotalEnerjuleseSurvival()
	{
		this.mScoreValueLabel.StartAnimation();
	}

	private void CallbackBonusScore()
	{
		this.mTotalScoreNumAnimator.StartAnimation();
	}

	/// <summary>
	/// End of the campaign chain; nothing follows the total score.
	/// </summary>
	private void CallbackTotalScore()
	{
	}
}

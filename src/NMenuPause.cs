/*
 * In-game pause panel. Opening pauses the level, plays the open sound and panel animation, loads
 * the sound and touch-sensitivity sliders and a stage title from the profile, and picks one of two
 * layouts depending on demo mode. Closing unpauses the level only while mUnpauseWhenClosed is
 * true. Slider handlers ignore changes unless the menu is opening or opened. Restart and abort
 * start the player's fly-out, schedule a level restart or a return to the main menu, and close the
 * panel through the HUD.
 */
using UnityEngine;

public class NMenuPause : NMenu
{
	public UISlider mSoundSlider;

	public UILabel mInputLabel;

	public UISlider mInputSlider;

	public UILabel mStageInfoLabel;

	public GameObject mPauseItemsGO;

	/// <summary>
	/// Reset to true on every NOpen; setting it false before the panel closes keeps the level
	/// paused after NClose.
	/// </summary>
	public bool mUnpauseWhenClosed;

	public GameObject mDemoButton;

	public UISprite mBG;

	public GameObject mRestartButton;

	public override void NOpen()
	{
		base.NOpen();
		this.mUnpauseWhenClosed = true;
		if (base.animation != null)
		{
			base.animation.Play("NMenuPausePanelIn");
		}
		GameDirector.GetInstance().NAudioManager.PlayMenuOpen();
		GameDirector.GetInstance().PauseLevel();
		this.RefreshFromProfile();
		// The demo layout uses a taller background (500 instead of 410) and moves the items down
		// to -75 and the stage label up to 225, making room for the demo button.
		if (NAppProfile.DEMO_MODE)
		{
			NGUITools.SetActive(this.mDemoButton, true);
			this.mPauseItemsGO.transform.localPosition = new Vector3(0f, -75f, 0f);
			this.mStageInfoLabel.transform.localPosition = new Vector3(0f, 225f, -5f);
			this.mBG.transform.localScale = new Vector3(550f, 500f, 1f);
		}
		else
		{
			NGUITools.SetActive(this.mDemoButton, false);
			this.mPauseItemsGO.transform.localPosition = new Vector3(0f, -20f, 0f);
			this.mStageInfoLabel.transform.localPosition = new Vector3(0f, 185f, -5f);
			this.mBG.transform.localScale = new Vector3(550f, 410f, 1f);
		}
		NGUITools.SetActive(this.mRestartButton, true);
		NGUITools.SetActive(this.mPauseItemsGO, true);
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
			base.animation.Play("NMenuPausePanelOut");
		}
		base.InternalStartClosing();
	}

	public override void NClose()
	{
		if (this.mUnpauseWhenClosed)
		{
			GameDirector.GetInstance().UnpauseLevel();
		}
		base.NClose();
	}

	private void RefreshFromProfile()
	{
		NAppProfile instance = NAppProfile.GetInstance();
		// The sliders are set from the profile here, and their change handlers act only while
		// IsReadyForUser returns true.
		this.mSoundSlider.sliderValue = instance.SoundVolume;
		NGUITools.SetActive(this.mInputLabel.gameObject, true);
		NGUITools.SetActive(this.mInputSlider.gameObject, true);
		this.mInputSlider.sliderValue = instance.InputTouchSensitivity;
		NPlayerProfile activePlayerProfile = instance.ActivePlayerProfile;
		NStagePlayerProfile currentStagePlayerProfile = activePlayerProfile.GetCurrentStagePlayerProfile();
		GameInstance mGameInstance = GameDirector.GetInstance().mGameInstance;
		string text = string.Empty;
		// The title becomes the stage menu name plus a suffix, for example "<stage name>: Hard".
		// An unknown difficulty or another stage mode adds no suffix.
		if (mGameInstance.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_CAMPAIGN)
		{
			switch (mGameInstance.Difficulty)
			{
			case 1:
				text = ": Normal";
				break;
			case 2:
				text = ": Hard";
				break;
			case 3:
				text = ": Insane";
				break;
			}
		}
		else if (mGameInstance.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_SURVIVAL)
		{
			text = ": Survival";
		}
		this.mStageInfoLabel.text = currentStagePlayerProfile.StageProfile.StageMenuName + text;
	}

	private bool IsReadyForUser()
	{
		return base.IsMenuOpening || base.IsMenuOpened;
	}

	public void OnSoundSliderChange(float stepValue)
	{
		if (!this.IsReadyForUser())
		{
			return;
		}
		GameDirector instance = GameDirector.GetInstance();
		AudioManager nAudioManager = instance.NAudioManager;
		// Without an audio manager only the stored profile volume is updated.
		if (nAudioManager != null)
		{
			nAudioManager.UpdateSoundVolume(stepValue);
		}
		else
		{
			NAppProfile.GetInstance().SoundVolume = stepValue;
		}
	}

	public void OnInputSliderChange(float stepValue)
	{
		if (!this.IsReadyForUser())
		{
			return;
		}
		NAppProfile instance = NAppProfile.GetInstance();
		instance.InputTouchSensitivity = stepValue;
	}

	public void OnResumeButton()
	{
		GameDirector instance = GameDirector.GetInstance();
		instance.NAudioManager.PlayMenuButtonCancel();
		instance.NHUD.CloseMenu(this.mMenuName);
	}

	public void OnRestartButton()
	{
		GameDirector instance = GameDirector.GetInstance();
		instance.NAudioManager.PlayMenuButtonConfirm();
		instance.Player.DoFlyOut();
		// Restart waits 1.5 s here, while abort waits 1 s before returning to the main menu.
		instance.RequestToRestartLevel(1.5f);
		instance.NHUD.CloseMenu(this.mMenuName);
	}

	public void OnAbortMissionButton()
	{
		GameDirector instance = GameDirector.GetInstance();
		instance.NAudioManager.PlayMenuButtonConfirm();
		instance.Player.DoFlyOut();
		NAppProfile.GetInstance().mStartingEventID = -1;
		instance.RequestToMainMenu(1f);
		instance.NHUD.CloseMenu(this.mMenuName);
	}

	private void OnFullVersionButton()
	{
		GameDirector instance = GameDirector.GetInstance();
		instance.NAudioManager.PlayMenuButtonConfirm();
		NAppProfile.GetInstance().mFlurry.LogEvent("getPauseFullVersion", false);
		Application.OpenURL("http://play.google.com/store/apps/details?id=com.example.jam");
	}
}

/*
 * End-of-campaign panel. On open it sets the active player profile's end-campaign flag, switches
 * the HUD to its end-game state, logs an analytics event and shows either the full-version or the
 * demo content depending on demo mode. Opening and closing play panel animations, and the ready
 * checks wait for any playing animation to stop.
 */
using UnityEngine;

public class NMenuEndCampaign : NMenu
{
	public GameObject mFullGO;

	public GameObject mDemoGO;

	public override void NOpen()
	{
		base.NOpen();
		NPlayerProfile activePlayerProfile = NAppProfile.GetInstance().ActivePlayerProfile;
		// Only the in-memory flag is set; this method does not save the profile.
		activePlayerProfile.EndCampaignMessageDisplayed = true;
		GameDirector.GetInstance().NHUD.ShowEndGameHUD();
		// Exactly one of the two content objects is active after this branch.
		if (NAppProfile.DEMO_MODE)
		{
			NAppProfile.GetInstance().mFlurry.LogEvent("demoComplete", false);
			NGUITools.SetActive(this.mFullGO, false);
			NGUITools.SetActive(this.mDemoGO, true);
		}
		else
		{
			NAppProfile.GetInstance().mFlurry.LogEvent("campaignComplete", false);
			NGUITools.SetActive(this.mFullGO, true);
			NGUITools.SetActive(this.mDemoGO, false);
		}
		if (base.animation != null)
		{
			base.animation.Play("NMenuPausePanelIn");
		}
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

	private void OnCloseButton()
	{
		GameDirector instance = GameDirector.GetInstance();
		instance.NAudioManager.PlayMenuButtonConfirm();
		// Moves on through the HUD's end-game menu launcher rather than closing this panel
		// directly.
		instance.NHUD.LaunchEndGameMenu();
	}

	private void OnFullVersionButton()
	{
		GameDirector instance = GameDirector.GetInstance();
		instance.NAudioManager.PlayMenuButtonConfirm();
		NAppProfile.GetInstance().mFlurry.LogEvent("getInGameFullVersion", false);
		Application.OpenURL("http://play.google.com/store/apps/details?id=com.example.jam");
	}
}

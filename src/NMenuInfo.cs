/*
 * Info menu with three tabbed child menus: news, games and credits. Opening plays the panel
 * animation, closes the games and credits children and opens news. Outside the app-store market
 * the games tab is hidden, and the news and credits tabs are widened and moved to share the row. A
 * tab button switches only when its child exists and is neither opening nor opened, closing the
 * other two children first. The remaining buttons return to the title menu or log an analytics
 * event and open an external page.
 */
using UnityEngine;

public class NMenuInfo : NMenu
{
	public GameObject mNewsGO;

	public GameObject mGamesGO;

	public GameObject mCreditsGO;

	public UISprite mNewsBG;

	public UISprite mCreditsBG;

	public override void NOpen()
	{
		base.NOpen();
		base.PlayAnimation("OptionsPanelAnimationIn");
		base.GetChildMenu("NMenuInfoGames").NClose();
		base.GetChildMenu("NMenuInfoCredits").NClose();
		base.OpenChildMenu("NMenuInfoNews", false);
		// With two tabs, each background becomes 362 wide and is centred at -181 or 181, so they
		// span -362 to 0 and 0 to 362 and meet at the centre.
		if (NPlatform.GetInstance().Market != NPlatform.NMARKET.NPLATFORM_APPSTORE)
		{
			NGUITools.SetActive(this.mGamesGO, false);
			Vector3 localScale = this.mNewsBG.transform.localScale;
			localScale.x = 362f;
			this.mNewsBG.transform.localScale = localScale;
			Vector3 localPosition = this.mNewsGO.transform.localPosition;
			localPosition.x = -181f;
			this.mNewsGO.transform.localPosition = localPosition;
			// The colliders are resized as well so each touch area matches its widened tab; at 350
			// they are slightly narrower than the 362 backgrounds.
			BoxCollider component = this.mNewsGO.GetComponent<BoxCollider>();
			Vector3 size = component.size;
			size.x = 350f;
			component.size = size;
			localScale = this.mCreditsBG.transform.localScale;
			localScale.x = 362f;
			this.mCreditsBG.transform.localScale = localScale;
			localPosition = this.mCreditsGO.transform.localPosition;
			localPosition.x = 181f;
			this.mCreditsGO.transform.localPosition = localPosition;
			component = this.mCreditsGO.GetComponent<BoxCollider>();
			size = component.size;
			size.x = 350f;
			component.size = size;
		}
		NAppProfile.GetInstance().mFlurry.LogEvent("menuInfo", false);
	}

	public override void NClose()
	{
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
		base.PlayAnimation("OptionsPanelAnimationOut");
		base.InternalStartClosing();
	}

	public void OnNewsButton()
	{
		NMenu nMenu = base.GetChildMenu("NMenuInfoNews");
		// The guard stops a press on the current tab from replaying the sound or reopening its
		// child.
		if (nMenu != null && !nMenu.IsMenuOpening && !nMenu.IsMenuOpened)
		{
			base.CloseChildMenu("NMenuInfoGames");
			base.CloseChildMenu("NMenuInfoCredits");
			NMenuManager.GetInstance().PlayMenuButtonConfirm();
			base.OpenChildMenu(nMenu.MenuName, false);
		}
	}

	public void OnGamesButton()
	{
		NMenu nMenu = base.GetChildMenu("NMenuInfoGames");
		if (nMenu != null && !nMenu.IsMenuOpening && !nMenu.IsMenuOpened)
		{
			base.CloseChildMenu("NMenuInfoCredits");
			base.CloseChildMenu("NMenuInfoNews");
			NMenuManager.GetInstance().PlayMenuButtonConfirm();
			base.OpenChildMenu(nMenu.MenuName, false);
		}
	}

	public void OnCreditsButton()
	{
		NMenu nMenu = base.GetChildMenu("NMenuInfoCredits");
		if (nMenu != null && !nMenu.IsMenuOpening && !nMenu.IsMenuOpened)
		{
			base.CloseChildMenu("NMenuInfoGames");
			base.CloseChildMenu("NMenuInfoNews");
			NMenuManager.GetInstance().PlayMenuButtonConfirm();
			base.OpenChildMenu(nMenu.MenuName, false);
		}
	}

	public void OnCloseButton()
	{
		NMenuManager.GetInstance().PlayMenuButtonConfirm();
		NMenuManager.GetInstance().OpenMenu("NMenuTitle", true);
	}

	/// <summary>
	/// Each external-link button logs its own analytics event before opening its page.
	/// </summary>
	public void On7CitiesButton()
	{
		NMenuManager.GetInstance().PlayMenuButtonConfirm();
		NAppProfile.GetInstance().mFlurry.LogEvent("button7C", false);
		Application.OpenURL("http://itunes.com/apps/7cities");
	}

	public void OnTapFuButton()
	{
		NMenuManager.GetInstance().PlayMenuButtonConfirm();
		NAppProfile.GetInstance().mFlurry.LogEvent("buttonTapFu", false);
		Application.OpenURL("http://itunes.com/apps/tap-fu");
	}

	public void OnSantaHopButton()
	{
		NMenuManager.GetInstance().PlayMenuButtonConfirm();
		NAppProfile.GetInstance().mFlurry.LogEvent("buttonSantaHop", false);
		Application.OpenURL("http://itunes.com/apps/santahop");
	}
}

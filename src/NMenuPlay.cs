/*
 * Hosts the in-game tab bar, which switches between stage, hangar, store and stats child menus,
 * along with a profile bar and a hangar background. Opening picks the starting tab from the
 * profile's mMainMenuFirstMenuName and plays the in-animations. It also hides the store button
 * when no store is available, opens the chosen tab and fills the unused EJ label. Each Open…Menu
 * method records its tab name in mActiveChildMenuName, opens that child menu and highlights its
 * button. Opening and closing complete only after both the profile bar and the background
 * animations stop.
 */
using UnityEngine;

/// <summary>
/// Root menu for inside the game. "In-game main menu" if you will.
/// </summary>
public class NMenuPlay : NMenu
{
    public GameObject mHangarBGGo;

    public GameObject mProfileBarGO;

    public UILabel mLabelRank;
    public UILabel mLabelEnerjules;

    public GameObject mButtonStage;
    public GameObject mButtonHangar;
    public GameObject mButtonStore;
    public GameObject mButtonMainMenu;
    public GameObject mButtonStats;

    /// <summary>
    /// Name of the child menu that OpenActiveMenu reopens. NOpen overwrites it on every open, and
    /// each Open…Menu method sets it.
    /// </summary>
    private string mActiveChildMenuName = "NMenuStage";

   	public override void NOpen ()
	{
		base.NOpen ();

		// Activate sub-menus/tabs
		if (NAppProfile.GetInstance().mMainMenuFirstMenuName == "NMenuPlay")
		{
			// When the profile's first menu name is NMenuPlay, the hangar tab opens first; any
			// other value falls back to the stage tab.
			mActiveChildMenuName = "NMenuNewHangar";
		}
		else
		{
			mActiveChildMenuName = "NMenuStage";
		}

		// Animate view controller
		if (mProfileBarGO.animation.isPlaying)
		{
        	// If a clip is still running, CrossFade blends into the in-clip; otherwise the clip
        	// plays from its start.
        	mProfileBarGO.animation.CrossFade("NMenuProfileBarIn");
		}
		else
		{
			mProfileBarGO.animation.Play("NMenuProfileBarIn");
		}

		// Animate Hangar BG
		if (mHangarBGGo.animation.isPlaying)
		{
        	mHangarBGGo.animation.CrossFade("NMenuHangarBGIn");
		}
		else
		{
			mHangarBGGo.animation.Play("NMenuHangarBGIn");
		}

		if (NAppProfile.DEMO_MODE ||
			!NPlatform.GetInstance().StoreEnabled)
		{
			// With no store (demo mode or store disabled on the platform), the main menu button
			// takes the store button's position and the store button is hidden.
			mButtonMainMenu.transform.localPosition = mButtonStore.transform.localPosition;
			NGUITools.SetActive(mButtonStore, false);
		}

		// Opens the tab chosen above, then writes the active player's unused EJ count into its
		// label.
		OpenActiveMenu();
		RefreshPlayerProfile();
	}
	
	protected override bool IsReadyToFinishOpening()
	{
        bool ret = base.IsReadyToFinishOpening();
        ret &= !mProfileBarGO.animation.isPlaying;
        ret &= !mHangarBGGo.animation.isPlaying;
        return ret;
	}
	
	protected override bool IsReadyToFinishClosing()
	{
        bool ret = base.IsReadyToFinishOpening();
        ret &= !mProfileBarGO.animation.isPlaying;
        ret &= !mHangarBGGo.animation.isPlaying;
        return ret;
	}
	
    protected override void InternalStartClosing ()
	{
        // Animate view controller
		if (mProfileBarGO.animation.isPlaying)
		{
        	mProfileBarGO.animation.CrossFade("NMenuProfileBarOut");
		}
		else
		{
			mProfileBarGO.animation.Play("NMenuProfileBarOut");
		}
		
		// Animate Hangar BG
		if (mHangarBGGo.animation.isPlaying)
		{
        	mHangarBGGo.animation.CrossFade("NMenuHangarBGOut");
		}
		else
		{
			mHangarBGGo.animation.Play("NMenuHangarBGOut");
		}

		base.InternalStartClosing ();
	}

    // callback from UIButton
    public void OnStageButton()
    {
        NMenuManager.GetInstance().PlayMenuButtonConfirm();
        OpenStageMenu();
    }

    // callback from UIButton
    public void OnHangarButton()
    {
        NMenuManager.GetInstance().PlayMenuButtonConfirm();
        OpenHangarMenu();
    }

    // callback from UIButton
    public void OnStoreButton()
    {
        NMenuManager.GetInstance().PlayMenuButtonConfirm();
        OpenStoreMenu();
    }
    
    // callback from UIButton
    public void OnStatsButton()
    {
        NMenuManager.GetInstance().PlayMenuButtonConfirm();
        OpenStatsMenu();
    }

    // callback from UIButton
    public void OnMainMenuButton()
    {
        NMenuManager.GetInstance().PlayMenuButtonConfirm();
        NMenuManager.GetInstance().OpenMenu("NMenuTitle", true);
    }

    /// <summary>
    /// Maps the stored name to its Open…Menu method. A name that matches none of the four leaves
    /// the current child menu unchanged.
    /// </summary>
    public void OpenActiveMenu()
    {
        if (mActiveChildMenuName == "NMenuStage")
        {
            OpenStageMenu();
        }
        else if (mActiveChildMenuName == "NMenuNewHangar")
        {
            OpenHangarMenu();
        }
        else if (mActiveChildMenuName == "NMenuStore")
        {
            OpenStoreMenu();
        }
        else if (mActiveChildMenuName == "NMenuStats")
        {
            OpenStatsMenu();
        }
    }

    public void OpenStageMenu()
    {
        mActiveChildMenuName = "NMenuStage";
        OpenChildMenu(mActiveChildMenuName, true);

        SetButtonState(mButtonStage, true);
        SetButtonState(mButtonHangar, false);
        SetButtonState(mButtonStore, false);
        SetButtonState(mButtonStats, false);
    }

    public void OpenHangarMenu()
    {
        mActiveChildMenuName = "NMenuNewHangar";
        OpenChildMenu(mActiveChildMenuName, true);

        SetButtonState(mButtonStage, false);
        SetButtonState(mButtonHangar, true);
        SetButtonState(mButtonStore, false);
        SetButtonState(mButtonStats, false);
    }

    public void OpenStoreMenu()
    {
        mActiveChildMenuName = "NMenuStore";
        OpenChildMenu(mActiveChildMenuName, true);

        SetButtonState(mButtonStage, false);
        SetButtonState(mButtonHangar, false);
        SetButtonState(mButtonStore, true);
        SetButtonState(mButtonStats, false);
    }

    public void OpenStatsMenu()
    {
        mActiveChildMenuName = "NMenuStats";
        OpenChildMenu(mActiveChildMenuName, true);

        SetButtonState(mButtonStage, false);
        SetButtonState(mButtonHangar, false);
        SetButtonState(mButtonStore, false);
        SetButtonState(mButtonStats, true);
    }

    /// <summary>
    /// Only the unused EJ label is updated. NMenuStage calls this after spending EJ on an unlock,
    /// so the tab bar shows the new balance.
    /// </summary>
    public void RefreshPlayerProfile()
    {
        NPlayerProfile playerProfile = NAppProfile.GetInstance().ActivePlayerProfile;

        mLabelEnerjules.text = playerProfile.PlayerEJUnused.ToString();
    }

    /// <summary>
    /// Colours a tab button yellow when active and white otherwise. The colour goes on the first
    /// UILabel and the first UISprite found on the button or its children, and either one is
    /// skipped when absent.
    /// </summary>
    private void SetButtonState(GameObject buttonGO, bool bActive)
    {
        UILabel label = buttonGO.GetComponentInChildren<UILabel>();
        if (label != null)
        {
            label.color = bActive ? Color.yellow : Color.white;
        }

        // "glow"
        UISprite glow = buttonGO.GetComponentInChildren<UISprite>();
        if (glow != null)
        {
            glow.color = bActive ? Color.yellow : Color.white;
        }
    }

}

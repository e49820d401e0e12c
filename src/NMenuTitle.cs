using UnityEngine;

/// <summary>
/// Title screen, the menu root's first menu. Play and Hangar go through the app profile, which
/// asks for a player profile first when none is active; Options and Info open their menus, which
/// come back here.
/// </summary>
public class NMenuTitle : NMenu
{
	public override void NOpen()
	{
		base.NOpen();

		if (animation != null)
		{
			PlayAnimation("NMenuTitleIn");
		}
	}

	protected override bool IsReadyToFinishOpening()
	{
		return base.IsReadyToFinishOpening() && (animation == null || !animation.isPlaying);
	}

	protected override bool IsReadyToFinishClosing()
	{
		return base.IsReadyToFinishClosing() && (animation == null || !animation.isPlaying);
	}

	protected override void InternalStartClosing()
	{
		if (animation != null)
		{
			PlayAnimation("NMenuTitleOut");
		}

		base.InternalStartClosing();
	}

	/// <summary>
	/// Buttons are taken only while the title is opening or open, so a tap during its close cannot
	/// queue a second menu.
	/// </summary>
	private bool IsReadyForUser()
	{
		return (IsMenuOpening || IsMenuOpened);
	}

	// callback from UIButton
	public void OnPlayButton()
	{
		if (!IsReadyForUser()) return;

		NMenuManager.GetInstance().PlayMenuButtonConfirm();
		NAppProfile.GetInstance().UserSelectsTitlePlay();
	}

	// callback from UIButton
	public void OnHangarButton()
	{
		if (!IsReadyForUser()) return;

		NMenuManager.GetInstance().PlayMenuButtonConfirm();
		NAppProfile.GetInstance().UserSelectsTitleHangar();
	}

	// callback from UIButton
	public void OnOptionsButton()
	{
		if (!IsReadyForUser()) return;

		NMenuManager.GetInstance().PlayMenuButtonConfirm();
		NMenuManager.GetInstance().OpenMenu("NMenuOptions", true);
	}

	/// <summary>
	/// The demo shows its own info popup, which links to the full version.
	/// </summary>
	public void OnInfoButton()
	{
		if (!IsReadyForUser()) return;

		NMenuManager.GetInstance().PlayMenuButtonConfirm();
		NMenuManager.GetInstance().OpenMenu(NAppProfile.DEMO_MODE ? "NMenuDemoInfo" : "NMenuInfo", true);
	}
}

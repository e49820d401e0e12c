/*
 * Popup menu that plays its in and out animations and opens the news child menu when opened. Its
 * buttons play the confirm sound, then either open an external store page or return to the title
 * menu.
 */
using UnityEngine;

public class NMenuDemoInfo : NMenu
{
	public override void NOpen()
	{
		base.NOpen();
		base.PlayAnimation("NMenuPopupIn");
		base.OpenChildMenu("NMenuInfoNews", false);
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

	/// <summary>
	/// The out animation starts before base closing begins, so IsReadyToFinishClosing keeps
	/// returning false until that animation stops.
	/// </summary>
	protected override void InternalStartClosing()
	{
		base.PlayAnimation("NMenuPopupOut");
		base.InternalStartClosing();
	}

	public void OnJAMButton()
	{
		NMenuManager.GetInstance().PlayMenuButtonConfirm();
		Application.OpenURL("http://itunes.apple.com/app/jam-jets-aliens-missiles/id557881379?mt=8");
	}

	public void OnCloseButton()
	{
		NMenuManager.GetInstance().PlayMenuButtonConfirm();
		NMenuManager.GetInstance().OpenMenu("NMenuTitle", true);
	}
}

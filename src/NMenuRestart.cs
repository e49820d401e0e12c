/*
 * Popup with two restart choices that both go through RestartStage, differing only in whether the
 * checkpoint is used. In and out animations gate when opening and closing may finish.
 */
using UnityEngine;

public class NMenuRestart : NMenu
{
	public override void NOpen()
	{
		base.NOpen();
		if (base.animation != null)
		{
			base.animation.Play("NMenuPopupIn");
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
			base.animation.Play("NMenuPopupOut");
		}
		base.InternalStartClosing();
	}

	/// <summary>
	/// Plays the confirm sound, flies the player out, sets the starting event ID, requests a
	/// restart after 1 second and closes this menu through the HUD.
	/// </summary>
	private void RestartStage(bool bCheckpoint)
	{
		GameDirector instance = GameDirector.GetInstance();
		instance.NAudioManager.PlayMenuButtonConfirm();
		instance.Player.DoFlyOut();
		// The checkpoint is used only if the game was not won; a won game restarts from -1 even
		// when the checkpoint button was pressed.
		if (bCheckpoint && !instance.mGameInstance.Victory)
		{
			NAppProfile.GetInstance().mStartingEventID = instance.mGameInstance.mCheckpointID;
		}
		else
		{
			NAppProfile.GetInstance().mStartingEventID = -1;
		}
		UnityEngine.Debug.Log("Setting restart stage event ID: " + NAppProfile.GetInstance().mStartingEventID);
		instance.RequestToRestartLevel(1f);
		GameDirector.GetInstance().NHUD.CloseMenu(this.mMenuName);
	}

	public void OnBeginButton()
	{
		this.RestartStage(false);
	}

	public void OnCheckpointButton()
	{
		this.RestartStage(true);
	}
}

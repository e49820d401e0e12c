/*
 * Popup menu for a profile error. Opening plays the in-animation and, inside a level (a
 * GameDirector exists), pauses the level and uses a reduced scale; closing plays the out-animation
 * and NClose unpauses. The restart button plays a confirm sound and, after 0.5 s, saves
 * everything, asks the profile manager to clear the active profile on validation, targets the main
 * menu and loads the loading scene.
 */
using UnityEngine;
using System.Collections;

public class NMenuProfileError : NMenu
{
	public override void NOpen()
	{
		base.NOpen();
		
		// Disable input of both menu and gamemanager
		animation.Play("NMenuPopupIn");
		if(GameDirector.GetInstance()!=null)
		{
			GameDirector.GetInstance().PauseLevel();
			gameObject.transform.localScale = new Vector3(0.117187f, 0.117187f, 0.117187f);
		}
		else
		{
			gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}
	}

	protected override bool IsReadyToFinishOpening()
	{
		if(base.IsReadyToFinishOpening())
		{
			return !animation.isPlaying;
		}
		return false;
	}
	
	protected override bool IsReadyToFinishClosing()
	{
		if(base.IsReadyToFinishClosing())
		{
			return !animation.isPlaying;
		}
		return false;
	}
	
	protected override void InternalStartClosing()
	{
		animation.Play("NMenuPopupOut");
		// The out-animation starts before the base close, so IsReadyToFinishClosing waits for it
		// to finish.
		base.InternalStartClosing();
	}

	public override void NClose()
	{
		if(GameDirector.GetInstance()!=null)
		{
			GameDirector.GetInstance().UnpauseLevel();
		}
		
		base.NClose();
	}
	
	//=================================================
	// Button callbacks
	// =================================================
	public void OnRestartGameButton()
	{
		Debug.Log("Restarting to menu due to profile switch.");
		
		// Play a sound
		if(NMenuManager.GetInstance()!=null)
		{
			NMenuManager.GetInstance().PlayMenuButtonConfirm();
		}
		else if(GameDirector.GetInstance()!=null)
		{
			GameDirector.GetInstance().NAudioManager.PlayMenuButtonConfirm();
		}
		
		// The 0.5 s delay lets the confirm sound start before the scene load.
		StartCoroutine(DelayRestartToMenu(0.5f));
	}
	
	private IEnumerator DelayRestartToMenu(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
	
		// Save all settings that were used
		NAppProfile.GetInstance().SaveAll(true);
		
		// Now lets return to the main menu where we run the validity check
		NAppProfile instance = NAppProfile.GetInstance();
		instance.PlayerProfileManager.ClearActivePlayerProfileOnValidation = true;
		instance.SetNextStageNameDifficulty(NStageProfile.NStageIndex.NSTAGE_MAINMENU,1);
		// The stage and first menu name are set before LoadLevel so they are in place for the next
		// scene.
		instance.mMainMenuFirstMenuName = "NMenuTitle";
		Application.LoadLevel(LevelLoadManager.LoadingLevelScene);
	}

}

/*
 * Shows queued achievement names one at a time in a popup. AddPendingAchievement appends to the
 * queue and, when nothing is being shown, calls ShowNext. ShowNext takes the head of the queue,
 * activates the popup and, after 0.2 s, plays the animation and a sound. OpenIt and CloseIt gate
 * the whole flow through mOpened, so items queued while closed wait until OpenIt.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NAchievementPopup : MonoBehaviour 
{
	// Variables
	public UILabel mNameLabel = null;
	private bool mOpened = false;
	/// <summary>
	/// FIFO queue: ShowNext always consumes index 0, so achievements appear in the order they were
	/// added.
	/// </summary>
	private List<NAchievementsProfile.NAchievement> mPendingAchievements = new List<NAchievementsProfile.NAchievement>();
	/// <summary>
	/// While true, AddPendingAchievement only queues; the item is shown on a later ShowNext call.
	/// Reset by OpenIt and HidePopup.
	/// </summary>
	private bool mPlaying = false;

	// Functions
	public void OpenIt()
	{
		mOpened = true;
		mPlaying = false;
		ShowNext();
	}
	
	public void CloseIt()
	{
		HidePopup();
		
		// Empty out any pending
		mPendingAchievements.Clear();
		// Clearing the queue before dropping mOpened means achievements added before this call are
		// discarded rather than shown on the next OpenIt.
		mOpened = false;
	}

	public void ShowNext()
	{
		// When closed or the queue is empty, the popup is hidden instead; an AddPendingAchievement
		// while closed therefore only hides the popup and leaves the item queued.
		if(mOpened && (mPendingAchievements.Count>0))
		{
			mNameLabel.text = mPendingAchievements[0].mMenuName;
			mPendingAchievements.RemoveAt(0);
			
			if(!gameObject.activeSelf)
			{
				NGUITools.SetActive(this.gameObject, true);
			}
			
			mPlaying = true;
			// StartCoroutine needs an object active in the hierarchy; under an inactive parent the
			// delayed animation and sound are skipped, though mPlaying stays true.
			if(this.gameObject.activeInHierarchy)
			{
				StartCoroutine(DelayedShowNext(0.2f));
			}
		}
		else
		{
			HidePopup();
		}
	}
	
	public void HidePopup()
	{
		mPlaying = false;
		// Stopping a running animation first keeps it from continuing on an object that is about
		// to be disabled.
		if(animation.isPlaying)
		{
			animation.Stop();
		}
		
		if(gameObject.activeSelf && this.gameObject.activeInHierarchy)
		{
			StartCoroutine(DisablePopup());
		}
	}
	
	private IEnumerator DisablePopup()
	{
		// Deactivation waits for the end of the current frame rather than happening inside this
		// call.
		yield return new WaitForEndOfFrame();
		NGUITools.SetActive(gameObject, false);
	}
	
	
	public void AddPendingAchievement(NAchievementsProfile.NAchievement achievement)
	{
		mPendingAchievements.Add(achievement);
		if(!mPlaying)
		{
			ShowNext();
		}
	}
	
	private IEnumerator DelayedShowNext(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		animation.Play("NMenuAchievementPopupAnim");
		// The in-level audio manager is preferred, then the menu one; with neither instance the
		// animation plays without sound.
		if(GameDirector.GetInstance()!=null)
		{
			GameDirector.GetInstance().NAudioManager.PlayMenuButtonAchievement();
		}
		else if(NMenuManager.GetInstance()!=null)
		{
			NMenuManager.GetInstance().NAudioManager.PlayMenuButtonAchievement();
		}
	}
}

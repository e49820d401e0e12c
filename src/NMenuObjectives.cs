/*
 * Shows the player's rank as up to seven stars and up to three objective boxes. RefreshFromProfile
 * promotes the rank at most one step when enough objectives are completed, and draws gold stars
 * for earned ones and tinted white stars for those still needed. It then fills the boxes in order:
 * pending-completed objectives, which are marked completed and animate out; active ones; and
 * pending-active ones, which are marked active and slide in from the right. Each box reports the
 * end of its animation through ObjectiveFinishedAnimation, which counts mAnimationsToWaitToRefresh
 * down and, at zero after a completion, refreshes again to show the next state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NMenuObjectiveBox : MonoBehaviour 
{
	public NObjectivesProfile.NObjectivesInfo mObjectiveInfo = null;
	public UILabel mDescriptionText = null;
	public UILabel mProgressText = null;
	public UISlider mSlider = null;
	public NMenuObjectives mParentMenu = null;
	
	/// <summary>
	/// Remembers which animation was last played so AnimationFinished can tell the parent the
	/// direction.
	/// </summary>
	private bool mAnimateOut = false;
	public void Setup(NObjectivesProfile.NObjectivesInfo objInfo)
	{
		mObjectiveInfo = objInfo;
		
		mDescriptionText.text = objInfo.mDescription;
		mProgressText.text = objInfo.mValue.ToString() + "/" + objInfo.mTargetValue.ToString();
		// Float division: value 3 with target 4 gives a slider value of 0.75; a target of 0 yields
		// infinity or NaN instead of throwing.
		float newValue = (float)objInfo.mValue / (float)objInfo.mTargetValue;
		mSlider.sliderValue = newValue;
	}
	
	public void AnimateOut()
	{
		mAnimateOut = true;
		animation.Play("NMenuObjectiveBoxOut");
	}
	public void AnimateIn()
	{
		mAnimateOut = false;
		animation.Play("NMenuObjectiveBoxIn");
	}
	public void AnimationFinished()
	{
		mParentMenu.ObjectiveFinishedAnimation(this, mAnimateOut);
	}
}

public class NMenuObjectives : NMenu 
{
	private const int MAX_STARS = 7;
	public UILabel mRank = null;
	public UISprite[] mStars = new UISprite[MAX_STARS];
	
	public NMenuObjectiveBox[] mObjectiveBoxes = new NMenuObjectiveBox[3];
	private Vector3 mBoxRightPosition = new Vector3(1200.0f, 0.0f, 0.0f);
	private Vector3 mBoxDefaultPosition = new Vector3(0.0f, 0.0f, 0.0f);
	
	/// <summary>
	/// Number of box animations started by the last refresh that have not yet reported back.
	/// </summary>
	private int mAnimationsToWaitToRefresh = 0;
	/// <summary>
	/// Set only when a pending-completed objective was shown, so a refresh with only slide-ins does
	/// not trigger another one.
	/// </summary>
	private bool mDoRefreshProfile = false;
	
	public override void NOpen()
	{
		base.NOpen();
		// Resetting here drops any countdown left from an earlier opening, which would otherwise
		// block the refresh below.
		mAnimationsToWaitToRefresh = 0;
		mDoRefreshProfile = false;
		RefreshFromProfile();
	}
	
	// Resolve when a menu is done opening/closing
	// ================================================================
	protected override bool IsReadyToFinishOpening()
	{
		if(base.IsReadyToFinishOpening())
		{
			// Opening finishes only once the base menu is ready and no menu animation is playing.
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
		base.InternalStartClosing();
	}
	
	public void RefreshFromProfile()
	{
		// Clear pre-existing stuff
		for(int boxNum = 0; boxNum < mObjectiveBoxes.Length; ++boxNum)
		{
			NGUITools.SetActive(mObjectiveBoxes[boxNum].gameObject, false);
		}

		// We've already initiated a refresh, don't refresh until meeting the 'Refresh' criteria
		if(mAnimationsToWaitToRefresh > 0)
		{
			// While animations from an earlier refresh are still counting down, this call only
			// hides the boxes; the last ObjectiveFinishedAnimation triggers the real refresh.
			return;
		}
		mAnimationsToWaitToRefresh = 0;
		mDoRefreshProfile = false;
		
		// Get the profile
		NPlayerProfile playerProfile = NAppProfile.GetInstance().ActivePlayerProfile;
		NObjectivesProfile objProfile = playerProfile.ObjectivesProfile;
		if(objProfile == null)
		{
			return;
		}
		
		// See if we have any more ranks to increment to
		int rank = playerProfile.PlayerRank;
		NPlayerProfile.RankInfo rankInfo = NPlayerProfile.GetRank(rank);
		int numRequired = rankInfo.mRequiredStars;
		int numCompleted = objProfile.NumCompleted;
		// At most one promotion per call. At the last rank GetRank returns null and the method
		// returns before drawing stars or boxes.
		if(numCompleted >= numRequired)
		{
			// Increment rank
			rankInfo = NPlayerProfile.GetRank(rank + 1);
			if(rankInfo == null)
			{
				return;
			}
			++rank;
			
			// Save the new rank
			playerProfile.PlayerRank = rank;
			Debug.Log("New Rank: " + rank);
		}
		
		// Now get the number of stars required and then show the number of objectives max
		int previousRequired = 0;
		if(rank > 0)
		{
			NPlayerProfile.RankInfo prevRankInfo = NPlayerProfile.GetRank(rank - 1);
			if(prevRankInfo != null)
			{
				previousRequired = prevRankInfo.mRequiredStars;
			}
		}
		numRequired = rankInfo.mRequiredStars - previousRequired;
		// Required stars are cumulative per rank, so counts are made relative to the previous
		// rank. Example: rank 2 needs 9 and rank 3 needs 12 gives 3 required; 10 completed plus 1
		// pending minus 9 gives 2 completed and 1 needed.
		numCompleted = objProfile.NumCompleted + objProfile.NumPendingCompleted - previousRequired;
		int numNeeded = numRequired - numCompleted;
		Debug.Log("required: " + numRequired + ", completed: " + numCompleted + ", needed: " + numNeeded);
		
		int i = 0;
		int starIndex = 0;
		if(numNeeded > 0)
		{
			// Ensure there are enough objectives
			objProfile.SetPendingActiveObjectives(numNeeded);
		}
		mRank.text = rankInfo.mRankName;
		// Pending completions are drawn as still needed here and turned gold later, as their boxes
		// are shown. With the example above, star 0 is gold and stars 1 and 2 are white until the
		// pending loop turns star 1 gold.
		for(; i < numCompleted - objProfile.NumPendingCompleted; ++i)
		{
			NGUITools.SetActive(mStars[i].gameObject, true);
			mStars[i].spriteName = "GoldStar";
			mStars[i].color = Color.white;
			++starIndex;
		}
		
		// Add the 'needed' number of stars
		for(; i < numRequired; ++i)
		{
			NGUITools.SetActive(mStars[i].gameObject, true);
			mStars[i].spriteName = "WhiteStar";
			mStars[i].color = new Color(1.0f, 0xb1 / 255f, 0.0f);
		}
		
		// Turn off unused stars
		for(; i < MAX_STARS; ++i)
		{
			NGUITools.SetActive(mStars[i].gameObject, false);
		}
		
		// Refresh the boxes
		int boxIndex = 0;
		float delayTime = 1.0f;
		
		// Fill in what's been completed first
		List<NObjectivesProfile.NObjectivesInfo> objList = objProfile.GetObjectivesList(NObjectivesProfile.NObjectiveState.NOBJ_PENDING_COMPLETED, mObjectiveBoxes.Length);
		int numElements = objList.Count;
		for(i = 0; i < numElements; ++i)
		{
			// Update any star predictions to gold
			if(starIndex < MAX_STARS)
			{
				mStars[starIndex].spriteName = "GoldStar";
				mStars[starIndex].color = Color.white;
				++starIndex;
			}
			
			// Turn off pending stuff
			objProfile.SetCompleted(objList[i]);
			NGUITools.SetActive(mObjectiveBoxes[boxIndex].gameObject, true);
			mObjectiveBoxes[boxIndex].Setup(objList[i]);
			mObjectiveBoxes[boxIndex].transform.localPosition = mBoxDefaultPosition;
			mDoRefreshProfile = true;
			++mAnimationsToWaitToRefresh;
			// Delays start at 1.0 s and grow by 0.5 s per box across both the out and in loops, so
			// boxes animate one after another.
			StartCoroutine(DelayedAnimateOut(mObjectiveBoxes[boxIndex], delayTime));
			delayTime += 0.5f;
			
			// Advance
			++boxIndex;
		}
		
		// Now see if we need fill in active
		if(boxIndex < mObjectiveBoxes.Length)
		{
			objList = objProfile.GetObjectivesList(NObjectivesProfile.NObjectiveState.NOBJ_ACTIVE, mObjectiveBoxes.Length - boxIndex);
			numElements = objList.Count;
			for(i = 0; i < numElements; ++i)
			{
				NGUITools.SetActive(mObjectiveBoxes[boxIndex].gameObject, true);
				mObjectiveBoxes[boxIndex].Setup(objList[i]);
				mObjectiveBoxes[boxIndex].transform.localPosition = mBoxDefaultPosition;
				
				// Advance
				++boxIndex;
			}
			
			// Check for pending active
			if(boxIndex < mObjectiveBoxes.Length)
			{
				objList = objProfile.GetObjectivesList(NObjectivesProfile.NObjectiveState.NOBJ_PENDING_ACTIVE, mObjectiveBoxes.Length - boxIndex);
				numElements = objList.Count;
				for(i = 0; i < numElements; ++i)
				{
					// Make active
					objProfile.SetActive(objList[i]);
					
					// Display the content
					NGUITools.SetActive(mObjectiveBoxes[boxIndex].gameObject, true);
					mObjectiveBoxes[boxIndex].Setup(objList[i]);
					// Boxes start 1200 units to the right so the in-animation slides them into
					// place.
					mObjectiveBoxes[boxIndex].transform.localPosition = mBoxRightPosition;
					
					// Animate
					++mAnimationsToWaitToRefresh;
					StartCoroutine(DelayedAnimateIn(mObjectiveBoxes[boxIndex], delayTime));
					delayTime += 0.5f;
					
					// Advance
					++boxIndex;
				}
			}
		}
	}
	
	// Callback functions are below
	// ================================================================
	public void OnCloseMenu()
	{
	}
	
	public void ObjectiveFinishedAnimation(NMenuObjectiveBox objBox, bool bOut)
	{
		if(IsMenuOpening || IsMenuOpened)
		{
			// Reports that arrive while the menu is not opening or opened are ignored and the
			// counter is left as is; NOpen resets it.
			--mAnimationsToWaitToRefresh;
			if((mAnimationsToWaitToRefresh == 0) && (mDoRefreshProfile))
			{
				RefreshFromProfile();
			}
		}
	}
	
	public IEnumerator DelayedAnimateIn(NMenuObjectiveBox box, float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		box.AnimateIn();
	}
	
	public IEnumerator DelayedAnimateOut(NMenuObjectiveBox box, float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		box.AnimateOut();
	}
}

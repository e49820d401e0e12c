/*
 * Counts a label's number up from a start value to a target, stepping by an increment after each
 * delay while a looping score-roll sound plays. It has no Update of its own, so an owner must call
 * Tick every frame. SetupAnimation prepares the values and the sound, and StartAnimation starts
 * the sound. Reaching the target, or calling FinishIt, shows the exact target and sends the
 * completion callback.
 */
using UnityEngine;

public class NTextNumAnimator : MonoBehaviour 
{	
	public UILabel mLabel;
	
	private int mTargetNum;
	private int mCurrentNum;
	private int mIncrement;
	private float mAnimDelay;
	private float mAnimTimer = 0.0f;
	private bool mAnimate = false;
	private bool mPaused;
	
	AudioSource mSoundScoreRoll;	
	
	// Callbacks
	public GameObject mCallbackTarget;
	public string mCallbackFunctionName;
	
	public void SetupAnimation(int targetNum, int startingNum, int increment, float animDelay, GameObject callbackGO, string callbackName)
	{
		mCurrentNum = startingNum;
		mIncrement = increment;
		
		SetTarget(targetNum);
		
		if (mLabel == null) {
			mLabel = gameObject.GetComponent<UILabel>();	
		}
		
		mLabel.text = mCurrentNum.ToString();
		mAnimDelay = animDelay;
		// The timer starts full, so the first step waits one whole delay.
		mAnimTimer = animDelay;
		
		// SetTarget switched animation on; it is switched back off here so counting waits for
		// StartAnimation.
		mAnimate = false;
		mPaused = false;
		
		mCallbackTarget = callbackGO;
		mCallbackFunctionName = callbackName;
		
		// The sound source is created once per object and reused by later setups.
		if (mSoundScoreRoll == null) {
			AudioManager audioManager = GameDirector.GetInstance().NAudioManager;
			mSoundScoreRoll = audioManager.AddSoundSource(gameObject);
			mSoundScoreRoll.clip = audioManager.mSoundScoreRoll;
			mSoundScoreRoll.loop = true;
		}	
	}
	
	public void SetTarget(int targetNum)
	{
		mTargetNum = targetNum;
		mAnimate = true;
		
		// Step size scales with the gap. A gap of 50 gives 50/100 = 0, so the step is 5. A gap of
		// 2500 gives 25, so the step is 250, about 10 steps. A gap of 150 gives 1, so the step is
		// 5. A negative gap also uses 5.
		int diff = mTargetNum - mCurrentNum;
		int newIncrement = diff/100;
		
		if (newIncrement <= 1) {
			mIncrement = 5;
		}
		else {
			mIncrement = newIncrement * 10;	
		}
	}
	
	public void StartAnimation()
	{
		mAnimate = true;
		
		// The sound starts only if there is still counting left and it is not already playing.
		if (IsPlaying() && mSoundScoreRoll != null && mSoundScoreRoll.isPlaying == false) {
			mSoundScoreRoll.loop = true;
			GameDirector.GetInstance().NAudioManager.PlaySoundSource(mSoundScoreRoll, 0.5f);
		}
	}
	
	public void ResetAnimation()
	{
		mAnimTimer = mAnimDelay;
		mLabel.text = string.Empty;
		mAnimate = false;
		
		if (mSoundScoreRoll != null && mSoundScoreRoll.isPlaying) {
			// Allow it to play through
			mSoundScoreRoll.loop = false;
		}
	}
	
	public void SetPauseAnimation(bool bPause)
	{
		mPaused = bPause;
	
		if (mSoundScoreRoll != null && mAnimate) {
			if (mPaused) {
				// Pausing lets the current loop of the sound finish instead of cutting it.
				// Resuming restarts the loop only while counting remains.
				mSoundScoreRoll.loop = false;
			}
			else if (IsPlaying()) {
				mSoundScoreRoll.loop = true;
				GameDirector.GetInstance().NAudioManager.PlaySoundSource(mSoundScoreRoll, 0.5f);
			}
		}
	}
	
	public bool IsPlaying()
	{
		return mAnimate && mCurrentNum < mTargetNum;
	}
	
	/// <summary>
	/// Called both by Tick and by callers skipping ahead. If the last step overshot, the overshoot
	/// never shows, because the label is set to the target itself.
	/// </summary>
	public void FinishIt()
	{
		mAnimTimer = mAnimDelay;
		mLabel.text = mTargetNum.ToString();
		mCurrentNum = mTargetNum;
		mAnimate = false;
		
		if (mSoundScoreRoll != null && mSoundScoreRoll.isPlaying) {
			// Allow it to play through
			mSoundScoreRoll.loop = false;
		}		
		
		if (mCallbackTarget != null) {
			mCallbackTarget.SendMessage(mCallbackFunctionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}		
	}
	
	public void Tick()
	{
		if (mAnimate && mPaused == false) {
			
			// If counting is on but the current value already reaches the target, the next Tick
			// finishes at once and fires the callback. FinishIt then turns counting off, so this
			// happens once.
			if (mCurrentNum < mTargetNum) {
				mAnimTimer -= Time.deltaTime;
			
				if (mAnimTimer <= 0) {
					mCurrentNum += mIncrement;
					
					if (mCurrentNum < mTargetNum) {
						mLabel.text = mCurrentNum.ToString();
						mAnimTimer = mAnimDelay;
					}
					else {
						FinishIt();
					}
				}
			}
			else {
				FinishIt();
			}
		}
	}
}

/*
 * Typewriter effect for a label. SetupAnimation stores the text, the per-character delay and a
 * completion callback, and StartAnimation begins the reveal. Update then shows one more character
 * each time the delay elapses. When the last character appears, or SkipToFinish shows the whole
 * text at once, the callback method is sent to its target. Pausing freezes the timer without
 * losing progress.
 */
using UnityEngine;

public class NTextAnimator : MonoBehaviour {
	
	public UILabel mLabel;
	
	// Text to animate
	private string mText;
	private float mDisplayDelay;
	
	// Animation values
	private float mDisplayTimer = 0.0f;
	private int mNextIndex = 0;
	private int mTextLength = 0;
	private bool mAnimate = false;
	private bool mPaused;
	
	// Callbacks
	public GameObject mCallbackTarget;
	public string mCallbackFunctionName;
	
	public void SetupAnimation(string text, float displayDelay, GameObject callbackTarget, string callbackFunctionName)
	{
		mText = text;
		mDisplayDelay = displayDelay;
		
		mLabel.text = string.Empty;
		
		mDisplayTimer = 0.0f;
		mNextIndex = 0;
		mTextLength = mText.Length;
		// Setup leaves the animation stopped, so StartAnimation is still needed.
		mAnimate = false;
		
		mCallbackTarget = callbackTarget;
		mCallbackFunctionName = callbackFunctionName;
	}
	
	public void StartAnimation()
	{
		mAnimate = true;
	}
	
	public void ResetAnimation()
	{
		mDisplayTimer = 0.0f;
		mLabel.text = string.Empty;
		mNextIndex = 0;
		// Zeroing the length makes IsPlaying false and stops Update. After this, StartAnimation
		// alone does nothing until SetupAnimation runs again.
		mTextLength = 0;
		mAnimate = false;
	}
	
	public void SetPauseAnimation(bool bPause)
	{
		mPaused = bPause;
	}
	
	public bool IsPlaying()
	{
		return mAnimate && mNextIndex < mTextLength;
	}
	
	public void SkipToFinish()
	{
		mDisplayTimer = 0.0f;
		mLabel.text = mText;
		// Clears the length just as ResetAnimation does. The callback is sent on every call, even
		// if the text had already finished.
		mNextIndex = 0;
		mTextLength = 0;
		mAnimate = false;
		
		if (mCallbackTarget != null) {
			mCallbackTarget.SendMessage(mCallbackFunctionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void Start () {
	}
	
	void Update () {
		
		if (mAnimate && mPaused == false && mNextIndex < mTextLength) {
			mDisplayTimer += Time.deltaTime;
			
			// At most one character appears per frame, so short delays are capped by the frame
			// rate. For example, a delay of 0.01 at 30 fps still reveals only 30 characters a
			// second.
			if (mDisplayTimer >= mDisplayDelay) {
				
				mNextIndex += 1;
				mLabel.text = mText.Substring(0, mNextIndex);
				
				// The timer resets to zero instead of subtracting the delay, so any time left over
				// past the delay is dropped.
				if (mNextIndex < mTextLength) {
					mDisplayTimer = 0;
				}
				else if (mCallbackTarget != null) {
					mCallbackTarget.SendMessage(mCallbackFunctionName, gameObject, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
}

/*
 * One splash-screen logo whose visibility is its panel's alpha, exposed through Alpha and zeroed
 * by NReset. NShow only plays the optional sound. The audio source is prepared in Start, so
 * calling NShow before Start plays nothing.
 */
using UnityEngine;

public class NSplashLogo : MonoBehaviour 
{
	public UIPanel mPanel;
	public float mDisplayTime;
	public bool mDemoOnly;
	public NPlatform.NMARKET mTargetMarket;
	
	// Sound
	public AudioClip mSoundClip;
	private AudioSource mSoundAudioSource;
	
	private void Start()
	{
		if (mSoundClip != null) {
			mSoundAudioSource = gameObject.GetComponent<AudioSource>();
			if (mSoundAudioSource == null) {
				// Reuses an AudioSource already on the object and adds one only when none is
				// present.
				mSoundAudioSource = gameObject.AddComponent<AudioSource>();	
			}
			
			mSoundAudioSource.clip = mSoundClip;	
		}		
	}
	
	public void NReset()
	{
		mPanel.alpha = 0.0f;
	}
	
	public void NShow()
	{
		if (mSoundAudioSource != null) {
			// Unity reads this argument as a delay in samples at 44.1 kHz, so the sound starts
			// roughly half a second later.
			mSoundAudioSource.Play(22000);
		}
	}
	
	public float Alpha {
		get {
			return mPanel.alpha;
		}
		set {
			mPanel.alpha = value;
		}
	}
}

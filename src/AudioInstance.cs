/*
 * Wraps one AudioSource on the same object, adding it in Awake if absent and turning off
 * play-on-awake, so a clip can be assigned with Activate, played at a chosen volume, and cleared
 * with Deactivate.
 */
using UnityEngine;

public class AudioInstance : MonoBehaviour
{
	private AudioSource 	mAudioSource;
		
	private void Awake()
	{
		mAudioSource			= gameObject.GetComponent<AudioSource>();
		
		if(mAudioSource == null)
		{
			mAudioSource			= gameObject.AddComponent<AudioSource>();
		}
		
		mAudioSource.playOnAwake = false;
	}
	
	public void Activate(AudioClip audioClip)
	{
	    mAudioSource.clip = audioClip;
	}
	
	public void Deactivate()
	{
		Stop();
		
		mAudioSource.clip = null;
	}
	
	public void Play(float volume)
	{
		// A call while the clip is already playing is ignored, so the volume is not changed
		// mid-sound.
		if(mAudioSource.clip != null && !mAudioSource.isPlaying)
		{
	    	mAudioSource.volume = volume;

			mAudioSource.Play();
		}
	}
	
	public void Stop()
	{
		mAudioSource.Stop();
	}
	
	public bool IsPlaying
	{
		get {return mAudioSource.isPlaying;}
	}
}

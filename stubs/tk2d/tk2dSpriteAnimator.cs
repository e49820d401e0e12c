// Stand-in for 2D Toolkit: the animator that plays library clips on the sprite of its object in the frame loop.
using System;
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
	public tk2dSpriteAnimation Library;
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;

	tk2dSpriteAnimationClip mClip;
	bool mPlaying;
	float mTime;
	int mStep;

	public bool IsPlaying(string name) { return mPlaying && mClip != null && mClip.name == name; }

	// Starts the clip from its first frame; that frame's event fires on the next Update.
	public void Play(string name)
	{
		tk2dSpriteAnimationClip clip = Library != null ? Library.GetClipByName(name) : null;
		if (clip == null) { Debug.LogWarning("tk2dSpriteAnimator: no clip named " + name); return; }
		mClip = clip;
		mTime = 0f;
		mStep = -1;
		mPlaying = clip.frames.Length > 0;
		if (mPlaying) ShowFrame(0);
	}

	void ShowFrame(int f)
	{
		tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
		if (sprite != null) sprite.SetSprite(mClip.frames[f].spriteId);
	}

	void Update()
	{
		if (tk2dAnimatedSprite.g_paused || !mPlaying) return;
		mTime += Time.deltaTime;
		// Walk every frame step reached this update; a callback may Play or Stop, so re-read the state each step.
		while (mPlaying && mStep < (int)(mTime * mClip.fps))
		{
			tk2dSpriteAnimationClip clip = mClip;
			int f = clip.FrameAtStep(++mStep);
			if (f < 0)
			{
				mPlaying = false;
				if (AnimationCompleted != null) AnimationCompleted(this, clip);
				break;
			}
			ShowFrame(f);
			if (clip.frames[f].triggerEvent && AnimationEventTriggered != null)
				AnimationEventTriggered(this, clip, f);
		}
	}
}

// Stand-in for 2D Toolkit: a sprite that plays clips from its library frame by frame in the frame loop.
using System;
using UnityEngine;

public class tk2dAnimatedSprite : tk2dSprite
{
	public static bool g_paused;

	public tk2dSpriteAnimation anim;
	public int clipId;
	public Action<tk2dAnimatedSprite, int> animationCompleteDelegate;
	public Action<tk2dAnimatedSprite, tk2dSpriteAnimationClip, tk2dSpriteAnimationFrame, int> animationEventDelegate;

	bool mPlaying;
	float mTime;
	int mStep;

	public bool Playing { get { return mPlaying; } }

	public void Play(string name)
	{
		int id = anim != null ? anim.GetClipIdByName(name) : -1;
		if (id < 0) { Debug.LogWarning("tk2dAnimatedSprite: no clip named " + name); return; }
		Play(id);
	}

	// Starts the clip from its first frame; that frame's event fires on the next Update.
	public void Play(int id)
	{
		clipId = id;
		tk2dSpriteAnimationClip clip = anim.clips[id];
		mTime = 0f;
		mStep = -1;
		mPlaying = clip.frames.Length > 0;
		if (mPlaying) spriteId = clip.frames[0].spriteId;
	}

	public void Stop() { mPlaying = false; }

	void Update()
	{
		if (g_paused || !mPlaying) return;
		mTime += Time.deltaTime;
		// Walk every frame step reached this update; a callback may Play or Stop, so re-read the state each step.
		while (mPlaying && mStep < (int)(mTime * anim.clips[clipId].fps))
		{
			tk2dSpriteAnimationClip clip = anim.clips[clipId];
			int f = clip.FrameAtStep(++mStep);
			if (f < 0)
			{
				mPlaying = false;
				if (animationCompleteDelegate != null) animationCompleteDelegate(this, clipId);
				break;
			}
			spriteId = clip.frames[f].spriteId;
			if (clip.frames[f].triggerEvent && animationEventDelegate != null)
				animationEventDelegate(this, clip, clip.frames[f], f);
		}
	}
}

// Stand-in for 2D Toolkit: an animation clip (name, frames, frames per second, wrap mode).
[System.Serializable]
public class tk2dSpriteAnimationClip
{
	public enum WrapMode { Loop, Once }

	public string name;
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30f;
	public WrapMode wrapMode = WrapMode.Loop;

	// Frame index shown at the given frame step since play started, or -1 once a Once clip has run out.
	public int FrameAtStep(int step)
	{
		int n = frames.Length;
		if (n == 0) return -1;
		switch (wrapMode)
		{
			case WrapMode.Loop: return step % n;
			default: return step < n ? step : -1;
		}
	}
}

// Stand-in for 2D Toolkit: one frame of an animation clip (the sprite it shows, whether it fires an event).
[System.Serializable]
public class tk2dSpriteAnimationFrame
{
	public int spriteId;
	public bool triggerEvent;
}

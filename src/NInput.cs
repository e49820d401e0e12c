/// <summary>
/// Touch input types shared by the menus and controls.
/// </summary>
public static class NInput
{
	/// <summary>
	/// Where a finger is in its press: down this frame, moving, held still, or lifted.
	/// </summary>
	public enum NTouchState
	{
		NTOUCH_STATE_NONE,
		NTOUCH_STATE_BEGAN,
		NTOUCH_STATE_MOVED,
		NTOUCH_STATE_STATIONARY,
		NTOUCH_STATE_ENDED,
	}
}

// Stand-in for the Unity engine: makes a coroutine wait for the end of the frame.
namespace UnityEngine
{
	public sealed class WaitForEndOfFrame : YieldInstruction { }
}

// Stand-in for the Unity engine: an event on an animation clip; when playback passes its time, the Animation sends functionName to its object.
namespace UnityEngine
{
	public class AnimationEvent
	{
		public string functionName;
		public float time;
	}
}

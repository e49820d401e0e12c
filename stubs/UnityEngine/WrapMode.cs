// Stand-in for the Unity engine: what an animation does at its end, and the Animation component's other modes.
namespace UnityEngine
{
	public enum WrapMode { Default = 0, Loop = 2 }
	public enum AnimationBlendMode { Blend = 0, Additive = 1 }
	public enum QueueMode { CompleteOthers = 0 }
}

// Stand-in for the Unity engine: an animation asset; only its length and wrap mode matter here.
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}
}

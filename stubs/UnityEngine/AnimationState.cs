// Stand-in for the Unity engine: one clip's playback in an Animation (time, speed, layer, on/off).
namespace UnityEngine
{
	public class AnimationState
	{
		internal string mBase;
		public string name { get; set; }
		public AnimationClip clip { get; internal set; }
		public bool enabled { get; set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public float weight { get; set; } = 1f;
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		public AnimationBlendMode blendMode { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }

		internal AnimationState(AnimationClip c, string n) { clip = c; name = mBase = n; wrapMode = c != null ? c.wrapMode : WrapMode.Default; }
	}
}

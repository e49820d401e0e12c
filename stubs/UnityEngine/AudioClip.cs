// Stand-in for the Unity engine: a sound asset; only its length matters here.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; set; }
		public bool isReadyToPlay { get { return true; } }
	}
}

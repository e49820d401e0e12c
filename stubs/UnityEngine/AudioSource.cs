// Stand-in for the Unity engine: plays a clip; keeps the state (playing until the clip's length has passed).
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop, playOnAwake = true;
		float mTime = -1f;

		public bool isPlaying { get { return mTime >= 0f; } }

		public void Play() { mTime = 0f; }
		public void Play(ulong delay) { Play(); }
		public void Stop() { mTime = -1f; }
		internal override void Activated() { if (playOnAwake && clip != null && enabled) Play(); }

		internal override void Tick(float dt)
		{
			if (!isPlaying) return;
			mTime += Time.unscaledDeltaTime * Mathf.Abs(pitch);
			float len = clip != null ? clip.length : 0f;
			if (mTime >= len) mTime = loop && len > 0f ? mTime % len : -1f;
		}
	}
}

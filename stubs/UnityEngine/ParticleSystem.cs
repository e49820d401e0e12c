// Stand-in for the Unity engine: a particle effect; keeps its play state (a non-looping one stops after its duration).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float emissionRate = 10f, duration = 5f;
		public bool enableEmission = true, loop = true, playOnAwake = true;
		float mTime;
		bool mPlaying, mPaused;

		public bool isPlaying { get { return mPlaying && !mPaused; } }

		public void Play() { if (!mPlaying) mTime = 0f; mPlaying = true; mPaused = false; }
		public void Stop() { mPlaying = mPaused = false; }
		public void Pause() { if (mPlaying) mPaused = true; }
		public void Clear() { }

		internal override void Activated() { if (playOnAwake) Play(); }
		internal override void Tick(float dt)
		{
			if (!isPlaying) return;
			mTime += dt;
			if (!loop && mTime >= duration) Stop();
		}
	}
}

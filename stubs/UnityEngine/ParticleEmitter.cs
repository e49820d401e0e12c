// Stand-in for the Unity engine: the older particle emitter.
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public void ClearParticles() { }
	}
}

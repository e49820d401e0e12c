// Stand-in for the Unity engine: the older particle emitter; keeps its emit switch.
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool enabled = true;

		public void ClearParticles() { }
	}
}

/*
 * A pooled spore projectile. It starts its particles on spawn and stops and clears them on
 * destroy, so a reused spore carries no old particles. DoExplosion does nothing.
 */
using UnityEngine;

using KingsRoadUtils;

public class CheggSpore : RocketAI {
	
	public ParticleSystem mParticleSystem;
	
	public override void Spawn (uint inParentNID, Vector3 inPos, int inDamage, float inSpeed, float inLifeTime, ProjectileAI.DAMAGE_AFFECTS inDamageAffects, bool inIsPlayerWeapon, Vector3 inAimDirection)
	{
		base.Spawn (inParentNID, inPos, inDamage, inSpeed, inLifeTime, inDamageAffects, inIsPlayerWeapon, inAimDirection);
		mParticleSystem.Play();
	}
	
	public override void Destroy()
	{
		mParticleSystem.Stop();
		mParticleSystem.Clear();
		base.Destroy();
	}
	
	public override void DoExplosion() {
	}
}

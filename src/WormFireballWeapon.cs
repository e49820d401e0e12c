/*
 * Weapon slot for the worm fireball that sets its name and starts not attacking on Spawn;
 * FireAtTarget does no work and returns true.
 */
using UnityEngine;

public class WormFireballWeapon : WeaponSystem
{			
	private bool			mAttacking;
	public Animation		mMeshAnimation;
	
	public bool IsAttacking
	{
		get{return mAttacking;}
	}
	
	public override void Spawn(uint inParentNID, NController inController, NInventoryWeaponProfile weaponProfile)
	{
		base.Spawn(inParentNID, inController, weaponProfile);
		
		mWeaponName		= "WormFireballWeapon";
		mAttacking		= false;
		
	}

	public override bool FireAtTarget(DamagebleTarget damageableTarget, ProjectileAI.DAMAGE_AFFECTS damageAffects)
	{
		return true;
	}
}

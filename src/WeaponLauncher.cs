/*
 * A projectile weapon that fires when asked and when its controller allows it. It reserves a
 * pooled pulse projectile, tells the controller the attack has started, and plays an attack
 * animation whose event spawns the shot along the configured aim direction. When the clip
 * completes, the weapon returns to idle and tells the controller the attack has finished. Without
 * an animation the shot fires immediately. A projectile still reserved when the weapon is
 * destroyed is flagged to destroy itself.
 */
using UnityEngine;


public class WeaponLauncher : WeaponSystem 
{
	bool mAttacking;
	public tk2dAnimatedSprite 	mAttackAnim;
	public ProjectileAI.DAMAGE_AFFECTS mDamageAffects;
	public Vector3 mAimDirection;
	
	PulseAI mPendingProjectileAI;
	
	//=======================================================================================
	
	
	public override void Spawn(uint inParentNID, NController inController, NInventoryWeaponProfile weaponProfile)
	{
		base.Spawn(inParentNID, inController, weaponProfile);
		
		mAttacking = false;
		mPendingProjectileAI = null;
	}
	
	public override void Destroy()
	{
		if(mPendingProjectileAI != null)
		{
			mPendingProjectileAI.SetDestroySelf();
			mPendingProjectileAI = null;
		}
		
		base.Destroy();
	}

	public override bool FireAtTarget(DamagebleTarget damageableTarget, ProjectileAI.DAMAGE_AFFECTS damageAffects)
	{
		
		NController controller = GetController();
		// A weapon that is busy or killed, or a controller that refuses to attack, returns true
		// without firing.
		if(mAttacking 
		|| Killed
		|| (controller != null && !controller.IsOkayToAttack()))
		{
			return true;
		}
		bool fired = false;
		if(mFireCooldown <= 0.0f 
		&& mPendingProjectileAI == null)
		{ 
			NPool nPool = NPool.GetInstance();
			NPoolGameObj prefab = nPool.GetFreeObject(mProjectilePrefab, true);
			if(prefab != null)
			{
				mPendingProjectileAI = prefab.CachedGameObject.GetComponent<PulseAI>();
				mPendingProjectileAI.SetSpawnPendingHold();
				
				mDamageAffects = damageAffects;
				if(controller != null)
				{
					// Paired with AttackFinishCallback, which is called when the attack clip
					// completes.
					controller.AttackStartCallback();
				}
				if(mAttackAnim != null)
				{
					mAttackAnim.Play("SA_Attack");
					mAttackAnim.animationEventDelegate = FireAnimEvent;
					mAttackAnim.animationCompleteDelegate = FireAnimCompleteDelegate;
					mAttacking = true;
					fired = true;
				}
				else
				{
					fired = DoFire();
				}
			}	
		}
		return fired;
	}
	
	bool DoFire()
	{
		if(mPendingProjectileAI != null)
		{
			Vector3 firePos = transform.position;
			
			mPendingProjectileAI.Spawn(NID, firePos, mDamage, mSpeed, mLifeTime, mDamageAffects, IsPlayerWeapon, mAimDirection);
			mPendingProjectileAI = null;
			// The cooldown jitters by up to half a second: a timer of 2 gives a value between 1.5
			// and 2.5.
			mFireCooldown = mFireTimer + Random.Range(-0.5f, 0.5f);
			return true;
		}
		return false;
	}
	
	private void FireAnimEvent(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip, tk2dSpriteAnimationFrame frame, int frameNum)
	{
		if(mAttacking
		&& !Killed)
		{
			DoFire();	
			// Clearing the delegate limits each attack to one shot, even if the clip has several
			// events.
			mAttackAnim.animationEventDelegate = null;
		}
	}
		
	private void FireAnimCompleteDelegate(tk2dAnimatedSprite sprite, int clipID)
	{
		if(mAttacking
		&& !Killed)
		{
			if(mAttackAnim != null)
			{
				mAttackAnim.Play("SA_Idle");
				mAttackAnim.animationCompleteDelegate = null;
			}
			mAttacking = false;
			// Drops any projectile still held after the clip, so the next FireAtTarget can reserve
			// a new one.
			mPendingProjectileAI = null;
			
			NController controller = GetController();
			if(controller != null)
			{
				controller.AttackFinishCallback();
			}
		}
	}
}

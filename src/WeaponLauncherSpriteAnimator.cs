/*
 * A projectile weapon with the same reserve, animate and fire cycle, driven through a
 * tk2dSpriteAnimator's AnimationEventTriggered and AnimationCompleted callbacks. FireAtTarget
 * reserves a pooled pulse projectile and signals the controller that the attack has started. The
 * first animation event spawns the shot along mAimDirection. Clip completion restores the idle
 * clip and signals that the attack has finished. Without an animator the shot fires immediately.
 */
using UnityEngine;


public class WeaponLauncherSpriteAnimator : WeaponSystem 
{
	bool mAttacking;
	public tk2dSpriteAnimator mSpriteAnim;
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
				// The projectile stays in a pending hold until DoFire calls Spawn on it.
				mPendingProjectileAI.SetSpawnPendingHold();
				
				mDamageAffects = damageAffects;
				if(controller != null)
				{
					controller.AttackStartCallback();
				}
				if(mSpriteAnim != null)
				{
					mSpriteAnim.Play("SA_Attack");
					mSpriteAnim.AnimationEventTriggered = FireAnimEvent;
					mSpriteAnim.AnimationCompleted = FireAnimCompleteDelegate;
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
	
	private void FireAnimEvent(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip, int frameNum)
	{
		if(mAttacking
		&& !Killed)
		{
			DoFire();	
			// Clearing the delegate lets only the clip's first event fire a shot.
			mSpriteAnim.AnimationEventTriggered = null;
		}
	}
		
	private void FireAnimCompleteDelegate(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip)
	{
		if(mAttacking
		&& !Killed)
		{
			if(mSpriteAnim != null)
			{
				mSpriteAnim.Play("SA_Idle");
				mSpriteAnim.AnimationCompleted = null;
			}
			mAttacking = false;
			// Drops any projectile still held, so a later FireAtTarget can reserve a new one.
			mPendingProjectileAI = null;
			
			NController controller = GetController();
			if(controller != null)
			{
				controller.AttackFinishCallback();
			}
		}
	}
}

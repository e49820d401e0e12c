/*
 * A projectile weapon that reserves a pooled pulse projectile in FireAtTarget, plays an attack
 * animation, and releases the shot from the animation's event callback, always aimed along
 * negative x. The pending projectile field links these steps. It is set when a shot is reserved
 * and cleared once the shot fires or the attack clip completes. If the weapon is destroyed while
 * still holding one, that projectile is flagged to destroy itself. Without an attack animation the
 * shot fires at once.
 */
using UnityEngine;


public class WeaponGeneralProjectile : WeaponSystem 
{
	bool mAttackingAnim;
	public tk2dAnimatedSprite 	mAttackAnim;
	
	private static Vector3 FIRE_AIM_DIR	= new Vector3(-1.0f, 0.0f, 0.0f);
	
	/// <summary>
	/// Fire timers per AI level, indexed by level minus one; an entry of zero keeps the default
	/// timer.
	/// </summary>
	public float[] mDifficultyFireRate = new float[3] {0.0f, 0.0f, 0.0f};
	
	
	ProjectileAI.DAMAGE_AFFECTS mDamageAffects;
	PulseAI mPendingProjectileAI;
	
	//=======================================================================================
	
	public override void Spawn(uint inParentNID, NController inController, NInventoryWeaponProfile weaponProfile)
	{
		base.Spawn(inParentNID, inController, weaponProfile);
		
		mAttackingAnim = false;
		mPendingProjectileAI = null;

		if(mAttackAnim != null)
		{
			mAttackAnim.Play("SA_Idle");
		}
		
		if(mAIController != null)
		{
			int aiLevel = mAIController.mAILevel;
			// Example: AI level 2 with rates {3, 2, 1} sets the fire timer to 2, while level 0 or
			// 4 leaves it unchanged.
			if(aiLevel >= 1 && aiLevel <= 3 && mDifficultyFireRate[aiLevel-1] > 0.0f)
			{
				mFireTimer = mDifficultyFireRate[aiLevel-1];
			}
		}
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
		// Returns true while an attack animation is running or the weapon is killed, the same
		// value as a successful shot.
		if(mAttackingAnim
		|| Killed)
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
				if(mAttackAnim != null)
				{
					mAttackAnim.Play("SA_Attack");
					mAttackAnim.animationEventDelegate = FireAnimEvent;
					mAttackAnim.animationCompleteDelegate = FireAnimCompleteDelegate;
					mAttackingAnim = true;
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
			
			PlayerController player = GameDirector.GetInstance().Player;
			if(player != null)
			{
				DamagebleTarget playerTarget = player.GetDamageableTarget();
				if(playerTarget != null)
				{
					mPendingProjectileAI.Spawn(NID, firePos, mDamage, mSpeed, mLifeTime, mDamageAffects, IsPlayerWeapon, FIRE_AIM_DIR);
				}
			}
			
			mPendingProjectileAI = null;
			
			// The cooldown jitters by up to 0.8 s either way: a timer of 3 gives a value between
			// 2.2 and 3.8.
			mFireCooldown = mFireTimer + Random.Range(-0.8f, 0.8f);
			return true;
		}
		return false;
	}
	
	private void FireAnimEvent(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip, tk2dSpriteAnimationFrame frame, int frameNum)
	{
		if(mAttackingAnim)
		{
			DoFire();	
			// Clearing the event delegate lets only the first event of the clip fire a shot.
			mAttackAnim.animationEventDelegate = null;
		}
	}
		
	private void FireAnimCompleteDelegate(tk2dAnimatedSprite sprite, int clipID)
	{
		if(mAttackingAnim
		&& !Killed)
		{
			if(mAttackAnim != null)
			{
				mAttackAnim.Play("SA_Idle");
				mAttackAnim.animationCompleteDelegate = null;
			}
			mAttackingAnim = false;
			mPendingProjectileAI = null;
			
		}
	}
}

/*
 * A secondary weapon that fires homing missiles on its own. Each tick, once the cooldown has run
 * out and ammo remains, it asks the game director for the closest damageable target within range
 * and launches a pooled missile at it. Spawn scales damage from the inventory level and subscribes
 * to missile and target messages. For the player weapon, Spawn also creates sound sources and tops
 * up the missile and explosion pools ahead of use. Destroy removes the same listeners.
 */
using UnityEngine;

public class WeaponAutoMissile : WeaponSystem 
{
	public float mMaxTargetRange;
	AudioSource	mSoundMissileEmpty;
	AudioSource	mSoundMissileLock;
	private int mNumMissilesFired;
	
	
	//=======================================================================================
	
	public override void InitializeWeapon()
	{
		// Called separately from Awake; besides setting the name and type, it resets ammo to 10
		// and sets the HUD sprite for the secondary slot.
		mWeaponName = NInventoryManager.NITEM_WEAPON_JET_MISSILE;
		mWeaponType = WeaponType.WEAPON_TYPE_SECONDARY;
		mAmmoCount = 10;
		GameDirector.GetInstance().NHUD.SetWeaponSprite((int)mWeaponType, "AmmoMissile");
	}
	
	public override void Awake()
	{
		base.Awake();
		
		mWeaponName = NInventoryManager.NITEM_WEAPON_JET_MISSILE;
		mWeaponType = WeaponType.WEAPON_TYPE_SECONDARY;
	}
	
	public override void Spawn(uint inParentNID, NController inController, NInventoryWeaponProfile weaponProfile)
	{
		base.Spawn(inParentNID, inController, weaponProfile);
		
		Messenger<uint, uint>.AddListener("Missile Destroyed", MissileDestroyed);
		Messenger<uint>.AddListener("Target Disabled", OnTargetDisabled);
		Messenger<uint>.AddListener("Target Destroyed", OnTargetDestroyed);
		mNumMissilesFired = 0;
		
		int inventoryValue = weaponProfile.CurrentValue;	
		// Damage grows by 8 per inventory level: level 1 gives 8, and level 3 gives 8 + 2 * 8 =
		// 24.
		mDamage = 8 + (inventoryValue-1) * 8;

		if(IsPlayerWeapon)
		{
			AudioManager nAudio = GameDirector.GetInstance().NAudioManager;
			if(mSoundMissileEmpty == null)
			{
				mSoundMissileEmpty = nAudio.AddSoundSource(CachedGameObject);
			}
			if(mSoundMissileLock == null)
			{
				mSoundMissileLock = nAudio.AddSoundSource(CachedGameObject);
			}
			mSoundMissileEmpty.clip = nAudio.mSoundMissileEmpty;
			mSoundMissileLock.clip = nAudio.mSoundMissileLock;
			
			NAppProfile nProfile = NAppProfile.GetInstance();
			if(nProfile.HQGraphics)
			{
				// The prefab path depends on the graphics setting, and the pool counts below are
				// taken for whichever path was chosen.
				mProjectilePrefab = "Prefab/Weapons/PFMissile";
			}
			else
			{
				mProjectilePrefab = "Prefab/Weapons/PFMissileTrail";
			}
			// Only the shortfall is added: a limit of 8 with 3 already pooled preinstantiates 5.
			int existingPooledMissile = NPool.GetInstance().GetNumberOfPoolObjects(mProjectilePrefab);
			
			// Preinstantiate missiles. This has to be in the main thread, so the 2nd realization file does not get loaded at a random time.	
			if(existingPooledMissile < mMaxProjectilePoolCount)
			{
				NPool.GetInstance().PreInstantiate(mProjectilePrefab, mMaxProjectilePoolCount-existingPooledMissile);
				Debug.Log("Preinstantiating missile prefab. Total = " + (mMaxProjectilePoolCount-existingPooledMissile));
			}
			
			string explosionPrefab = "Prefab/FX/PFExplosion";
			// The explosion pool is checked against the same limit as the missiles, reusing the
			// same count variable.
			existingPooledMissile = NPool.GetInstance().GetNumberOfPoolObjects(explosionPrefab);
			// Preinstantiate explosions used by missile. This has to be in the main thread, so the 2nd realization file does not get loaded at a random time.	
			if(existingPooledMissile < mMaxProjectilePoolCount)
			{
				NPool.GetInstance().PreInstantiate(explosionPrefab, mMaxProjectilePoolCount-existingPooledMissile);
				Debug.Log("Preinstantiating missile explosion prefab. Total = " + (mMaxProjectilePoolCount-existingPooledMissile));
			}
		}
	}
	
	public override void Destroy()
	{
		// These calls must mirror the three AddListener calls in Spawn, with the same message
		// names and handlers, or the subscriptions would outlive the weapon.
		Messenger<uint, uint>.RemoveListener("Missile Destroyed", MissileDestroyed);
		Messenger<uint>.RemoveListener("Target Disabled", OnTargetDisabled);
		Messenger<uint>.RemoveListener("Target Destroyed", OnTargetDestroyed);
		base.Destroy();
	}
	
	public void MissileDestroyed(uint inNID, uint inParentNID)
	{
		// Only missiles whose parent NID equals this weapon's NID change the counter.
		if(NID == inParentNID)
		{
			mNumMissilesFired--;
		}
	}
	
	private void OnTargetDestroyed(uint inTargetNID)
	{
		OnTargetDisabled(inTargetNID);
	}
	
	private void OnTargetDisabled(uint inTargetNID)
	{
	}
	
	
	
	public override bool Tick()
	{
		bool alive = base.Tick();
		float dt = GameDirector.GameDeltaTime;
		// The cooldown counts down only in the else branch, so while the weapon is ready and has
		// ammo it stays at or below zero until a target is found.
		if(mFireCooldown <= 0.0f
		&& mAmmoCount > 0)
		{
			DamagebleTarget damageableTarget = GameDirector.GetInstance().GetClosestAIDamageTarget(transform.position, mMaxTargetRange);
			if(damageableTarget != null)
			{
				Vector3 firePos = transform.position;
				// The launch point is offset 16 units along x and 6 units down in y from the
				// weapon.
				firePos.y -= 6.0f;
				firePos.x += 16.0f;
				
				NPool nPool = NPool.GetInstance();
				NPoolGameObj prefab = nPool.GetFreeObject(mProjectilePrefab, true);
				// If the pool has no free missile, nothing fires and the cooldown is not reset, so
				// the next tick tries again.
				if(prefab != null)
				{
					MissileAI missile = prefab.CachedGameObject.GetComponent<MissileAI>();
					missile.Spawn(NID, firePos, mDamage, mSpeed, mLifeTime, ProjectileAI.DAMAGE_AFFECTS.DA_ALIENS, true, damageableTarget);
						
					mFireCooldown = mFireTimer;
						
					GameDirector.GetInstance().NAudioManager.PlaySoundEffect(GameDirector.GetInstance().NAudioManager.mSoundMissileLaunch, 0.4f);
				}
			}
		}
		else
		{
			mFireCooldown -= dt;
		}
		return alive;
	}
	
	public override void AddAmmo(float val)
	{
		// Fractional ammo is truncated: an amount of 2.9 adds 2.
		mAmmoCount += (int)val;
	}
	
}

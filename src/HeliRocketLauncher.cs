/*
 * A secondary rocket launcher that fires pooled RocketGeneralAI missiles, gated by ammo and a
 * fixed cooldown. Spawn sets the damage by level and pre-fills the pools for both the missile
 * prefab and the explosion prefab. Touch input and Fire both go through FireAtDirection, which
 * staggers successive launches over four heights.
 */
using UnityEngine;

public class HeliRocketLauncher : WeaponSystem
{
	/// <summary>
	/// Stagger step for launches, cycling through 0 to 3.
	/// </summary>
	float mLaunchHeight;

	public override void InitializeWeapon()
	{
		mWeaponName = NInventoryManager.NITEM_WEAPON_HELI_ROCKET_LAUNCHER;
		mWeaponType = WeaponType.WEAPON_TYPE_SECONDARY;
		mAmmoCount = 10;
		
		GameDirector.GetInstance().NHUD.SetWeaponSprite((int)mWeaponType, "AmmoRockets");
	}

	public override void Awake()
	{
		base.Awake();
		
		mWeaponName = NInventoryManager.NITEM_WEAPON_HELI_ROCKET_LAUNCHER;
		mWeaponType = WeaponType.WEAPON_TYPE_SECONDARY;
	}
	
	public override void Spawn(uint inParentNID, NController inController, NInventoryWeaponProfile weaponProfile)
	{
		base.Spawn(inParentNID, inController, weaponProfile);

		int val = weaponProfile.CurrentValue;
		// Damage grows by 10 per level: level 1 gives 10 and level 4 gives 40.
		mDamage = 10 + (val - 1) * 10;

		mLaunchHeight = 0;

		int num = NPool.GetInstance().GetNumberOfPoolObjects(mProjectilePrefab);
		if (num < mMaxProjectilePoolCount)
		{
			NPool.GetInstance().PreInstantiate(mProjectilePrefab, mMaxProjectilePoolCount - num);
			Debug.Log("Preinstantiating missile prefab. Total = " + (mMaxProjectilePoolCount - num));
		}

		// The explosion pool is sized by the same mMaxProjectilePoolCount as the missiles.
		string	prefabName = "Prefab/FX/PFExplosion";
		num = NPool.GetInstance().GetNumberOfPoolObjects(prefabName);
		if (num < mMaxProjectilePoolCount)
		{
			NPool.GetInstance().PreInstantiate(prefabName, mMaxProjectilePoolCount - num);
			Debug.Log("Preinstantiating missile explosion prefab. Total = " + (mMaxProjectilePoolCount - num));
		}
	}
	
	public override bool	Tick()
	{
		bool isTicking = base.Tick();
		
		return isTicking;
	}
	
	public override bool FireAtDirection(Vector3 inAimDir, ProjectileAI.DAMAGE_AFFECTS inDamageAffects)
	{
		// Needs both an expired cooldown and ammo above 0.
		if(mFireCooldown <= 0.0f && mAmmoCount > 0)
		{
			NPool pool = NPool.GetInstance();
			NPoolGameObj newObj = pool.GetFreeObject(mProjectilePrefab, true);
			if (newObj != null)
			{
				RocketGeneralAI rocketAI = newObj.CachedGameObject.GetComponent<RocketGeneralAI>();
				
				Vector3 launchPosition = transform.position;
				// The passed aim is ignored; rockets travel along the launcher's down axis and
				// start 4 units out.
				inAimDir = transform.up * -1;
				launchPosition += inAimDir.normalized * 4.0f;

				// The vertical offsets cycle 2.5, 1.5, 0.5, -0.5 and then wrap back to 2.5.
				launchPosition.y += (2.5f - mLaunchHeight);
				mLaunchHeight++;
				if (mLaunchHeight >= 4.0f)
				{
					mLaunchHeight = 0;
				}

				rocketAI.transform.rotation = Quaternion.LookRotation(transform.right, -transform.forward);
				// Always uses DA_ALIENS, whatever inDamageAffects was passed.
				rocketAI.Spawn(NID, launchPosition, mDamage, mSpeed, mLifeTime, ProjectileAI.DAMAGE_AFFECTS.DA_ALIENS, IsPlayerWeapon, inAimDir);
				
				mFireCooldown = mFireTimer;

				AudioManager audioManager = GameDirector.GetInstance().NAudioManager;
				audioManager.PlaySoundEffect(audioManager.mSoundHeliRocketLaunch, 0.2f);

				return true;
			}
		}
		
		return false;
	}
	
	public override bool Fire(Vector3 inAimDir, DamagebleTarget damageableTarget, ProjectileAI.DAMAGE_AFFECTS inDamageAffects)
	{
		return FireAtDirection(inAimDir, inDamageAffects);
	}
	
	public override bool ProcessTouch(Vector2 touchPos, TouchPhase touchPhase, ProjectileAI.DAMAGE_AFFECTS inDamageAffects, PlayerController.NTOUCHTYPE touchType)
	{
		if (touchType == PlayerController.NTOUCHTYPE.NTOUCHTYPE_LEFT || touchType == PlayerController.NTOUCHTYPE.NTOUCHTYPE_RIGHT)
		{
			if (touchPhase == TouchPhase.Began || touchPhase == TouchPhase.Moved || touchPhase == TouchPhase.Stationary)
			{
				FireAtDirection(PlayerController.FIRE_AIM_DIR, inDamageAffects);
				return true;
			}
		}
		return false;
	}
	
	public override void OnFireButton(bool bPressed)
	{

	}

	public override void AddAmmo(float val)
	{
		// The cast truncates, so 2.9 adds 2.
		mAmmoCount += (int)val;
	}
}

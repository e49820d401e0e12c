/*
 * A primary minigun that fires pooled PulseAI projectiles from mGunTransform with a randomized
 * cooldown. Spawn sets the damage by level, tops up the projectile pool, prepares a looping attack
 * sound and derives the cooldown jitter from mFireTimer. Each shot shows the muzzle flare for 0.15
 * s and plays the sound. Tick counts that time down, and HideFlare then hides the flare and stops
 * the sound, so steady fire keeps the loop sounding.
 */
using UnityEngine;

public class HeliMiniGun : WeaponSystem
{
	public MeshRenderer mFlare;

	AudioSource mSoundAttack;

	/// <summary>
	/// Seconds left for the flare and sound; 0 means both are hidden.
	/// </summary>
	float mFlareShowTime;

	public Transform mGunTransform;

	/// <summary>
	/// Half-width of the random cooldown window around mFireTimer.
	/// </summary>
	float mRandomRange;

	public override void InitializeWeapon()
	{
		mWeaponName = NInventoryManager.NITEM_WEAPON_HELI_MINIGUN;
		mWeaponType = WeaponType.WEAPON_TYPE_PRIMARY;

		// FireAtDirection does not check this count; only the cooldown limits firing.
		mAmmoCount = 999;

		GameDirector.GetInstance().NHUD.SetWeaponSprite((int)mWeaponType, "AmmoMiniGun");
	}

	public override void Awake()
	{
		base.Awake();
		
		mWeaponName = NInventoryManager.NITEM_WEAPON_HELI_MINIGUN;
		mWeaponType = WeaponType.WEAPON_TYPE_PRIMARY;
	}

	public override void Spawn(uint inParentNID, NController inController, NInventoryWeaponProfile weaponProfile)
	{
		base.Spawn(inParentNID, inController, weaponProfile);
		
		// Levels outside 1–5 leave mDamage as it was.
		switch (weaponProfile.CurrentValue)
		{
		case 1:
			mDamage = 5;
			break;
		case 2:
			mDamage = 8;
			break;
		case 3:
			mDamage = 15;
			break;
		case 4:
			mDamage = 20;
			break;
		case 5:
			mDamage = 25;
			break;
		}

		// The pool is only topped up: with a maximum of 20 and 12 existing objects, 8 more are
		// created.
		int num = NPool.GetInstance().GetNumberOfPoolObjects(mProjectilePrefab);
		if (num < mMaxProjectilePoolCount)
		{
			NPool.GetInstance().PreInstantiate(mProjectilePrefab, mMaxProjectilePoolCount - num);
			Debug.Log("Preinstantiating pulse prefab. Total = " + (mMaxProjectilePoolCount - num));
		}

		AudioManager audioManager = GameDirector.GetInstance().NAudioManager;
		if (mSoundAttack == null)
		{
			mSoundAttack = audioManager.AddSoundSource(CachedGameObject);
		}

		mSoundAttack.clip = audioManager.mSoundHeliMinigun;			
		mSoundAttack.loop = true;

		// Uses mFireTimer as it stands at this point; a timer of 0.1 gives a range of 0.05 and
		// cooldowns between 0.05 and 0.15.
		mRandomRange = mFireTimer * 0.5f;
	}

	public override bool	Tick()
	{
		bool isTicking = base.Tick();
		
		if (mFlareShowTime > 0.0f)
		{
			mFlareShowTime -= Time.deltaTime;
			if (mFlareShowTime <= 0.0f)
			{
				// HideFlare also stops the attack sound, so the sound ends 0.15 s after the last
				// shot.
				HideFlare();
			}
		}

		return isTicking;
	}
	
	public override bool FireAtDirection(Vector3 inAimDir, ProjectileAI.DAMAGE_AFFECTS inDamageAffects)
	{
		// Returns false while cooling down or when the pool has no free object.
		if(mFireCooldown <= 0.0f)
		{
			NPool pool = NPool.GetInstance();
			NPoolGameObj newObj = pool.GetFreeObject(mProjectilePrefab, true);
			if(newObj != null)
			{
				PulseAI pulseAI = newObj.CachedGameObject.GetComponent<PulseAI>();
	
				Vector3 attackPos = mGunTransform.position;
				// The start point sits 10 units along the aim direction from the gun, with up to 1
				// unit of vertical jitter.
				attackPos = attackPos + (inAimDir.normalized * 10.0f);
				attackPos.y += Random.Range(-1.0f, 1.0f);

				// Here we fire in a cone on the sides.
				inAimDir = mGunTransform.up * -1;
				inAimDir.y += Random.Range(-0.1f, 0.1f);
				inAimDir.Normalize();

				pulseAI.transform.rotation = Quaternion.LookRotation(mGunTransform.right, transform.right);
				pulseAI.Spawn(NID, attackPos, mDamage, mSpeed, mLifeTime, inDamageAffects, IsPlayerWeapon, inAimDir);
				
				// A new random cooldown is drawn for every shot, which keeps the firing rhythm
				// irregular.
				mFireCooldown = Random.Range(mFireTimer - mRandomRange, mFireTimer + mRandomRange);

				ShowFlare();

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
				// Returns true for a held touch even when the cooldown blocks the shot.
				FireAtDirection(PlayerController.FIRE_AIM_DIR, inDamageAffects);
				return true;
			}
		}
		return false;
	}
	
	public override void OnFireButton(bool bPressed)
	{
	}

	public override void EnableSystem()
	{
		base.EnableSystem();

		// Hide the flare each time we enable this so that it shows 
		// only when firing.
		HideFlare();
	}

	void HideFlare()
	{
		if (mFlare != null)
		{
			mFlare.gameObject.SetActive(false);
			mFlare.renderer.enabled = false;
		}

		mFlareShowTime = 0.0f;
		if (mSoundAttack != null)
		{
			mSoundAttack.Stop();
		}
	}

	void ShowFlare()
	{
		if (mFlare != null)
		{
			mFlare.gameObject.SetActive(true);
			mFlare.renderer.enabled = true;
		}

		mFlareShowTime = 0.15f;
		if (mSoundAttack != null)
		{
			AudioManager audioManager = GameDirector.GetInstance().NAudioManager;
			audioManager.PlaySoundSource(mSoundAttack, 0.5f);
		}
	}
	
	public override void ShowForMenu(NInventoryWeaponProfile weaponProfile)
	{
		base.ShowForMenu(weaponProfile);

		// Hide the flare each time we enable this so that it shows 
		// only when firing.
		HideFlare();
	}

	public override void PauseEverything()
	{
		base.PauseEverything();

		if (mSoundAttack != null && mSoundAttack.isPlaying)
		{
			mSoundAttack.Stop();
		}
	}

	public override void UnpauseEverything()
	{
		// The sound resumes only if the flare was still showing when the game paused, that is, if
		// a shot was fired within 0.15 s of the pause.
		if (mSoundAttack != null && mFlareShowTime > 0.0f)
		{
			mSoundAttack.Play();
		}

		base.UnpauseEverything();
	}
}

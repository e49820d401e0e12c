/*
 * Primary weapon that fires pooled pulses along its laser body's left-facing axis while a touch is
 * held, with a short muzzle flare and a looping attack sound. Each shot calls ShowFlare, which
 * arms a 0.15-second timer. Tick counts that timer down, and HideFlare turns off both flares and
 * stops the sound when it expires. Steady fire keeps the flare and sound up, while gaps longer
 * than the timer drop them. Pause and unpause use the same timer to decide whether to resume the
 * sound.
 */
using UnityEngine;

// gameplay
public class WeaponPulseCannon : WeaponSystem
{

	public GameObject mAnimatedFlareLeft;
	/// <summary>
	/// Cached in Awake and allowed to be null, which HideFlare and ShowFlare check for.
	/// </summary>
	private MeshRenderer mFlareLeftMesh = null;
    public GameObject mAnimatedFlareRight;
	private MeshRenderer mFlareRightMesh = null;

	private float mFlareShowTime = 0f;

	public Transform mLaserBodyTransform = null;


    private AudioSource mSoundPulseAttack = null;



    public override void InitializeWeapon()
    {
        mWeaponName = NInventoryManager.NITEM_WEAPON_JET_MACHINEGUN;
        mWeaponType = WeaponType.WEAPON_TYPE_PRIMARY;

        // Fixed ammo count; nothing in this class lowers it.
        mAmmoCount = 999;

        GameDirector.GetInstance().NHUD.SetWeaponSprite((int)mWeaponType, "AmmoMGun");
    }


	public override void Awake()
	{
		base.Awake();

        mWeaponName = NInventoryManager.NITEM_WEAPON_JET_MACHINEGUN;
        mWeaponType = WeaponType.WEAPON_TYPE_PRIMARY;

		// Awake requires both flare objects to be assigned; only their MeshRenderer components may
		// be missing.
		mFlareLeftMesh = mAnimatedFlareLeft.GetComponent<MeshRenderer>();
		mFlareRightMesh = mAnimatedFlareRight.GetComponent<MeshRenderer>();
	}


	public override void Spawn(uint inParentNID, NController inController, NInventoryWeaponProfile weaponProfile)
	{
	    base.Spawn(inParentNID, inController, weaponProfile);

        // Upgrade levels 1 to 5 map to 5, 8, 15, 30 and 45 damage. Any other value leaves mDamage
        // as base Spawn set it.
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
                mDamage = 30;
                break;

            case 5:
                mDamage = 45;
                break;
        }

        // Pre instaniate fx
        int poolObjectCount = NPool.GetInstance().GetNumberOfPoolObjects(mProjectilePrefab);
        // Tops the projectile pool up to mMaxProjectilePoolCount, and the explosion pool below up
        // to 8, creating only the shortfall.
        if (poolObjectCount < mMaxProjectilePoolCount)
        {
            NPool.GetInstance().PreInstantiate(mProjectilePrefab, mMaxProjectilePoolCount - poolObjectCount);

            Debug.Log("Preinstantiating pulse prefab. Total = " + (mMaxProjectilePoolCount - poolObjectCount));
        }

		// Exhaust FX
		string fxName = "Prefab/FX/PFPulseExplosion";
		poolObjectCount = NPool.GetInstance().GetNumberOfPoolObjects(fxName);
		int fxPoolCount = 8;
		if (poolObjectCount < fxPoolCount)
		{
            NPool.GetInstance().PreInstantiate(fxName, fxPoolCount - poolObjectCount);

			Debug.Log("Preinstantiating pulse explosion prefab. Total = " + (fxPoolCount - poolObjectCount));
		}

		// Starts with flares hidden and sound stopped. The null check in HideFlare matters here,
		// because on the first Spawn the sound source is only created below.
		HideFlare();


        AudioManager am = GameDirector.GetInstance().NAudioManager;

        if (mSoundPulseAttack == null)
        {
            mSoundPulseAttack = am.AddSoundSource(CachedGameObject);
        }

        mSoundPulseAttack.clip = am.mSoundPulseAttack;
        // Looping clip: it plays until HideFlare or PauseEverything stops it, not once per shot.
        mSoundPulseAttack.loop = true;
	}


	// Update this system logic
	public override bool Tick()
	{
		bool ret = base.Tick();

		if (mFlareShowTime > 0.0f)
		{
			// Uses Time.deltaTime rather than GameDirector.GameDeltaTime, so the flare timer runs
			// on Unity's frame time.
			mFlareShowTime -= Time.deltaTime;
			if (mFlareShowTime <= 0.0f)
			{
				HideFlare();
			}
		}

		return ret;
	}


	public override bool FireAtDirection(Vector3 inAimDir, ProjectileAI.DAMAGE_AFFECTS inDamageAffects)
	{
		// Check fire cooldown
		if (mFireCooldown <= 0.0f)
		{
			NPool pool = NPool.GetInstance();
			NPoolGameObj projectileObj = pool.GetFreeObject(mProjectilePrefab, true);

			if (projectileObj != null)
			{
				PulseAI pulse = projectileObj.CachedGameObject.GetComponent<PulseAI>();

				// inAimDir is overwritten. Shots always travel along the laser body's negative
				// right axis, start 10 units out along it, and take the body's rotation.
				Vector3 pulsePos = mLaserBodyTransform.position;

				// Use left aim, same as right
				inAimDir = mLaserBodyTransform.right * -1.0f;
				pulsePos += inAimDir.normalized * 10.0f;
			
				pulse.transform.rotation = mLaserBodyTransform.rotation;

				pulse.Spawn(NID, pulsePos, mDamage, mSpeed, mLifeTime, inDamageAffects, IsPlayerWeapon, inAimDir);

				mFireCooldown = mFireTimer;

				// Show Flare
				ShowFlare();

				return true;
			}
		}

		return false;
	}


	public override bool Fire(Vector3 inAimDir, DamagebleTarget damageableTarget, ProjectileAI.DAMAGE_AFFECTS inDamageAffects)
	{
		return (FireAtDirection(inAimDir, inDamageAffects));
	}


    public override bool ProcessTouch(UnityEngine.Vector2 touchPos, TouchPhase touchPhase, ProjectileAI.DAMAGE_AFFECTS inDamageAffects, PlayerController.NTOUCHTYPE touchType)
    {
        if ((touchType == PlayerController.NTOUCHTYPE.NTOUCHTYPE_RIGHT) ||
            (touchType == PlayerController.NTOUCHTYPE.NTOUCHTYPE_LEFT))
        {
            // Either side fires on each call during Began, Moved or Stationary. The result of
            // FireAtDirection is ignored, so true is returned even while cooling down.
            if (touchPhase == TouchPhase.Began || touchPhase == TouchPhase.Moved || touchPhase == TouchPhase.Stationary)
            {
                FireAtDirection(PlayerController.FIRE_AIM_DIR, inDamageAffects);

                return true;
            }
        }

        // Not for this system
        return false;
    }


	public override void EnableSystem()
	{
		base.EnableSystem();

		// Hide flare
		HideFlare();
	}


	// Hide flare
	private void HideFlare()
	{
		mAnimatedFlareLeft.SetActive(false);
		if (mFlareLeftMesh != null)
		{
			mFlareLeftMesh.renderer.enabled = false;
		}
		mAnimatedFlareRight.SetActive(false);
		if (mFlareRightMesh != null)
		{
			mFlareRightMesh.renderer.enabled = false;
		}

		mFlareShowTime = 0.0f;

        if (mSoundPulseAttack != null)
        {
            mSoundPulseAttack.Stop();
        }
	}


	private void ShowFlare()
	{
		mAnimatedFlareLeft.SetActive(true);
		if (mFlareLeftMesh != null)
		{
			mFlareLeftMesh.renderer.enabled = true;
		}
		mAnimatedFlareRight.SetActive(true);
		if (mFlareRightMesh != null)
		{
			mFlareRightMesh.renderer.enabled = true;
		}

		// Each shot resets the flare window to 0.15 seconds from now.
		mFlareShowTime = 0.15f;

        if (mSoundPulseAttack != null)
        {
            AudioManager am = GameDirector.GetInstance().NAudioManager;

            am.PlaySoundSource(mSoundPulseAttack, 0.5f);
        }
	}



    public override void ShowForMenu(NInventoryWeaponProfile weaponProfile)
    {
		base.ShowForMenu(weaponProfile);

		HideFlare();
    }


    public override void PauseEverything()
    {
        base.PauseEverything();

        // Only the sound is stopped; the flare timer is kept so UnpauseEverything can restart the
        // sound if it is still positive.
        if (mSoundPulseAttack != null)
        {
            if (mSoundPulseAttack.isPlaying == true)
            {
                mSoundPulseAttack.Stop();
            }
        }
    }


    public override void UnpauseEverything()
    {
        if (mSoundPulseAttack != null)
        {
            if (mFlareShowTime > 0.0f)
            {
                mSoundPulseAttack.Play();
            }
        }

        base.UnpauseEverything();
    }
}

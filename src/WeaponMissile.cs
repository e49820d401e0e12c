/*
 * Runs a lock-then-launch missile weapon. Each lock holds a pooled missile in a slot of
 * mPendingMissiles, tied to its target, and is added through AddToPendingTargets from the scan
 * beam or a touch raycast. FireAtPendingTargets starts a launch sequence that fires the first held
 * missile at once. Tick then launches the rest one at a time, mPendingFireRate apart, until no
 * slots are filled. FireAtTarget is a separate direct launch that does not use the slots. Message
 * handlers release slots whose target goes away and lower the live-missile count when a missile
 * dies.
 */
using System;
using UnityEngine;

// gameplay
public class WeaponMissile : WeaponSystem
{
    /// <summary>
    /// Copied into mPendingFireWaitTime after each pending launch, so it sets the delay before Tick
    /// launches the next held missile.
    /// </summary>
    public float mPendingFireRate;					 // Time between pending fires

    /// <summary>
    /// Raised by every launch, whether from FireAtTarget or the pending sequence, and lowered by
    /// each "Missile Destroyed" message naming this weapon as parent. FireAtTarget refuses to
    /// launch once it reaches mAmmoCount.
    /// </summary>
    private int mNumMissilesFired = 0;						// Number of missiles alive from this system
    /// <summary>
    /// Sized to mAmmoCount in Spawn. A non-null slot holds a pooled missile kept on hold against
    /// its locked target until it is launched or freed.
    /// </summary>
    private MissileAI[] mPendingMissiles = null;				// List of pending missiles
    /// <summary>
    /// Filled slots in mPendingMissiles: up on each lock, down on each launch or released lock.
    /// </summary>
    private int mPendingMissileCount = 0;					 // Number of pending missiles
    /// <summary>
    /// Round-robin cursor used by FireNextPendingMissile. It is reset to 0 once no held missiles
    /// remain.
    /// </summary>
    private int mNextPendingMissile = 0;					 // Index of next pending missile to fire

    /// <summary>
    /// While true, AddToPendingTargets rejects new locks and Tick counts down mPendingFireWaitTime
    /// toward the next launch.
    /// </summary>
    private bool mDoingPendingFire = false;					// Are we doing a pending fire sequence?
    private float mPendingFireWaitTime = 0.0f;					// Time between firing missiles

    // Damage affects
    private ProjectileAI.DAMAGE_AFFECTS mDamageAffects;

    private AudioSource mSoundMissileEmpty = null;
    private AudioSource mSoundMissileLock = null;

    /// <summary>
    /// Dereferenced without a null check by Spawn, DisableSystem, EnableSystem, ShowForMenu and the
    /// touch and button handlers, so it must be assigned.
    /// </summary>
    public WeaponMissileScanBeam mScanBeam = null;

    public override void Awake()
    {
        base.Awake();

        mWeaponName = NInventoryManager.NITEM_WEAPON_JET_MISSILE;
        mWeaponType = WeaponType.WEAPON_TYPE_SECONDARY;
    }


    public override void Spawn(uint inParentNID, NController inController, NInventoryWeaponProfile weaponProfile)
    {
        base.Spawn(inParentNID, inController, weaponProfile);

        mNumMissilesFired = 0;

        // These three subscriptions are removed in Destroy. Their handlers keep mNumMissilesFired
        // and the slots in step with missiles and targets that disappear.
        Messenger<uint, uint>.AddListener("Missile Destroyed", MissileDestroyed);
        Messenger<uint>.AddListener("Target Disabled", OnTargetDisabled);
        Messenger<uint>.AddListener("Target Destroyed", OnTargetDestroyed);

        // Set the number of missiles per max from the weapon profile
        int missileUpgradeValue = weaponProfile.CurrentValue;
        // The upgrade value is both the number of lock slots and the cap on live missiles. Damage
        // starts at 10; for example, a value of 6 gives 10 + (6 - 4) * 4 = 18.
        mAmmoCount = missileUpgradeValue;
        mDamage = 10;

        // If over 4 missiles, then +4 damage per missile
        if (missileUpgradeValue > 4)
        {
            mDamage = mDamage + ((missileUpgradeValue - 4) * 4);
        }

        // Create pending missiles
        mPendingMissiles = new MissileAI[mAmmoCount];
        // Counters start clean, so the first lock fills slot 0 and the first launch scans from
        // slot 0.
        mPendingMissileCount = 0;
        mNextPendingMissile = 0;
        mDoingPendingFire = false;

        // Sound sources, the graphics-dependent prefab and pool warm-up apply only to the player's
        // weapon. Other weapons keep the mProjectilePrefab already set.
        if (IsPlayerWeapon == true)
        {
            AudioManager am = GameDirector.GetInstance().NAudioManager;

            // Sources are created once and reused across respawns; only their clips are reassigned
            // below.
            if (mSoundMissileEmpty == null)
            {
                mSoundMissileEmpty = am.AddSoundSource(CachedGameObject);
            }

            if (mSoundMissileLock == null)
            {
                mSoundMissileLock = am.AddSoundSource(CachedGameObject);
            }

            mSoundMissileEmpty.clip = am.mSoundMissileEmpty;
            mSoundMissileLock.clip = am.mSoundMissileLock;

            if (NAppProfile.GetInstance().HQGraphics == true)
            {
                mProjectilePrefab = "Prefab/Weapons/PFMissile";
            }
            else
            {
                mProjectilePrefab = "Prefab/Weapons/PFMissileTrail";
            }

            // Pre-Instantiate a bunch of missiles
            int poolObjectCount = NPool.GetInstance().GetNumberOfPoolObjects(mProjectilePrefab);
            // Tops the pool up to mAmmoCount objects rather than adding mAmmoCount. For example,
            // with 2 pooled and an ammo count of 6, 4 more are created.
            if (poolObjectCount < mAmmoCount)
            {
                NPool.GetInstance().PreInstantiate(mProjectilePrefab, mAmmoCount - poolObjectCount);

                Debug.Log("Preinstantiating missile prefab. Total = " + (mAmmoCount - poolObjectCount));
            }

            // Land on target FX
            string fxName = "Prefab/FX/PFExplosion";
            poolObjectCount = NPool.GetInstance().GetNumberOfPoolObjects(fxName);
            // The same top-up is done for explosion effects, one per possible missile.
            if (poolObjectCount < mAmmoCount)
            {
                NPool.GetInstance().PreInstantiate(fxName, mAmmoCount - poolObjectCount);

                Debug.Log("Preinstantiating missile explosion prefab. Total = " + (mAmmoCount - poolObjectCount));
            }
        }

        // The scanner starts off, so no locks are gathered until a touch or the fire button turns
        // it on.
        mScanBeam.SetScannerState(false);
    }


    /// <summary>
    /// Releases every held missile from its hold, then unsubscribes. mPendingMissiles ends up null,
    /// which DisableSystem checks before touching it.
    /// </summary>
    public override void Destroy()
    {
        // Free all pending missiles
        for (int i = 0; i < mAmmoCount; i++)
        {
            if (mPendingMissiles[i] != null)
            {
                mPendingMissiles[i].FreePendingHold(IsPlayerWeapon);
                mPendingMissiles[i] = null;
            }
        }

        mPendingMissileCount = 0;
        mNextPendingMissile = 0;
        mPendingMissiles = null;

        Messenger<uint, uint>.RemoveListener("Missile Destroyed", MissileDestroyed);
        Messenger<uint>.RemoveListener("Target Disabled", OnTargetDisabled);
        Messenger<uint>.RemoveListener("Target Destroyed", OnTargetDestroyed);

        base.Destroy();
    }


    public override void DisableSystem()
    {
        // Turns the scanner off and releases every held missile, which also ends any launch
        // sequence that was running.
        mScanBeam.SetScannerState(false);

        // Free all pending missiles
        if (mPendingMissiles != null)
        {
            for (int i = 0; i < mAmmoCount; i++)
            {
                if (mPendingMissiles[i] != null)
                {
                    mPendingMissiles[i].FreePendingHold(IsPlayerWeapon);
                    mPendingMissiles[i] = null;
                }
            }
        }

        mPendingMissileCount = 0;
        mDoingPendingFire = false;

        base.DisableSystem();
    }


    /// <summary>
    /// Locks one held missile onto the target. Checks run in this order: no locks during a launch
    /// sequence, none for a target reporting full auto-targeting, an empty sound when all slots are
    /// filled, then the fire cooldown. Beyond IsFullyAutoTargetted, no check is made for slots
    /// already holding this target, so a target kept under the beam can take another slot each time
    /// the cooldown runs out.
    /// </summary>
    public void AddToPendingTargets(DamagebleTarget inDamageableTarget)
    {
        if (mDoingPendingFire == true)
        {
            return;
        }

        if (inDamageableTarget.IsFullyAutoTargetted() == true)
        {
            return;
        }

        if (mPendingMissileCount >= mAmmoCount)
        {
            // Play empty sound
            if (IsPlayerWeapon == true)
            {
                GameDirector.GetInstance().NAudioManager.PlaySoundSource(mSoundMissileEmpty, 1.0f);
            }

            return;
        }

        if (mFireCooldown > 0.0f)
        {
            return;
        }

        // The first empty slot wins. With the count below mAmmoCount one should exist, but the
        // result is still checked.
        int index = -1;
        for (int i = 0; i < mAmmoCount; i++)
        {
            if (mPendingMissiles[i] == null)
            {
                index = i;
                break;
            }
        }

        if (index < 0)
        {
            return;
        }

        NPool pool = NPool.GetInstance();
        // If the pool has no free missile, the lock is skipped and neither the count nor the
        // cooldown changes.
        NPoolGameObj projectileObj = pool.GetFreeObject(mProjectilePrefab, true);

        if (projectileObj == null)
        {
            return;
        }


        mPendingMissiles[index] = projectileObj.CachedGameObject.GetComponent<MissileAI>();
        // The missile now sits on hold tied to the target and belongs to this slot until it is
        // launched or FreePendingHold is called.
        mPendingMissiles[index].SetSpawnPendingHold(inDamageableTarget, IsPlayerWeapon, mDamage);

        // Check fire cooldown
        mFireCooldown = mFireTimer;

        mPendingMissileCount++;

        if (IsPlayerWeapon == true)
        {
            // Play sound
            GameDirector.GetInstance().NAudioManager.PlaySoundEffect(GameDirector.GetInstance().NAudioManager.mSoundMissileLock, 1.0f);

        }
    }


    // Update this system logic
    public override bool Tick()
    {
        base.Tick();

        // Game delta time is used, so launch spacing follows the game clock.
        float gtime = GameDirector.GameDeltaTime;

        // Check pending fire
        if (mDoingPendingFire == true)
        {
            // Each launch resets the wait to mPendingFireRate. With a rate of 0.2, the held
            // missiles leave 0.2 game-seconds apart after the first one.
            mPendingFireWaitTime -= gtime;

            if (mPendingFireWaitTime <= 0.0f)
            {
                FireNextPendingMissile();
            }
        }

        return true;
    }


    /// <summary>
    /// Launches at most one held missile per call, scanning up to mAmmoCount slots from
    /// mNextPendingMissile and wrapping around. For example, with four slots holding missiles at 0
    /// and 2 and the cursor at 3: slot 3 is empty, the cursor wraps to 0 and slot 0 launches,
    /// leaving the cursor at 1. The next call skips slot 1 and launches slot 2.
    /// </summary>
    private void FireNextPendingMissile()
    {
        for (int i = 0; i < mAmmoCount; i++)
        {
            int index = mNextPendingMissile;

            mNextPendingMissile++;

            if (mNextPendingMissile >= mAmmoCount)
            {
                mNextPendingMissile = 0;
            }

            if (mPendingMissiles[index] != null)
            {
                Vector3 missilePos = this.transform.position;
                missilePos.y -= 6.0f;
                missilePos.x += 16;	// Dirty hack to fix bad assets

                // The homing target is read from the held missile before Spawn turns it into a
                // live one.
                DamagebleTarget target = mPendingMissiles[index].HomingTarget;

                mPendingMissiles[index].Spawn(NID, missilePos, mDamage, mSpeed, mLifeTime, mDamageAffects, IsPlayerWeapon, target);

                mNumMissilesFired++;

                // Clearing the slot and lowering the count keeps mPendingMissileCount equal to the
                // number of filled slots.
                mPendingMissiles[index] = null;
                mPendingMissileCount--;

                mPendingFireWaitTime = mPendingFireRate;

                if (IsPlayerWeapon == true)
                {
                    // Play launch sound
                    GameDirector.GetInstance().NAudioManager.PlaySoundEffect(GameDirector.GetInstance().NAudioManager.mSoundMissileLaunch, 0.4f);
                }
                // Only one launch per call; the remaining missiles wait for Tick.
                break;

            }
        }

        // Once the last held missile has gone, the sequence ends and AddToPendingTargets accepts
        // locks again.
        if (mPendingMissileCount == 0)
        {
            mDoingPendingFire = false;
            mNextPendingMissile = 0;
        }
    }


    /// <summary>
    /// Starts the timed sequence only if something is held. The affects value stored here applies
    /// to every missile launched in this sequence.
    /// </summary>
    public void FireAtPendingTargets(ProjectileAI.DAMAGE_AFFECTS damageAffects)
    {
        if (mPendingMissileCount > 0)
        {
            mDoingPendingFire = true;
            mDamageAffects = damageAffects;

            FireNextPendingMissile();
        }
    }


    // Should not be calling these directly
    public override bool Fire(Vector3 inAimDir, DamagebleTarget damageableTarget, ProjectileAI.DAMAGE_AFFECTS inDamageAffects)
    {
        // Assume scanner button released
        FireAtPendingTargets(inDamageAffects);

        return true;
    }


    // Should not be calling these directly
    public override bool FireAtTarget(DamagebleTarget damageableTarget, ProjectileAI.DAMAGE_AFFECTS damageAffects)
    {
        // Direct launch that bypasses the lock slots: one missile per call, gated by the fire
        // cooldown and by the number of live missiles reaching mAmmoCount.
        bool fired = false;

        // Check fire cooldown
        if (mFireCooldown > 0.0f)
        {
            return fired;
        }

        // Is fire cooldown above or count above XX
        if (mNumMissilesFired >= mAmmoCount)
        {
            return fired;
        }

        // Get damageable objects
        NPool pool = NPool.GetInstance();
        NPoolGameObj projectileObj = pool.GetFreeObject(mProjectilePrefab, true);

        if (projectileObj == null)
        {
            return fired;
        }

        MissileAI missile = projectileObj.CachedGameObject.GetComponent<MissileAI>();

        Vector3 missilePos = this.transform.position;
        // The launch point here is 4 units below the weapon with no sideways offset, unlike the
        // pending launch.
        missilePos.y -= 4.0f;

        missile.Spawn(NID, missilePos, mDamage, mSpeed, mLifeTime, damageAffects, IsPlayerWeapon, damageableTarget);

        mFireCooldown = mFireTimer;

        mNumMissilesFired++;

        fired = true;

        // Player launches get a HUD reticule tied to the target and to the new missile's NID.
        if (IsPlayerWeapon == true)
        {
            // Add reticule on hud
            GameDirector.GetInstance().NHUD.CreateReticule(damageableTarget, missile.NID);

        }

        return fired;
    }


    // Got missile death message
    public void MissileDestroyed(uint inNID, uint inParentNID)
    {
        // Check if we own this missile, if so, decrement missile count
        if (this.NID == inParentNID)
        {
            // Only messages naming this weapon's NID as parent count, so missiles from other
            // weapons leave the live count alone.
            mNumMissilesFired--;
        }
    }


    private void OnTargetDestroyed(uint inTargetNID)
    {
        // A destroyed target is handled the same as a disabled one: its locks are released.
        OnTargetDisabled(inTargetNID);
    }


    // Got message that this target was disabled. Remove all projects with this target
    private void OnTargetDisabled(uint inTargetNID)
    {
        // With nothing held there is nothing to match, and the slot array is not touched.
        if (mPendingMissileCount == 0)
        {
            return;
        }

        for (int i = 0; i < mAmmoCount; i++)
        {
            if (mPendingMissiles[i] != null)
            {
                // Every slot locked on this target is released, so a target locked several times
                // frees all of its slots at once.
                if (mPendingMissiles[i].DamageTargetID == inTargetNID)
                {
                    mPendingMissiles[i].FreePendingHold(IsPlayerWeapon);
                    mPendingMissileCount--;
                    mPendingMissiles[i] = null;
                }
            }
        }

        // Make sure this never happens
        if (mPendingMissileCount == 0)
        {
            mDoingPendingFire = false;
            mNextPendingMissile = 0;
        }
    }


    /// <summary>
    /// Accepts only colliders tagged "EnemyTarget". A collider with a CollisionTarget uses its
    /// damage target closest to the hit point; otherwise the first DamagebleTarget in its children
    /// is used. Returns true for any tagged collider, even when the target is dead or the lock is
    /// refused.
    /// </summary>
    public override bool DoManualTargetting(Collider other, Vector3 hitPoint)
    {
        if ((other != null) && other.gameObject.CompareTag("EnemyTarget") == true)
        {
            DamagebleTarget target = null;

            CollisionTarget cTarget = other.gameObject.GetComponent<CollisionTarget>();
            if (cTarget != null)
            {
                target = cTarget.GetClosestDamageTarget(hitPoint);
            }
            else
            {
                target = other.gameObject.GetComponentInChildren<DamagebleTarget>();
            }

            if ((target != null) && (target.IsLive() == true))
            {
                AddToPendingTargets(target);
            }

            return true;
        }

        return false;
    }


    public override bool ProcessTouch(Vector2 touchPos, TouchPhase touchPhase, ProjectileAI.DAMAGE_AFFECTS inDamageAffects, PlayerController.NTOUCHTYPE touchType)
    {
        // Left touches drive the scanner: holding keeps it on, and lifting turns it off and fires
        // with DA_ALIENS, ignoring inDamageAffects. The method still returns false for left
        // touches.
        if (touchType == PlayerController.NTOUCHTYPE.NTOUCHTYPE_LEFT)
        {
            if ((touchPhase == TouchPhase.Ended) ||
                (touchPhase == TouchPhase.Canceled))
            {
                if (mScanBeam.ScannerOn == true)
                {
                    // Scanner was on
                    mScanBeam.SetScannerState(false);

                    // Fire at pending targets
                    FireAtPendingTargets(ProjectileAI.DAMAGE_AFFECTS.DA_ALIENS);
                }
            }
            else
            {
                // Turn on scanner beam
                if (mScanBeam.ScannerOn == false)
                {
                    mScanBeam.SetScannerState(true);
                }
            }
        }
        else if (touchType == PlayerController.NTOUCHTYPE.NTOUCHTYPE_RIGHT)
        {
            // Right touches aim with the finger: while held, each raycast hit tries a lock. On
            // release, the held missiles fire only if the scanner is off, so a right lift does not
            // cut short a scan in progress.
            if ((touchPhase == TouchPhase.Ended) ||
                (touchPhase == TouchPhase.Canceled))
            {
                if (mScanBeam.ScannerOn == false)
                {
                    // Fire at pending targets
                    FireAtPendingTargets(inDamageAffects);
                }
            }
            else
            {
                // Raycast through the scene
                RaycastHit hitInfo;
                Ray ray = Camera.main.ScreenPointToRay(new Vector3(touchPos.x, touchPos.y, 0));
                // The mask covers only the touch-target layer, so colliders on other layers are
                // not hit.
                int layerMask = 1 << GameDirector.LayerTouchTarget;

                if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, layerMask) == true)
                {
                    DoManualTargetting(hitInfo.collider, hitInfo.point);

                    // The HUD locked state is requested on any hit, whether or not a lock was
                    // added.
                    GameDirector.GetInstance().NHUD.mHUDTouchTarget.RequestLockedState();
                }
            }

            // Update touch target position on HUD
            GameDirector.GetInstance().NHUD.UpdateTouchTarget(touchPos);

            return true;
        }

        // Not for this system
        return false;
    }


    /// <summary>
    /// With no touch, held locks launch once the scanner is off and no sequence is running. The HUD
    /// touch marker is hidden either way.
    /// </summary>
    public override void ProcessNoTouch(ProjectileAI.DAMAGE_AFFECTS inDamageAffects)
    {
        // Check for pending fire or fire again later
        if ((mDoingPendingFire == false) && (mScanBeam.ScannerOn == false))
        {
            FireAtPendingTargets(inDamageAffects);
        }

        GameDirector.GetInstance().NHUD.HideTouchTarget();
    }


    public override void EnableSystem()
    {
        base.EnableSystem();

        mScanBeam.SetScannerState(false);
    }


    /// <summary>
    /// Mirrors the left touch: pressing starts a scan, and releasing ends it and fires with
    /// DA_ALIENS.
    /// </summary>
    public override void OnFireButton(bool bPressed)
    {
        if (bPressed == true)
        {
            // Turn scanner on
            mScanBeam.SetScannerState(true);
        }
        else
        {
            // Turn scanner off
            mScanBeam.SetScannerState(false);

            // Fire at pending targets
            FireAtPendingTargets(ProjectileAI.DAMAGE_AFFECTS.DA_ALIENS);
        }
    }


    public override void ShowForMenu(NInventoryWeaponProfile weaponProfile)
    {
        base.ShowForMenu(weaponProfile);

        mScanBeam.SetScannerState(false);
    }
}

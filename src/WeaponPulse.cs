/*
 * Fires single pooled pulses along an aim direction, gated by the fire cooldown. Fire ignores its
 * target and goes straight to FireAtDirection.
 */
using UnityEngine;


// Geometrical or effect weapon class - fire in cone in front

public class WeaponPulse : WeaponSystem
{

    public override void Awake()
    {
        base.Awake();

        mWeaponName = NInventoryManager.NITEM_WEAPON_JET_MACHINEGUN;
        mWeaponType = WeaponType.WEAPON_TYPE_PRIMARY;
    }


    public override void Spawn(uint inParentNID, NController inController, NInventoryWeaponProfile weaponProfile)
    {
        base.Spawn(inParentNID, inController, weaponProfile);
    }


    // Update this system logic
    public override bool Tick()
    {
        return base.Tick();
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

                Vector3 pulsePos = this.transform.position;
                // Only x is offset: an aim of (1, 0, 0) starts the pulse 5 units to the right,
                // while the y and z of the aim leave the start point alone.
                pulsePos.x +=  (inAimDir.x * 5.0f);

                pulse.Spawn(NID, pulsePos, mDamage, mSpeed, mLifeTime, inDamageAffects, IsPlayerWeapon, inAimDir);

                // The cooldown restarts only on a successful spawn. An empty pool returns false
                // and leaves the cooldown as it was, so the next call tries again.
                mFireCooldown = mFireTimer;

                return true;
            }
        }

        return false;
    }


    public override bool Fire(Vector3 inAimDir, DamagebleTarget damageableTarget, ProjectileAI.DAMAGE_AFFECTS inDamageAffects)
    {
        return (FireAtDirection(inAimDir, inDamageAffects));
    }
}

/*
 * Fires a pooled GiantRocket at the player after a windup animation. FireAtTarget reserves a
 * rocket from NPool on a spawn hold and plays SA_Attack. The clip's animation event then calls
 * DoFire, which spawns the rocket at the weapon and sets the next cooldown; without an attack
 * sprite DoFire runs at once. The completion delegate returns the sprite to idle and clears the
 * attack flag and the pending rocket. Fire rate and rocket speed depend on the AI level.
 */
using UnityEngine;

public class GiantWeapon : WeaponSystem
{
    private bool mAttackingAnim;
    private GiantRocket mPendingProjectileAI;
    private ProjectileAI.DAMAGE_AFFECTS mDamageAffects;

    public tk2dAnimatedSprite mAttackAnim;

    public override void Spawn(uint inParentNID, NController inController, NInventoryWeaponProfile weaponProfile)
    {
        base.Spawn(inParentNID, inController, weaponProfile);

        mAttackingAnim = false;
        mPendingProjectileAI = null;

        // set fire rate and projectile speed by AI level
        if (mAIController != null)
        {
            // Level 1 uses 3.0 s and speed 60, level 2 uses 3.0 s and 68, and level 3 or higher
            // uses 2.0 s and 75. A level below 1 keeps the base values.
            int aim = mAIController.mAILevel;
            if (aim == 1)
            {
                mFireTimer = 3.0f;
                mSpeed = 60;
            }
            else if (aim == 2)
            {
                mFireTimer = 3.0f;
                mSpeed = 68;
            }
            else if (aim >= 3)
            {
                mFireTimer = 2.0f;
                mSpeed = 75;
            }
        }

        if (mAttackAnim != null)
            mAttackAnim.Play("SA_Idle");
    }

	public override void Destroy()
	{
	    if (mPendingProjectileAI != null)
        {
            // A rocket that was reserved but not yet fired is released through SetDestroySelf.
            mPendingProjectileAI.SetDestroySelf();
            mPendingProjectileAI = null;
        }

		base.Destroy();
	}

    public override bool FireAtTarget(DamagebleTarget damageableTarget, ProjectileAI.DAMAGE_AFFECTS damageAffects)
    {
        // if attacking projectile animation, return true: attacking
        if (mAttackingAnim || Killed)
            return true;

        bool fired = false;

        // Needs both a spent cooldown and no rocket already reserved.
        if (mFireCooldown <= 0.0f && mPendingProjectileAI == null)
        {
            NPoolGameObj ngo = NPool.GetInstance().GetFreeObject(mProjectilePrefab, true);
            if (ngo != null)
            {
                mPendingProjectileAI = ngo.CachedGameObject.GetComponent<GiantRocket>();
                mPendingProjectileAI.SetSpawnPendingHold();
                mDamageAffects = damageAffects;

                // Play attack, fire projectile on event, attacks are animated in this game.
                if (mAttackAnim != null)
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

    private bool DoFire()
    {
        // mPendingProjectileAI gets set to null on costumer side, when it has been fired, or never fires
        if (mPendingProjectileAI != null)
        {
            // target attack position of troop
            Vector3 pos = transform.position;

            // The rocket aims at the player's damageable target, not at the target passed to
            // FireAtTarget. If the player or the target is missing, no rocket is spawned, but the
            // pending rocket is cleared and the cooldown still resets.
            PlayerController player = GameDirector.GetInstance().Player;
            if (player != null)
            {
                DamagebleTarget dt = player.GetDamageableTarget();
                if (dt != null)
                {
                    mPendingProjectileAI.Spawn(NID, pos, mDamage, mSpeed, mLifeTime, mDamageAffects, dt);
                }
            }
            mPendingProjectileAI = null;
            // Example: with level 3's 2.0 s timer, the next shot waits between 1.5 and 2.5 s.
            mFireCooldown = mFireTimer + Random.Range(-0.5f, 0.5f);
            return true;
        }

        return false;
    }

    private void FireAnimEvent(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip, tk2dSpriteAnimationFrame frame, int frameNum)
    {
        // Unsetting the event delegate after the first event stops later event frames of the same
        // clip from calling DoFire again.
        if (mAttackingAnim == true)
        {
            DoFire();
            // no more need for this, unset.
            mAttackAnim.animationEventDelegate = null;
        }
    }

    private void FireAnimCompleteDelegate(tk2dAnimatedSprite sprite, int clipID)
    {
        // Skipped once the weapon is killed, so a dead giant's sprite doesn't go back to idle.
        if (mAttackingAnim && !Killed)
        {
            if (mAttackAnim != null)
            {
                mAttackAnim.Play("SA_Idle");
                mAttackAnim.animationCompleteDelegate = null;
            }

            mAttackingAnim = false;
            mPendingProjectileAI = null;
        }
    }
}

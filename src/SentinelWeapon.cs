/*
 * Fires a pooled PulseAI straight left from a sentinel after a windup animation. FireAtTarget
 * reserves a pulse only when the cooldown is spent and the target lies left of the sentinel. It
 * then either plays SA_Attack and fires on the clip's animation event, or fires at once when there
 * is no sprite. DoFire spawns the pulse just ahead of the mouth along a fixed -x direction and
 * sets the next cooldown, and the completion delegate returns the sprite to idle. Fire rate and
 * pulse speed depend on the AI level.
 */
using UnityEngine;

public class SentinelWeapon : WeaponSystem
{
    private tk2dAnimatedSprite mAttackAnim;
    private bool mAttackingAnim = false;
    private PulseAI mPendingPulseAI = null;
    private ProjectileAI.DAMAGE_AFFECTS mDamageAffects;
    /// <summary>
    /// Every pulse travels along -x, whatever the target's height.
    /// </summary>
    private static Vector3 FIRE_AIM_DIR = new Vector3(-1.0f, 0, 0);

    public override void Spawn(uint inParentNID, NController inController, NInventoryWeaponProfile weaponProfile)
    {
        base.Spawn(inParentNID, inController, weaponProfile);

        mAttackAnim = GetComponent<tk2dAnimatedSprite>();
        if (mAttackAnim != null)
        {
            mAttackAnim.Play("SA_Idle");
        }
        mAttackingAnim = false;
        mPendingPulseAI = null;

        // set fire rate and projectile speed by AI level
        if (mAIController != null)
        {
            // Level 1 uses 5.0 s and speed 60, level 2 uses 2.5 s and 78, and level 3 or higher
            // uses 1.5 s and 85. A level below 1 keeps the base values.
            int aim = mAIController.mAILevel;
            if (aim == 1)
            {
                mFireTimer = 5.0f;
                mSpeed = 60;
            }
            else if (aim == 2)
            {
                mFireTimer = 2.5f;
                mSpeed = 78;
            }
            else if (aim >= 3)
            {
                mFireTimer = 1.5f;
                mSpeed = 85;
            }
        }

        // The first cooldown is a random 0.2 to 1.0 s rather than the full fire timer.
        mFireCooldown = Random.Range(0.2f, 1.0f);
    }

	public override void Destroy()
	{
		if (mPendingPulseAI != null)
        {
            // A pulse that was reserved but not yet fired is released with FreePendingHold.
            mPendingPulseAI.FreePendingHold();
            mPendingPulseAI = null;
        }
		
		base.Destroy();
	}

    public override bool FireAtTarget(DamagebleTarget damageableTarget, ProjectileAI.DAMAGE_AFFECTS damageAffects)
    {
        // A UnityEngine.Object converts to true only when it is non-null and not destroyed, so a
        // reserved pulse counts as an attack in progress.
        if (mPendingPulseAI)
            return true;

        bool fired = false;
        // A target with a smaller x than the sentinel counts as in front, matching FIRE_AIM_DIR. A
        // target level with the sentinel or to its right is never fired on.
        if (mFireCooldown <= 0.0f)
        {
            // shoot projectile only if the target is in front of us
            if (damageableTarget.transform.position.x < transform.position.x && mPendingPulseAI == null)
            {
                NPoolGameObj ngo = NPool.GetInstance().GetFreeObject(mProjectilePrefab, true);
                if (ngo != null)
                {
                    mPendingPulseAI = (PulseAI)ngo.CachedGameObject.GetComponent<PulseAI>();
                    mPendingPulseAI.SetSpawnPendingHold();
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
        }

        return fired;
    }

    private bool DoFire()
    {
        // mPendingProjectileAI gets set to null on costumer side, when it has been fired, or never fires
        if (mPendingPulseAI != null)
        {
            Vector3 pos = transform.position;
            pos.x -= 5.0f; // for offsetting the starting position in front of sentinel mouth

            mPendingPulseAI.Spawn(NID, pos, mDamage, mSpeed, mLifeTime, mDamageAffects, IsPlayerWeapon, FIRE_AIM_DIR);
            mPendingPulseAI = null;
            // Example: with level 2's 2.5 s timer, the next shot waits between 2.0 and 3.0 s.
            mFireCooldown = mFireTimer + Random.Range(-0.5f, 0.5f);
            return true;
        }

        return false;
    }

    private void FireAnimEvent(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip, tk2dSpriteAnimationFrame frame, int frameNum)
    {
        // The event delegate is cleared after the first event, so one windup fires at most one
        // pulse.
        if (mAttackingAnim == true)
        {
            DoFire();
            // no more need for this, unset.
            mAttackAnim.animationEventDelegate = null;
        }
    }

    private void FireAnimCompleteDelegate(tk2dAnimatedSprite sprite, int clipID)
    {
        // Returns the sprite to idle and clears the attack flag and the pending pulse, so
        // FireAtTarget can reserve a new pulse once the cooldown is spent.
        if (mAttackingAnim)
        {
            if (mAttackAnim != null)
            {
                mAttackAnim.Play("SA_Idle");
                mAttackAnim.animationCompleteDelegate = null;
            }

            mAttackingAnim = false;
            mPendingPulseAI = null;
        }
    }
}

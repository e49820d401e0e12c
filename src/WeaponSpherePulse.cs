/*
 * Fires a fan of mNumPulses pooled pulses across a half circle. FireAtTarget first reserves every
 * pulse from the pool on hold and fires only if all of them were reserved. With an animated
 * sprite, it plays mFireAnimation, launches the pulses from that animation's event callback, and
 * returns to mIdleAnimation when the clip completes. Without a sprite, it launches at once.
 * mPlayingAttackingAnim blocks new volleys until the clip completes.
 */
using UnityEngine;

// Geometrical or effect weapon class - fire in sphere around vehicle

public class WeaponSpherePulse : WeaponSystem
{
    public string mFireAnimation;
    public string mIdleAnimation;
    public int mNumPulses = 5;
    public float mStartOffset = 10.0f;

    private tk2dAnimatedSprite mAttackAnim = null;
    bool mPlayingAttackingAnim = false;

    private PulseAI[] mPendingPulses = null;

    ProjectileAI.DAMAGE_AFFECTS mDamageAffects;


    public override void Spawn(uint inParentNID, NController inController, NInventoryWeaponProfile weaponProfile)
    {
        base.Spawn(inParentNID, inController, weaponProfile);

        mAttackAnim = gameObject.GetComponent<tk2dAnimatedSprite>();

        if (mAttackAnim != null)
        {
            // Spawn plays the fixed clip "SA_Idle", not mIdleAnimation, which is used only after
            // an attack.
            mAttackAnim.Play("SA_Idle");
        }

        // One slot per pulse; slot i holds the pulse fired at the i-th fan angle.
        mPendingPulses = new PulseAI[mNumPulses];
        for (int i = 0; i < mNumPulses; i++)
        {
            mPendingPulses[i] = null;
        }

        mPlayingAttackingAnim = false;
    }


    public override void Destroy()
    {
        // Free all pending pulses
        if (mPendingPulses != null)
        {
            for (int i = 0; i < mNumPulses; i++)
            {
                if (mPendingPulses[i] != null)
                {
                    // Held pulses are released from their hold so they do not stay reserved after
                    // the weapon goes.
                    mPendingPulses[i].FreePendingHold();
                    mPendingPulses[i] = null;
                }
            }
        }

        mAttackAnim = null;

        base.Destroy();
    }


    // Should not be calling these directly
    public override bool FireAtTarget(DamagebleTarget damageableTarget, ProjectileAI.DAMAGE_AFFECTS inDamageAffects)
    {
        if ((mPlayingAttackingAnim == true) || (mNumPulses == 0))
        {
            return false;
        }

        bool fired = false;

        // Check fire cooldown
        if (mFireCooldown <= 0.0f)
        {
            // Create pending spheres
            int index = 0;

            // All-or-nothing reservation: if the pool runs out partway, every pulse held so far is
            // released and index resets to 0. Nothing fires and the cooldown is left alone.
            for (int i = 0; i < mNumPulses; i++)
            {
                NPool pool = NPool.GetInstance();
                NPoolGameObj projectileObj = pool.GetFreeObject(mProjectilePrefab, true);

                if (projectileObj != null)
                {
                    PulseAI pulse = projectileObj.CachedGameObject.GetComponent<PulseAI>();

                    pulse.SetSpawnPendingHold();

                    mPendingPulses[index] = pulse;
                    index++;
                }
                else
                {
                    // Clear
                    for (int j = 0; j < index; j++)
                    {
                        if (mPendingPulses[j] != null)
                        {
                            mPendingPulses[j].FreePendingHold();
                            mPendingPulses[j] = null;
                        }
                    }

                    index = 0;
                    fired = false;
                    break;
                }
            }

            if ((index == mNumPulses) && (mPlayingAttackingAnim == false))
            {
                // Launch
                mDamageAffects = inDamageAffects;
                if (mAttackAnim != null)
                {
                    mAttackAnim.Play(mFireAnimation);
                    // The event callback fires the volley, and the complete callback restores the
                    // idle clip and clears the flag.
                    mAttackAnim.animationEventDelegate = FireAnimEvent;
                    mAttackAnim.animationCompleteDelegate = FireAnimCompleteDelegate;
                    mPlayingAttackingAnim = true;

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
        // Spreads pulses evenly over 180 degrees. With 5 pulses the step is 45, giving angles 0,
        // 45, 90, 135 and 180 about z from +x, so the fan runs from right through up to left.
        float dAngle = 180.0f / ((float)(mNumPulses - 1));

        for (int i = 0; i < mNumPulses; i++)
        {
            if (mPendingPulses[i] != null)
            {
                float angle = dAngle * i;

                Quaternion rot = Quaternion.AngleAxis(angle, Vector3.forward);

                Vector3 dir = rot * Vector3.right;
                dir.Normalize();

                Vector3 pos = transform.position;

                pos.z += 0.1f;
                // Fixed offsets from the weapon, then mStartOffset out along the pulse direction.
                // With the default 10, the 90-degree pulse starts 10 - 2 = 8 units above the
                // weapon.
                pos.x -= 2.5f;
                pos.y -= 2.0f;

                pos += dir * mStartOffset;

                mPendingPulses[i].Spawn(NID, pos, mDamage, mSpeed, mLifeTime, mDamageAffects, IsPlayerWeapon, dir);

                mPendingPulses[i] = null;
            }
        }

        // The cooldown jitters by up to half a second either way, so a timer of 2 gives 1.5 to
        // 2.5.
        mFireCooldown = mFireTimer + Random.Range(-0.5f, 0.5f);

        return true;
    }


    private void FireAnimEvent(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip, tk2dSpriteAnimationFrame frame, int frameNum)
    {
        if (mPlayingAttackingAnim == true)
        {
            DoFire();

            // The event delegate is removed after the first event, so only one volley fires per
            // animation.
            mAttackAnim.animationEventDelegate = null;
        }
    }

    private void FireAnimCompleteDelegate(tk2dAnimatedSprite sprite, int clipID)
    {
        if (mPlayingAttackingAnim == true)
        {
            if (mAttackAnim != null)
            {
                mAttackAnim.animationCompleteDelegate = null;
                mAttackAnim.animationEventDelegate = null;

                mAttackAnim.Play(mIdleAnimation);
            }

            // The flag clears only after the clip ends, and only then may FireAtTarget reserve the
            // next volley.
            mPlayingAttackingAnim = false;
        }
    }
}

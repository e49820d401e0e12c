/*
 * Launches Dire's spike projectiles in counted volleys. TurnOnAttack sets how many spikes remain
 * and turns on mAutoTarget. Each successful FireAtDirection pulls a spike from the pool, aims it
 * at a jittered point near the player's damageable target and decrements the count. When the count
 * reaches zero it turns auto-targeting off, and FireAtTarget just forwards to FireAtDirection.
 */
using UnityEngine;

/// <summary>
/// Handles weapons, specifically firing projectiles.
/// </summary>
public class DireSpikeWeapon : WeaponSystem
{
    /// <summary>
    /// Spikes left in the current volley: 1 after Spawn, then overwritten by TurnOnAttack.
    /// </summary>
    private int mAmountToFire;

    /// <summary>
    /// Spawn WeaponSystem
    /// </summary>
    /// <param name="inParentNID">Spawning entity NID</param>
    public override void Spawn(uint inParentNID, NController inController, NInventoryWeaponProfile weaponProfile)
    {
       

        base.Spawn(inParentNID, inController, weaponProfile);
        mAmountToFire = 1;

    }

    /// <summary>
    /// Destroy WeaponSystem
    /// </summary>
    public override void Destroy()
    {
        base.Destroy();
    }

    /// <summary>
    /// Fire at given direction
    /// </summary>
    /// <param name="inAimDir">Fire direction</param>
    /// <param name="inDamageAffects">Damage all or players only</param>
    public override bool FireAtDirection(Vector3 inAimDir, ProjectileAI.DAMAGE_AFFECTS inDamageAffects)
    {
        // A killed weapon reports true without firing anything.
        if (Killed)
        {
            return (true);
        }

        bool shotFired = false;
        // With no spikes left nothing is fired and false is returned.
        if (mAmountToFire > 0)
        {


            NPool nPool = NPool.GetInstance();
            NPoolGameObj freeObj = nPool.GetFreeObject(mProjectilePrefab, true);
            // If a free pooled object, its DireSpike, the player or the player's damageable target
            // is missing, the shot is skipped and the count is left unchanged.
            if (freeObj != null)
            {
                DireSpike newDireSpike = freeObj.CachedGameObject.GetComponent<DireSpike>();
                if (newDireSpike != null)
                {
                    PlayerController targetController = GameDirector.GetInstance().Player;
                    if (targetController != null)
                    {
                        DamagebleTarget damageableTarget = targetController.GetDamageableTarget();
                        if (damageableTarget != null)
                        {

                            // inAimDir is ignored, and every spike starts heading left. The launch
                            // point is raised by -5 to 10 in y, and the target is offset by plus
                            // or minus 20 in y and plus or minus 5 in x. A player target at the
                            // origin therefore gives a point within x -5 to 5 and y -20 to 20.
                            Vector3 melLaunchPos = transform.position;
                            melLaunchPos.y += Random.Range(-5, 10.0f);
                            Vector3 melDirection = Vector3.left;

                            Vector3 targetPos = damageableTarget.transform.position;
                            targetPos.y += Random.Range(-20.0f, 20.0f);
                            targetPos.x += Random.Range(-5.0f, 5.0f);

                            newDireSpike.Spawn(NID, melLaunchPos, mDamage, mSpeed, mLifeTime, melDirection, targetPos);


                            mFireCooldown = mFireTimer;
                            shotFired = true;

                            mAmountToFire--;

                            AudioManager nAudioManager = GameDirector.GetInstance().NAudioManager;
                            nAudioManager.PlaySoundEffect(nAudioManager.GetAudioClip("direNeedle"));

                            // The last spike of a volley turns auto-targeting off. For example,
                            // with a volley of 3 this happens on the third shot.
                            if (mAmountToFire <= 0)
                            {
                                TurnOffAttack();
                            }
                        }

                    }
                }
            }

        }
        
        return(shotFired);
    }

    /// <summary>
    /// Fire at a given target
    /// </summary>
    /// <param name="damageableTarget">Target</param>
    /// <returns>Whether a shot was fired</returns>
    public override bool FireAtTarget(DamagebleTarget damageableTarget, ProjectileAI.DAMAGE_AFFECTS damageAffects)
    {
        // Both arguments are ignored; the spike is always aimed at the player.
        return (FireAtDirection(Vector3.zero, ProjectileAI.DAMAGE_AFFECTS.DA_PLAYER));
    }

    /// <summary>
    /// Replaces any count still left rather than adding to it.
    /// </summary>
    public void TurnOnAttack(int numAttacks)
    {
        mAmountToFire = numAttacks;
        mAutoTarget = true;
    }

    public void TurnOffAttack()
    {
        mAutoTarget = false;
    }
   
}

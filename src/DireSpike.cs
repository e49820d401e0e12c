/*
 * Moves one pooled spike projectile that homes on a fixed point chosen at spawn and damages the
 * player on contact. Spawn records the aim, the target point and a random starting drift, and
 * starts its collision and damage targets. UpdateLiveState then steers it each frame toward that
 * point, ramping speed up over its first 0.4 of age. It explodes on reaching the point, on
 * touching an unarmored player target, or when its damage target is no longer live. DoExplosion
 * spawns pooled explosion FX once and hands over to dead-wait.
 */
using UnityEngine;

/// <summary>
/// Basic projectile AI
/// </summary>
public class DireSpike : ProjectileAI
{
    public ParticleSystem mParticleSystem;

    private Vector3 mAimDirection;
    public float mRotationSpeed;
    public string mExplosionAnimation;

    private float mWobbleDir;
    private float mWobbleCooldown;
    public float mWobbleTimer;
    private Vector3 mInitialDirection;
    public MeshRenderer mMesh;
    private Vector3 mTargetPos;

    public CollisionTarget  mCollisionTarget;
    public DamagebleTarget  mDamageTarget;

    /// <summary>
    /// Spawn projectile
    /// </summary>
    /// <param name="inParentNID">Spawning entity NID</param>
    /// <param name="inPos">Spawning position</param>
    /// <param name="inDamage">Attack strength</param>
    /// <param name="inSpeed">How fast bullet travels</param>
    /// <param name="inLifeTime">How long does bullet live</param>
    /// <param name="inAimDirection">direction bullet will travel</param>
    /// <param name="targetPos">position the bullet homes in on</param>
    public virtual void Spawn(uint inParentNID, Vector3 inPos, int inDamage, float inSpeed, float inLifeTime, Vector3 inAimDirection, Vector3 targetPos)
    {

        // set up spawn
        base.Spawn(inParentNID, inPos, inDamage, inSpeed, inLifeTime, ProjectileAI.DAMAGE_AFFECTS.DA_PLAYER, false);
        mAimDirection = inAimDirection;

        transform.rotation = Quaternion.LookRotation(mAimDirection);

        mTargetPos = targetPos;

        // Random.Range(0, 10) returns 0 to 9, so values 0 to 4 give -1 and 5 to 9 give 1, each
        // with even odds.
        mWobbleDir = (Random.Range(0, 10) < 5) ? -1.0f : 1.0f;
        mWobbleCooldown = mWobbleTimer;
        // The drift has only a y part between -0.8 and 0.2, so early movement leans downward until
        // UpdateLiveState blends it out.
        mInitialDirection = new Vector3(0.0f, Random.Range(-0.8f, 0.2f), 0.0f);

        mStateWait = -1.0f;

        // The damage target must stay live for the spike to keep flying; UpdateLiveState explodes
        // the spike once it is not.
        mCollisionTarget.Spawn(NID, null);
        mDamageTarget.Spawn(NID, null, 0);
        mParticleSystem.Play();
    }

    /// <summary>
    /// Destroy object
    /// </summary>
    public override void Destroy()
    {
        mDamageTarget.Destroy();
        mCollisionTarget.Destroy();
        mParticleSystem.Stop();
        mParticleSystem.Clear();
        base.Destroy();
    }

    #region NStateMachine
    protected override void GoToDisabledState()
    {
        mParticleSystem.Stop();
        mParticleSystem.Clear();
        // Kills the damage target only if it is still live, so disabling never kills it twice.
        if (mDamageTarget.IsLive())
        {
            mDamageTarget.Kill(false);
        }
        
        base.GoToDisabledState();
    }

    /// <summary>Update</summary>
    protected override bool UpdateLiveState()
    {

        float deltaTime = GameDirector.GameDeltaTime;

        GameDirector gameDirector = GameDirector.GetInstance();

        PlayerController playerController = gameDirector.Player;
        
        // With no live player the spike flies straight along its last aim at full speed, with no
        // homing and no arrival check.
        if (playerController == null || playerController.IsKilled || playerController.IsDestroyed)
        {
            Vector3 melPos = transform.position + (mAimDirection * mSpeed * deltaTime);
            transform.position = melPos;
        }
        else
        {
            // Homes on the fixed mTargetPos, not on the player's current position.
            mAimDirection = mTargetPos - transform.position;
 
            float distLeft= mAimDirection.magnitude;

            // Arrival within 2 units explodes without a hit. For example, a spike at x = 10 with
            // its target at x = 11.5 is 1.5 away.
            if (distLeft <= 2.0f)
            {
                DoExplosion(false);
                return true;
            }
            mAimDirection.Normalize();

            mWobbleCooldown +=  mWobbleDir * deltaTime;
            if (mWobbleDir > 0.0f && mWobbleCooldown <= mWobbleTimer)
            {
                mWobbleDir = -1.0f;
            }
            else if (mWobbleDir < 0.0f && mWobbleCooldown >= mWobbleTimer)
            {
                mWobbleDir = 1.0f;
            }

            // Adds a downward bias of sin(mWobbleCooldown / mWobbleTimer) * 0.4 before
            // renormalizing. At spawn the ratio is 1, so about 0.84 * 0.4 = 0.34 is added
            // downward.
            float wobbleValue = Mathf.Sin(mWobbleCooldown / mWobbleTimer);

            Vector3 newAimDir = mAimDirection + (Vector3.down * wobbleValue * 0.4f);
            newAimDir.Normalize();
            mAimDirection = newAimDir;

            // Uses the angle between the aim and the -x axis, in degrees (57.29578 converts
            // radians), negated when the aim points up or level. Straight left gives 0 and
            // straight down gives 90. The rotation eases toward it at mRotationSpeed * deltaTime
            // per frame.
            float dot = Vector3.Dot(Vector3.right * -1.0f, newAimDir);
            float rotateAngle = Mathf.Acos(dot) * 57.29578f;
            if (newAimDir.y >= 0.0f)
            {
                rotateAngle = rotateAngle * -1;
            }

            Quaternion endRotation = Quaternion.Euler(0, 0, rotateAngle);
            transform.rotation = Quaternion.Slerp(transform.rotation, endRotation, mRotationSpeed * deltaTime);

            // percent ramps from 0 to 1 over the first 0.4 of mAge and scales both the blend and
            // the speed. At mAge 0.2 the direction is half aim and half drift, and it moves at
            // half of mSpeed. At age 0 the spike does not move.
            float percent = Mathf.Clamp(mAge, 0.0f, 0.4f) / 0.4f;
            newAimDir = (newAimDir * percent) + (mInitialDirection * (1.0f - percent));

            transform.position += newAimDir * mSpeed * percent * deltaTime;
        }

        // A damage target that is no longer live ends the spike without a hit.
        if (!mDamageTarget.IsLive())
        {
            DoExplosion(false);
        }
        return(true);
    }
    #endregion


    /// <summary>Trigger enter event.</summary>
    void OnTriggerEnter(Collider other)
    {
        DamagebleTarget damageableTarget = null;
        // Only PlayerTarget colliders whose DamagebleTarget is unarmored take damage. An armored
        // one lets the spike pass without exploding.
        if (other.tag == "PlayerTarget")
        {
            damageableTarget = other.GetComponent<DamagebleTarget>();
            if (damageableTarget != null && !damageableTarget.mArmor)
            {
                damageableTarget.TakeDamage(ParentNID, mDamage, mIsPlayerWeapon, 1);
                DoExplosion(true);
            }

        }


    }

    /// <summary>
    /// Set off explosion
    /// </summary>
    public void DoExplosion(bool hitTarget)
    {
		//already exploding
		if (mState != ProjectileState.PS_LIVE)
		{
			return;
		}

        // Marks the full lifetime as used and records whether a target was hit before entering
        // dead-wait.
        mAge = mLifeTime;
        mHitTarget = hitTarget;

        if (mExplosionAnimation != string.Empty)
        {
            NPool nPool = NPool.GetInstance();
            // Without a free pooled FX object, no explosion is shown, but the spike still goes to
            // dead-wait.
            NPoolGameObj freeObj = nPool.GetFreeObject(mExplosionAnimation, true);
            if (freeObj != null)
            {
                FXExplosion freeObjExplosion = freeObj.CachedGameObject.GetComponent<FXExplosion>();
                Vector3 explosionPos = transform.position;

                freeObjExplosion.Spawn(NID, explosionPos, 1.0f);
            }
        }

        GoToDeadWait();
    }
}

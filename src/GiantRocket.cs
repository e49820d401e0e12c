using UnityEngine;

/// <summary>
/// Pooled homing rocket that waits after launch, then flies to a fixed target position with a
/// vertical wobble and spin.
/// </summary>
public class GiantRocket : ProjectileAI
{
    public float mAfterBirthWaitTime;
    private float mAfterBirthWaitTimeCounter;
    public float mSinFactor;
    private float mLiveTime;
	
    private DamagebleTarget mTarget;
    private Vector3 mTargetPos;
    private float mWobbleDir;
    private float mWobbleCooldown;
    public float mWobbleTimer;
	
	// use class variable, and just disable instead of Destroying, as N items need to be.
    public ParticleSystem mTrailParticleSystem;
    public ParticleSystem mExplodeParticleSystem;
	
	// use class variable, and just disable instead of Destroying, as N items need to be.
    public tk2dBaseSprite mTKSprite;
	
    public CollisionTarget mCollisionTarget;
    public DamagebleTarget mDamageTarget;

    public virtual void Spawn(
        uint inParentNID, Vector3 inPos, int inDamage, float inSpeed, float inLifeTime, ProjectileAI.DAMAGE_AFFECTS inDamageAffects, DamagebleTarget inTarget)
    {
        base.Spawn(inParentNID, inPos, inDamage, inSpeed, inLifeTime, inDamageAffects, false);
		
		mTarget = inTarget;
		
		// misc init
        mAfterBirthWaitTimeCounter = mAfterBirthWaitTime;
        mLiveTime = 0.0f;
        mWobbleDir = 1.0f;
        mWobbleCooldown = mWobbleTimer;
		
		// restart the particles, bc we reuse these particle systems later
		mTrailParticleSystem.Clear();
        mTrailParticleSystem.Play();
		
		mExplodeParticleSystem.Clear();
        mExplodeParticleSystem.Stop();
		
		mTKSprite.renderer.enabled = true;
		
        mCollisionTarget.Spawn(NID, null);
        mDamageTarget.Spawn(NID, null, 0);

        // Removed in Destroy; a rocket destroyed without it would keep receiving target events.
        Messenger<uint>.AddListener("Target Destroyed", OnTargetDestroyed);
    }

    public override void Destroy()
    {
        mDamageTarget.Destroy();
        mCollisionTarget.Destroy();
        Messenger<uint>.RemoveListener("Target Destroyed", OnTargetDestroyed);
        base.Destroy();
    }

    private void OnTargetDestroyed(uint inTargetNID)
    {
        // only while the rocket is still live
        if (mTarget != null && mTarget.NID == inTargetNID && mState == ProjectileState.PS_LIVE)
        {
            mTarget = null;
            DoExplosion();
        }
    }
	
    protected override bool UpdateLiveState()
    {
        float deltaTime = GameDirector.GameDeltaTime;
        if (mAfterBirthWaitTimeCounter > 0)
        {
            mAfterBirthWaitTimeCounter -= deltaTime;
            if (mAfterBirthWaitTimeCounter <= 0.0f)
            {
                // LETS SET OUR TARGET HERE TO BE SAFE - TARGETS CAN DIE WHILE WE ARE IN THE WAITSTATE
                if (mTarget != null)
                {
                    // The position is taken once; the rocket flies to this point, not after the
                    // moving target.
                    mTargetPos = mTarget.transform.position;
                    mLiveTime = 0.0f;
                }
                else
                {
                    // With no target it flies 200 units toward negative x instead.
                    mTargetPos = transform.position;
                    mTargetPos.x -= 200.0f;
                }
            }
        }
        else
        {
            mLiveTime += deltaTime;

            Vector3 pos = transform.position;
            Vector3 dirToTargetPos = mTargetPos - pos;

            // take distance before normalizing!
            float distance = dirToTargetPos.magnitude;

            // if close enough, then explode!
            if (distance < 5.0f)
            {
                DoExplosion();
                return true;
            }

            dirToTargetPos.Normalize();

            // sin the ball, then renormalize, bc it's twice the amount of a direction if both X and Y were non-zero.
            // this is used to offset the rocket's movement in the opposite direction to make a nice error-wobble
            mWobbleCooldown += mWobbleDir * deltaTime;
            if (mWobbleDir > 0.0f && mWobbleCooldown <= mWobbleTimer)
            {
                mWobbleDir = -1.0f;
            }
            else if (mWobbleDir < 0.0f && mWobbleCooldown >= mWobbleTimer)
            {
                mWobbleDir = 1.0f;
            }
            // Near the midpoint the argument is about 1, so the offset is about sin(1) times
            // mSinFactor downward, which is about 0.84 times mSinFactor.
            float up = Mathf.Sin(mWobbleCooldown / mWobbleTimer);
            dirToTargetPos += Vector3.down * up * mSinFactor;
            dirToTargetPos.Normalize();
           
            // set new pos
            transform.position = transform.position + (dirToTargetPos * mSpeed * deltaTime);
            // Spins one full turn per second on z.
            transform.Rotate(0.0f, 0.0f, 360.0f * deltaTime);
        }

        // Shot down by damage: it explodes through the same path as hitting the point.
        if (mDamageTarget.IsLive() == false)
        {
            DoExplosion();
        }
        return true;
    }
	
    protected override void GoToDisabledState()
    {
		mTrailParticleSystem.Clear();
        mTrailParticleSystem.Stop();

        mExplodeParticleSystem.Clear();
        mExplodeParticleSystem.Stop();
		
        if (mDamageTarget.IsLive() == true)
        {
            mDamageTarget.Kill(false);
        }
		
		base.GoToDisabledState();
    }

    protected override void GoToDeadWait()
    {
        // Gives the explosion particles 0.25 seconds before the base dead wait carries on.
        mStateWait = 0.25f;
        base.GoToDeadWait();
    }

    public void DoExplosion()
    {
        mTrailParticleSystem.Stop();

        mExplodeParticleSystem.Play();

        mTKSprite.renderer.enabled = false;

        GoToDeadWait();
    }
}

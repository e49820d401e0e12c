/*
 * Flies a pooled rocket in a straight line until it touches a live, unarmored enemy that is not
 * fully auto-targeted; that enemy becomes its homing target through HomingTarget, a setter that
 * keeps a damage counter on the target. While homing, the rocket bends its direction toward the
 * target each tick. Within 10 units it damages the target and enters a one-second dead-wait with
 * the mesh hidden. Armored enemies within 5 units reflect it and clear the homing target.
 * Target-loss Messenger listeners are added in Spawn and removed in Destroy.
 */
using UnityEngine;

public class RocketGeneralAI : ProjectileAI
{
    private Vector3 mAimDirection;
    public float mRotationRate;
	public bool mArmorBounce;
	
	private DamagebleTarget mTarget;
	private uint mTargetID;
	
	public MeshRenderer mMesh;
	public TrailRenderer mTrail;
    public ParticleSystem mSmokePS;
	public string mExplosionAnimation;
	
	public uint DamageTargetID
	{
		get { return mTargetID; }
	}
	
    public virtual void Spawn(uint inParentNID, Vector3 inPos, int inDamage, float inSpeed, float inLifeTime,
            DAMAGE_AFFECTS inDamageAffects, bool inIsPlayerWeapon,
            Vector3 inAimDirection)
    {
        base.Spawn(inParentNID, inPos, inDamage, inSpeed, inLifeTime, inDamageAffects, inIsPlayerWeapon);

        mAimDirection = inAimDirection;
		
		transform.rotation = Quaternion.Euler( 0.0f, 0.0f, 0.0f );
		
		if ( mSmokePS != null )
		{
			mSmokePS.Play();
		}
		else if ( mTrail != null )
		{
			mTrail.enabled = true;
		}
		
		mStateWait = -1.0f;
		
		// These are cleared directly rather than through the setter, so no target's auto-target
		// counter changes here.
		mTarget = null;
		mTargetID = 0;
		
		if ( mMesh != null )
		{
			mMesh.gameObject.SetActive(true);
		}

		Messenger<uint>.AddListener( "Target Disabled" , OnTargetDisabled );
		Messenger<uint>.AddListener( "Target Destroyed" , OnTargetDestroyed );
    }
	
	public override void Destroy()
	{
		Messenger<uint>.RemoveListener( "Target Disabled" , OnTargetDisabled );
		Messenger<uint>.RemoveListener( "Target Destroyed" , OnTargetDestroyed );
		HomingTarget = null;
		
		if ( mSmokePS != null )
		{
			mSmokePS.Clear();
			mSmokePS.Stop();
		}
		else if ( mTrail != null )
		{
			mTrail.enabled = false;
		}
		
		base.Destroy();
	}
	

    protected override bool UpdateLiveState()
    {
		float deltaTime = GameDirector.GameDeltaTime;

		// check target
        if ( mTarget != null )
        {
			Transform targetTansform = mTarget.transform;
			Vector3 targetPosition = targetTansform.position;
			targetPosition.z = this.transform.position.z;

			Vector3 aimDirection = targetPosition - transform.position;
			float distance = aimDirection.magnitude;
			// The proximity radius is 10 units, measured in the rocket's z plane because the
			// target's z was replaced above.
			if ( distance <= 10.0f )
			{
				DoTargetExplosion( mTarget );
				return true;
			}

			// Lerping toward the unnormalized target vector by deltaTime, then normalizing, makes
			// distant targets pull harder. Aim (1,0,0), target offset (0,20,0) and dt 0.02 give
			// (0.98,0.4,0), which normalizes to about (0.93,0.38,0).
			mAimDirection = Vector3.Lerp( mAimDirection, aimDirection, deltaTime );
			
			mAimDirection.Normalize();
		}
		
        Vector3 newPosition = transform.position + mAimDirection * mSpeed * deltaTime;
        transform.position = newPosition;
		// The body turns smoothly toward the travel direction at mRotationRate, while movement
		// already uses the new direction.
		transform.rotation = Quaternion.Slerp( transform.rotation, Quaternion.LookRotation( mAimDirection ), mRotationRate * deltaTime );
		
        return true;
    }
	
	
	protected override void GoToDeadWait()
	{
		if ( mSmokePS != null )
		{
			mSmokePS.Stop();
		}
		else if ( mTrail != null )
		{
			mTrail.enabled = false;
		}
		
		// This is set before base.GoToDeadWait copies it into the countdown.
		mStateWait = 1.0f;
		HomingTarget = null;
		if ( mMesh != null )
		{
			mMesh.gameObject.SetActive(false);
		}
		
		base.GoToDeadWait();
	}

	
	protected override void GoToDisabledState()
	{
		if ( mSmokePS != null )
		{
			mSmokePS.Stop();
		}
		else if ( mTrail != null )
		{
			mTrail.enabled = false;
		}
		
		base.GoToDisabledState();
	}
	
    void OnTriggerEnter(Collider other)
    {
		if ( mState != ProjectileState.PS_LIVE )
		{
			return;
		}

        // Only EnemyTarget objects are considered, whatever mIsPlayerWeapon is, and only while the
        // rocket is live.
        if (other != null && other.tag == "EnemyTarget")
        {
			DamagebleTarget damageTarget = other.GetComponent<DamagebleTarget>();
            if ( damageTarget != null )
            {
				if ( damageTarget.mArmor )
				{
					HandleArmoredTarget( damageTarget );
				}
				else if ( (mTarget == null) &&
						damageTarget.IsLive() &&
						!damageTarget.IsFullyAutoTargetted() )
				{
					HomingTarget = damageTarget;
				}
            }
        }
	}
	
    /// <summary>
    /// The armor check repeats each physics step while overlapping, because on entry the rocket can
    /// still be farther than 5 units away.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
		if ( mState != ProjectileState.PS_LIVE )
		{
			return;
		}
		
        if ( other != null &&
				other.tag == "EnemyTarget")
        {
			DamagebleTarget damageTarget = other.GetComponent<DamagebleTarget>();
            if ( damageTarget != null && damageTarget.mArmor )
            {
				HandleArmoredTarget( damageTarget );
            }
        }
	}
	
	private void HandleArmoredTarget( DamagebleTarget damageTarget )
	{
		Transform targetTansform = damageTarget.transform;
		Vector3 targetPosition = targetTansform.position;
		targetPosition.z = this.transform.position.z;

		Vector3 aimDirection = targetPosition - transform.position;
		float distance = aimDirection.magnitude;
		if ( distance <= 5.0f )
		{
			// Reflecting across the -x normal flips only the x part: offset (3,4,0) becomes
			// (-3,4,0), which normalizes to (-0.6,0.8,0).
			mAimDirection = Vector3.Reflect( aimDirection, Vector3.right * -1.0f );
			mAimDirection.Normalize();
			
			HomingTarget = null;
		}
	}
	
	private void OnTargetDestroyed( uint inTargetNID )
	{
		OnTargetDisabled( inTargetNID );
	}
	
	private void OnTargetDisabled( uint inTargetNID	)
	{
		if ( mTargetID == inTargetNID &&
		(mState == ProjectileAI.ProjectileState.PS_LIVE) )
		{
			HomingTarget = null;
		}
	}
	
	public void DoTargetExplosion( DamagebleTarget damageTarget )
	{
		if ( mState != ProjectileState.PS_LIVE )
		{
            return;
		}

        // Damage applies only to the current homing target and never to an armored one.
        if (damageTarget != mTarget || damageTarget.mArmor)
        {
            return;
        }

        bool otherDestroyed = damageTarget.TakeDamage(ParentNID, mDamage, mIsPlayerWeapon, 1);
		// Rocket stats count only for player rockets whose TakeDamage returned true.
		if ( otherDestroyed && mIsPlayerWeapon)
		{		
			NAppProfile.GetInstance().ActivePlayerProfile.AddTotalRocketDamage( mDamage );
			GameDirector.GetInstance().mGameInstance.mRocketDamage += mDamage;
		}
		
        mAge = mLifeTime;
		mHitTarget = true;
		
		if ( mExplosionAnimation != string.Empty )
		{
			NPool pool = NPool.GetInstance();
			NPoolGameObj poolObj = pool.GetFreeObject( mExplosionAnimation, true );
			if ( poolObj != null )
			{
                FXExplosion fx = poolObj.CachedGameObject.GetComponent<FXExplosion>();
                Vector3 explodePos = transform.position;
				fx.Spawn( NID, explodePos, 0.6f );
			}
		}
		
		GoToDeadWait();
    }
	
	
	public DamagebleTarget HomingTarget
	{
		set
		{
			if ( mTarget != null )
			{
				// reduce auto aim damage amount
				if ( mTarget.mAutoTargetDamage - mDamage >= 0 )
				{
					mTarget.mAutoTargetDamage -= mDamage;
				}
			}
			
			this.mTarget = value;
			if ( mTarget != null )
			{
				mTargetID = value.NID;
				
				// increase auto aim damage amount
				mTarget.mAutoTargetDamage += mDamage;
			}
			else
			{
				mTargetID = 0;
			}
		}
		get { return mTarget; }
	}
}

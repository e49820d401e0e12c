/*
 * Drives a pooled homing missile on top of the shared projectile state machine. Spawn, or
 * SetSpawnPendingHold before it, locks a target through HomingTarget, which also keeps a running
 * auto-target damage total on that target. Each live tick steers toward the target in the
 * missile's z plane, adds a downward wobble, turns the body toward the aim and ramps speed up over
 * the first 0.4 seconds. Coming within 5 units of the homing target, or touching it, deals damage
 * and enters dead-wait; an armored target instead deflects the missile and ends homing.
 * Target-loss Messenger listeners are added in Spawn and removed in Destroy, where the reticule is
 * also released.
 */
using UnityEngine;

public class MissileAI : ProjectileAI
{
    public float mRotationSpeed;
	public float mExplosionScale = 1.0f;
	public string mExplosionAnimation;
	
	private DamagebleTarget mTarget;
	private uint mTargetID;
	private float mWobbleDir;
	private float mWobbleCooldown;
    public float mWobbleTimer;
	private Vector3 mInitialDirection;
	private MeshRenderer mMesh;
	private Vector3 mAimDirection;
	private Reticule mReticule;
	public UnityEngine.ParticleSystem mMissileSmoke = null;
    public TrailRenderer mTrail;
	private bool mArmorBounced;
    private Transform mMeshTransform;
	
	public static Quaternion mDefaultRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
	
	public uint DamageTargetID
	{
		get { return mTargetID; }
	}
	
	public Reticule TargetReticule
	{
		set { mReticule = value; }
		get { return mReticule; }
	}

    public override void Awake()
    {
		base.Awake();

        mMesh = CachedGameObject.GetComponentInChildren<MeshRenderer>();
        mMeshTransform = mMesh.transform;
    }

    public virtual void Spawn(uint inParentNID, Vector3 inPos, int inDamage, float inSpeed, float inLifeTime,
            DAMAGE_AFFECTS inDamageAffects, bool isInPlayerWeapon,
            DamagebleTarget inTarget)
	{
		base.Spawn( inParentNID, inPos, inDamage, inSpeed, inLifeTime, inDamageAffects, isInPlayerWeapon );
		
		// This goes through the setter, so the target's auto-target counter is updated. After
		// SetSpawnPendingHold with the same target and damage, the setter first removes the amount
		// and then re-adds it (10 -> 0 -> 10), so the damage is not counted twice.
		HomingTarget = inTarget;
		if ( mReticule != null )
		{
			mReticule.MissileNID = NID;
		}
		
		transform.rotation = mDefaultRotation;
		mMeshTransform.rotation = Quaternion.LookRotation( new Vector3( 0.0f, 0.0f, -1.0f ) );

        mWobbleDir = Random.Range( 0, 10 ) < 5 ? -1.0f : 1.0f;
        mWobbleCooldown = mWobbleTimer;

		// This is the launch kick used while the missile ramps up: a vertical vector between 0.8
		// down and 0.2 up, blended out over the first 0.4 seconds of age.
		mInitialDirection = new Vector3( 0.0f, Random.Range( -0.8f, 0.2f ), 0.0f );
		
		mStateWait = -1.0f;
		if ( mMissileSmoke != null )
		{
			mMissileSmoke.Play();
		}
		else if ( mTrail != null )
		{
			mTrail.enabled = true;
		}
		
		mArmorBounced = false;

        if (mMesh != null)
        {
            mMesh.gameObject.SetActive(true);
        }
		
		// These are paired with the RemoveListener calls in Destroy, so a pooled missile registers
		// again only after its earlier registration was removed.
		Messenger<uint>.AddListener( "Target Disabled" , OnTargetDisabled );
		Messenger<uint>.AddListener( "Target Destroyed" , OnTargetDestroyed );
    }
	
	public override void Destroy()
	{
		HomingTarget = null;
		
		if ( mMissileSmoke != null )
		{
			mMissileSmoke.Clear();
			mMissileSmoke.Stop();
		}
		else if ( mTrail != null )
		{
			mTrail.enabled = false;
		}
		
		if ( mReticule != null )
		{
			mReticule.SetDestroySelf();
			mReticule = null;
		}
		
		Messenger<uint>.RemoveListener( "Target Disabled" , OnTargetDisabled );
		Messenger<uint>.RemoveListener( "Target Destroyed" , OnTargetDestroyed );
		
		Messenger<uint, uint>.Broadcast( "Missile Destroyed", this.NID, ParentNID );
		base.Destroy();		
	}
	
	private void OnTargetDestroyed( uint inTargetNID )
	{
		OnTargetDisabled( inTargetNID );
	}
	
	private void OnTargetDisabled( uint inTargetNID	)
	{
		// The event is ignored unless the lost target is the one being homed and the missile is
		// still live; the missile then flies on along its last aim.
		if ( mTargetID == inTargetNID &&
		(mState == ProjectileAI.ProjectileState.PS_LIVE) )
		{
			SwitchOffHomingMode();
			
			if ( mReticule != null )
			{
				mReticule.SetDestroySelf();
				mReticule = null;
			}
		}
	}
	
	protected override void GoToDeadWait()
	{
		HomingTarget = null;
		
		if ( mMissileSmoke != null )
		{
			mMissileSmoke.Stop();
		}
		else if ( mTrail != null )
		{
			mTrail.enabled = false;
		}
		
		// This must be set before base.GoToDeadWait copies mStateWait into the countdown; it gives
		// the smoke 1.5 seconds with the mesh hidden.
		mStateWait = 1.5f;
		
		if ( mMesh != null )
		{
			mMesh.gameObject.SetActive(false);
		}
		
        if (mReticule != null)
        {
            mReticule.SetDestroySelf();
            mReticule = null;
        }
		
		base.GoToDeadWait();
	}
    
	
	protected override bool UpdateLiveState()
	{
        float deltaTime = GameDirector.GameDeltaTime;
		
		// check target
        if ( mTarget != null )
        {
			Transform targetTansform = mTarget.transform;
			Vector3 targetPosition = targetTansform.position;
			// The target's depth is replaced by the missile's, so distance and aim are measured in
			// the missile's z plane only.
			targetPosition.z = this.transform.position.z;

			mAimDirection = targetPosition - transform.position;
			float distance = mAimDirection.magnitude;
			if ( distance <= 5.0f )
			{
				DoTargetExplosion( mTarget );
				return true;
			}
			
			mAimDirection.Normalize();
        }
				
        // update wobble offset
        mWobbleCooldown += mWobbleDir * deltaTime;
		if ( mWobbleDir > 0.0f &&
			mWobbleCooldown <= mWobbleTimer )
		{
			mWobbleDir = -1.0f;
		}
		else if ( mWobbleDir < 0.0f &&
			mWobbleCooldown >= mWobbleTimer )
		{
			mWobbleDir = 1.0f;
		}
        // The wobble bends the aim downward by up to 0.4 units. When mWobbleCooldown equals
        // mWobbleTimer, sin(1) is about 0.84, so the offset is about 0.34.
        float wobbleOffset = Mathf.Sin( mWobbleCooldown / mWobbleTimer ) * 0.4f;
				
		Vector3 aimDirection = mAimDirection + (Vector3.down * wobbleOffset);
		aimDirection.Normalize();
		
		if ( mTarget != null )
		{
			mAimDirection = aimDirection;			
		}
		
		// This turns the aim into a z angle: the dot with -x gives acos(-x), which is negated for
		// upward aims, and then 180 is added. Aim (1,0,0) gives -180+180 = 0 degrees; aim (-1,0,0)
		// gives 0+180 = 180.
		float aimDot = Vector3.Dot( Vector3.right * -1.0f, aimDirection );
        float aimAngle = Mathf.Acos( aimDot ) * Mathf.Rad2Deg;
        if (aimDirection.y >= 0.0f)
            aimAngle *= -1.0f;
        Quaternion newRotation = Quaternion.Euler(0.0f, 0.0f, aimAngle + 180.0f);
        transform.rotation = Quaternion.Slerp(transform.rotation, newRotation, mRotationSpeed * deltaTime);
		
		// The weight grows from 0 to 1 over the first 0.4 seconds of age and scales both the
		// direction blend and the speed. At age 0.1 the weight is 0.25, so the direction is a
		// quarter aim and three quarters launch kick, moved at a quarter of mSpeed.
		float weight = Mathf.Clamp( mAge, 0.0f, 0.4f ) / 0.4f;
		aimDirection = (aimDirection * weight) + (mInitialDirection * (1.0f - weight));
		transform.position += aimDirection * mSpeed * weight * deltaTime;
		
		if ( mArmorBounced )
		{
			mMeshTransform.Rotate( 0.0f, 0.0f, deltaTime * 900.0f );
		}
		
        return true;
    }
	
    
	public void SwitchOffHomingMode()
	{
		HomingTarget = null;
	}
	
	public DamagebleTarget HomingTarget
	{
		set
		{
			// This keeps mAutoTargetDamage as the damage of the missiles homing on each target.
			// The old target loses mDamage unless that would drop it below zero, and the new one
			// gains mDamage. Because the subtraction uses the current mDamage, mDamage has to stay
			// the same while a target is held.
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
	
	public virtual void SetSpawnPendingHold( DamagebleTarget inTarget, bool isPlayerWeapon, int inDamage )
	{
		base.SetSpawnPendingHold();
		
		mDamage = inDamage;
		
		HomingTarget = inTarget;
		if ( isPlayerWeapon )
		{
			this.TargetReticule = GameDirector.GetInstance().NHUD.CreateReticule( inTarget, this.NID );
		}
	}
	
	public void FreePendingHold( bool isPlayerWeapon )
	{
		HomingTarget = null;
		if ( this.TargetReticule != null )
		{
			this.TargetReticule.SetDestroySelf();
			this.TargetReticule = null;
		}
		
		base.FreePendingHold();
	}
	
	public void DoTargetExplosion( DamagebleTarget damageTarget )
	{
		if ( mState != ProjectileState.PS_LIVE )
		{
            return;
		}

        // Damage is dealt only to the current homing target and never to an armored one; any other
        // contact leaves the missile flying.
        if (damageTarget != HomingTarget || damageTarget.mArmor)
        {
            return;
        }

        bool otherDestroyed = damageTarget.TakeDamage(ParentNID, mDamage, mIsPlayerWeapon, 1);
		if ( otherDestroyed )
		{		
			NAppProfile.GetInstance().ActivePlayerProfile.AddTotalMissileDamage( mDamage );
			GameDirector.GetInstance().mGameInstance.mMissileDamage += mDamage;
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
				fx.Spawn( NID, explodePos, mExplosionScale );
			}
		}
		
		GoToDeadWait();
    }
	
	protected override void GoToDisabledState()
	{
		if ( mMissileSmoke != null )
		{
			mMissileSmoke.Clear();
			mMissileSmoke.Stop();
		}
		else if ( mTrail != null )
		{
			mTrail.enabled = false;
		}
		
		base.GoToDisabledState();
	}
    
	void OnTriggerEnter( Collider other )
	{
		if ( other != null &&
            mIsPlayerWeapon &&
		     other.tag == "EnemyTarget" )
		{
			DamagebleTarget damageTarget = other.GetComponent<DamagebleTarget>();
            if (damageTarget != null)
            {
				if ( damageTarget.mArmor )
				{
					// The bounce sound plays only while homing, so a missile that has already
					// bounced bounces silently.
					if (HomingTarget != null)
                    	GameDirector.GetInstance().NAudioManager.PlaySoundEffect(GameDirector.GetInstance().NAudioManager.mSoundMissileBounce, 0.5f);
					
					mArmorBounced = true;
					
					SwitchOffHomingMode();
					
					Quaternion rotation = Quaternion.AngleAxis( Random.Range(-55.0f, 55.0f), Vector3.forward);
					// This reverses the stored aim and turns it by a random angle within 55
					// degrees either way; with homing off, UpdateLiveState keeps flying along this
					// direction.
					mAimDirection = rotation * -mAimDirection;
				}
				else
				{
					DoTargetExplosion( damageTarget );
				}
			}
		}
	}
}

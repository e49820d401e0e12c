/*
 * Tracks hit points for one damageable object and turns hits into damage, death effects, score and
 * item drops. Spawn stores an optional controller and calls ComeAlive to refill hit points.
 * TakeDamage lets that controller adjust the damage, caps it for bosses and subtracts it. On a
 * kill it notifies the controller, then scores and kills when a player weapon landed the hit.
 * Destroy and DisableAllTargetting announce this object's NID through Messenger broadcasts, and
 * OnTriggerEnter trades collision damage with objects tagged PlayerTarget.
 */
using UnityEngine;
using System;

public class DamagebleTarget : NGameObject
{
	public bool
		mDontOverrideHitPoints	= false;
	public int
		mInitialHitpoints	= 0,
		mKillPoints		= 0,
		mCollisionDamage	= 0;
	public bool
		mInvulnerable		= false,
		mArmor			= false,	// set to true to just discard all damage..
		mShielded		= false;	// set to true to not take any damage..
	public string
		mDeathAnimPF;
	public float
		// how big the explosion should appear;
		mDeathExplosionScale	= 1.0f;
	public bool
		mKilled	= false;

	public bool
		mDropItem			= false;
	public float
		mDropItemChance			= 0.0f,
		mDropItemMinValue		= 0.0f,
		mDropItemMaxValue		= 0.0f;
	public GameObject
		mAssociatedGameObject		= null;

	private int
		mAdditionalHitpoints	= 0,
		mHitpoints		= 0;
	private NController
		mController		= null;
	private bool
		mIsPlayerTarget		= false,
		mPlayedDeathAnim	= false;

	public int
		mAutoTargetDamage	= 0;

	public int
		HitPoints
	{
		get { return mHitpoints; }
		set { mHitpoints = value; }
	}
	public int
		TotalHitPoints
	{
		// Full hit points are the prefab's initial value plus the extra passed to Spawn, e.g. 100
		// + 20 = 120.
		get { return mInitialHitpoints + mAdditionalHitpoints; }
	}

	public bool IsFullyAutoTargetted()
	{
		// True once pending auto-target damage covers all remaining hit points, e.g. 30 hit points
		// with 30 queued; a queued value of zero never counts.
		return mAutoTargetDamage > 0 && mAutoTargetDamage >= mHitpoints;
	}

	public bool IsAutoTargetted()
	{
		return mAutoTargetDamage > 0;
	}

	private bool
		mBossTarget		= false;

	public bool
		IsBossTarget
	{
		get { return mBossTarget; }
	}

	private bool
		mKilledByPlayer;

	public bool
		KilledByPlayer
	{
		get { return mKilledByPlayer; }
	}

	public bool
		IsKillzoneAffected
	{
		get { return mController == null || mController.mDisableKillzoneAffected == false; }
	}

	public	virtual void Spawn( uint inParentNID, NController inController, int additionalHitpoints )
	{
		base.Spawn( inParentNID );

		mController = inController;
		mAdditionalHitpoints	= additionalHitpoints;

		mBossTarget		= (inController != null) ? inController.IsBossController() : false;

		// ComeAlive must follow the additional hit point assignment, since it refills hit points
		// from initial plus additional.
		ComeAlive();

		mIsPlayerTarget		= tag == "PlayerTarget";
		mPlayedDeathAnim	= false;

		mAutoTargetDamage	= 0;

		mKilledByPlayer		= false;
		mKilled			= false;
	}
	public	override	void Destroy()
	{
		// Zeroing hit points before the broadcast makes IsLive false for any listener that reacts
		// to it.
		mHitpoints		= 0;
		mAutoTargetDamage	= 0;

		Messenger<uint>.Broadcast( "Target Destroyed", NID );

		base.Destroy();
	}
	public void DisableAllTargetting()
	{
		Messenger<uint>.Broadcast( "Target Disabled", NID );
	}
	public void ComeAlive()
	{
		mHitpoints		= mInitialHitpoints + mAdditionalHitpoints;
		
		mPlayedDeathAnim	= false;
		mAutoTargetDamage	= 0;

		mKilledByPlayer		= false;
		mKilled			= false;
	}
	public void Kill( bool bPlayDeathAnim )
	{
		// The mKilled guard makes Kill run once until ComeAlive clears it.
		if ( mKilled == true )
			return;
		mKilled = true;

		// Only positive hit points are clamped, so an overkill value such as -15 stays negative.
		if ( mHitpoints > 0 )
			mHitpoints = 0;

		if ( bPlayDeathAnim )
		{
			// The death explosion plays at most once per life. It comes from the shared pool and
			// is skipped if the pool returns no object.
			if ( mPlayedDeathAnim == false && mDeathAnimPF != String.Empty )
			{
				NPool pool = NPool.GetInstance();
				
				NPoolGameObj poolObj = pool.GetFreeObject( mDeathAnimPF, true );
				if ( poolObj != null )
				{
					FXExplosion explosion = poolObj.CachedGameObject.GetComponent<FXExplosion>();
					Vector3 pos = transform.position;
					pos.z = -30.0f;
					explosion.Spawn( NID, pos, mDeathExplosionScale );
				}

				mPlayedDeathAnim = true;
			}
		}
	}
	public bool IsTargettable()
	{
		// Armored targets stay targettable at zero hit points, but a killed target never is.
		return ( mArmor || mHitpoints > 0 ) && mKilled == false;
	}
	public bool IsLive()
	{
		return mHitpoints > 0;
	}
	public bool IsPlayerTarget()
	{
		return mIsPlayerTarget;
	}
	public NController GetController()
	{
		return mController;
	}

	public virtual bool TakeDamage( uint instigatorNID, int inDamage, bool isPlayerWeapon, int inScoreMultiplier )
	{
		bool
			bAppliedDamage = false;
		// Invulnerable, armored, shielded or already killed targets refuse damage entirely and
		// report false.
		if ( mInvulnerable == true || mArmor == true || mShielded == true || mKilled == true )
			return false;

		if ( mController != null )
			inDamage = mController.CalculateDamageToApply( instigatorNID, inDamage, isPlayerWeapon );

		// With 1000 total hit points each hit is capped at 50. Below 20 total hit points the cap
		// is 0, so the check below applies nothing.
		if ( IsBossTarget )
		{
			// Always let boss take 5% damage or less.. bosses are tough!
			inDamage = Mathf.Min( inDamage, (int)(TotalHitPoints * 0.05f) );
		}

		if ( mHitpoints > 0 && inDamage > 0 )
		{
			mHitpoints -= inDamage;
			bAppliedDamage = true;

			if ( mController )
			{
				mController.NotifyTakeDamage( instigatorNID, inDamage, isPlayerWeapon, this );
			}

			GameDirector gDirector = GameDirector.GetInstance();
			GameInstance gameInstance = gDirector.mGameInstance;

			if ( mHitpoints <= 0 )
			{
				if ( mIsPlayerTarget )
				{
					Debug.Log( "Player target killed!" );
				}

				if ( mController )
				{
					mController.NotifyDamageableTargetKilled( this );
					// Only player-weapon kills award score, set KilledByPlayer and call Kill.
					// Other kills leave mKilled false with hit points at or below zero.
					if ( isPlayerWeapon == true )
					{
						gameInstance.AddScore( mKillPoints );

						mKilledByPlayer	= true;

						Kill( true );
					}

					if ( mDropItem == true && mDropItemChance > 0.0f)
					{
						// With a chance of 0.3, the roll in [0, 1] must land at or below 0.3, so
						// roughly three kills in ten drop a pickup.
						if ( mDropItemChance >= UnityEngine.Random.Range( 0.0f, 1.0f ) )
						{
							ItemManager itemManager = gDirector.NItemManager;
							if ( itemManager != null )
							{
								Pickup pickup = itemManager.GetRandomPickupWithCutoff( mDropItemMinValue, mDropItemMaxValue );
								if ( pickup != null )
								{
									Vector3 itemSpawnPosition = transform.position;
									itemSpawnPosition.z	= GameDirector.ITEM_Z;
									Vector3 itemTargetPosition = itemSpawnPosition;
									// The pickup starts at the target and is sent toward the fixed
									// x, keeping the target's y.
									itemTargetPosition.x = GameDirector.ENERJULE_KILL_X;
									pickup.Spawn( 0, itemSpawnPosition, itemTargetPosition, 50.0f );
								}
							}
						}
					}
				}
			}
		}
		return bAppliedDamage;
	}

	private void OnTriggerEnter( Collider other )
	{
		if ( other != null )
		{
			if ( IsTargettable() == true )
			{
				// Only a live non-player object with collision damage reacts, and only to
				// colliders tagged PlayerTarget.
				if ( mIsPlayerTarget == false && other.tag == "PlayerTarget" && mCollisionDamage > 0 )
				{
					DamagebleTarget target = other.GetComponent<DamagebleTarget>();
					if ( target != null )
					{
						// apply collision damage on player target..
						// false, because this is not a player weapon
						// use 1 for score multiplier = no multiplier...
						target.TakeDamage( ParentNID, mCollisionDamage, mIsPlayerTarget, 1 );

						// touch damage, ie: this actually collided with the player..
						if ( IsBossTarget == false )
						{
							// In return this object takes the player's collision damage as a
							// player-weapon hit, so a kill here scores. Bosses are exempt.
							TakeDamage( target.NID, target.mCollisionDamage, true, 1 );
						}
					}
				}
			}
		}
	}
}

/*
 * Keeps an inspector-filled table of pickup kinds and hands out pooled Pickup objects from it.
 * NInitialize fills the object pool for each entry's name. OnLevelStarted stamps every entry's
 * last-spawn time and turns weapon and shield entries on only when the player has that item.
 * Unpausing pushes those stamps later by the pause time. GetRandomPickupWithCutoff filters the
 * table by enabled flag, cooldown, a roll-value window and a random chance roll, then picks one
 * survivor at random. GetRandomPickup picks any index and checks only the cooldown. The listeners
 * added in Awake are removed in OnDestroy.
 */
using UnityEngine;
using System;

public class ItemManager : NManager
{
	[Serializable]
	public class PickUpInfo
	{
		public Pickup.PICKUP_TYPES			mPickupType;
		public string                       mPickUpName;
        public bool                         mEnabled;
		public float						mLastSpawnedTime;
		public float						mWaitTime;
		public float						mRollValue;
        public int                          mRollChance;
		public int							mNumPool;
	}
	
    private int                             mNumPickups;
    private float                           mMaxRollValue;

    // Points pickup rate for given tunnel section.
    public float                            mPointsPickupSpawnTimer;
    public float                            mPointsPickupRandomRange;
    private float                           mPointsPickupSpawnCountdown;

    /// <summary>
    /// Scratch buffer of candidate indices for GetRandomPickupWithCutoff, with one slot per table
    /// entry counted when Awake ran.
    /// </summary>
    private int[]                           mTempPickupList;

    public System.Collections.Generic.List<PickUpInfo>	mPickUpInfos = new System.Collections.Generic.List<PickUpInfo>();

    public float MaxRollValue 
    {
        get { return mMaxRollValue; }
    }

    void Awake()
    {
        Messenger.AddListener("Start Level", new Callback(OnLevelStarted));
        Messenger.AddListener("Pause Level", new Callback(OnLevelPaused));
        Messenger<float>.AddListener("Unpause Level", new Callback<float>(OnLevelUnpaused));
        Messenger.AddListener("Level Ended", new Callback(OnLevelEnded));

        // Sized once from the count at this moment, so the cutoff search can store at most this
        // many candidate indices.
        mTempPickupList = new int[mPickUpInfos.Count];
    }

    void OnDestroy()
    {
        Messenger.RemoveListener( "Start Level", new Callback( OnLevelStarted ) );
        Messenger.RemoveListener( "Pause Level", new Callback( OnLevelPaused ) );
        Messenger<float>.RemoveListener( "Unpause Level", new Callback<float>( OnLevelUnpaused ) );
        Messenger.RemoveListener( "Level Ended", new Callback( OnLevelEnded ) );
    }

    public Pickup GetRandomPickup()
    {
        // mNumPickups stays zero until NInitialize or OnLevelStarted copies the list count, so a
        // call before either logs an error and returns null.
        if (mNumPickups <= 0)
        {
            Debug.LogError("No pickups specified in level.");
            return null;
        }

		int nRandomChoice = 0;

		if( mNumPickups > 1 )
		{
			nRandomChoice = UnityEngine.Random.Range( 0, mNumPickups );
		}

		Pickup pickupObject = null;
		float curTime = UnityEngine.Time.timeSinceLevelLoad;
		// Only the cooldown is tested here, and mEnabled and the roll values are ignored.
		// mLastSpawnedTime is not updated, and a chosen entry still on cooldown yields null rather
		// than another index.
		if( (curTime - mPickUpInfos[nRandomChoice].mLastSpawnedTime) >= mPickUpInfos[nRandomChoice].mWaitTime )
		{
			NPool pool = NPool.GetInstance();
			NPoolGameObj poolGameObj = pool.GetFreeObject(mPickUpInfos[nRandomChoice].mPickUpName, true);
		
			if( poolGameObj != null )
			{
				pickupObject = poolGameObj.CachedGameObject.GetComponent<Pickup>();			
			}
		}

        return pickupObject;
    }

    public Pickup GetRandomPickupWithCutoff(float minRollCutoff, float maxRollCutoff)
    {
        Pickup pickupObject = null;
		int nRandomChoice = -1;

        // The integer Random.Range excludes its upper bound, so the roll is 1 to 99. An entry with
        // mRollChance 100 always passes and one with 0 never does. With mRollChance 30, rolls 1 to
        // 30 pass, so 30 of 99.
        int rollChance = UnityEngine.Random.Range(1, 100);
		float curTime = UnityEngine.Time.timeSinceLevelLoad;
		
		int numValidPickups = 0;
		
		for( int nPickupIndex = 0; nPickupIndex < mNumPickups; nPickupIndex++ )
		{
            // An entry qualifies only if it is enabled, its wait time has elapsed since its last
            // spawn, its mRollValue lies inside the inclusive cutoff window, and its chance is at
            // least the shared roll.
            if ( mPickUpInfos[nPickupIndex].mEnabled == true && (curTime - mPickUpInfos[nPickupIndex].mLastSpawnedTime) >= mPickUpInfos[nPickupIndex].mWaitTime &&
                 mPickUpInfos[nPickupIndex].mRollValue <= maxRollCutoff && mPickUpInfos[nPickupIndex].mRollValue >= minRollCutoff &&
                 mPickUpInfos[nPickupIndex].mRollChance >= rollChance)
			{
				// With exactly one candidate this already holds the answer. With none it stays -1
				// and the range check below skips spawning.
				nRandomChoice = nPickupIndex;
				mTempPickupList[numValidPickups++] = nPickupIndex;
			}
		}		
		
		if( numValidPickups > 1 )
		{
			// Uniform choice among candidates: for candidates {2, 5, 7}, an array index of 0 to 2
			// maps back to one of those table indices.
			int pickupArrayIndex = UnityEngine.Random.Range(0, numValidPickups);
			nRandomChoice = mTempPickupList[pickupArrayIndex];
		}

		if( nRandomChoice >= 0 && nRandomChoice < mNumPickups )
		{
			string pickupName = mPickUpInfos[nRandomChoice].mPickUpName;
			
			NPool pool = NPool.GetInstance();
			NPoolGameObj poolGameObj = pool.GetFreeObject(pickupName, true);
			
			if( poolGameObj != null )
			{
				pickupObject = poolGameObj.CachedGameObject.GetComponent<Pickup>();
				// The cooldown restarts only when the pool actually supplied an object.
				mPickUpInfos[nRandomChoice].mLastSpawnedTime = curTime;

				// Switch to player sprite for weapon pickups
				PlayerController currentPlayer = GameDirector.GetInstance().Player;
				// Weapon pickups take the sprite of the player's equipped weapon in that slot. If
				// that slot is empty, the prefab's own sprite stays.
				if (pickupObject.mPickupType == Pickup.PICKUP_TYPES.PICKUP_WEAPON_SECONDARY && currentPlayer.GetSecondaryWeapon() != null)					
				{					
					pickupObject.mSprite.SetSprite(currentPlayer.GetSecondaryWeapon().mPickupSprite); 
				}
				else if (pickupObject.mPickupType == Pickup.PICKUP_TYPES.PICKUP_WEAPON_TERTIARY && currentPlayer.GetTertiaryWeapon() != null)					
				{					
					pickupObject.mSprite.SetSprite(currentPlayer.GetTertiaryWeapon().mPickupSprite); 
				}
			}
		}	
		
        return pickupObject;
    }

	public string GetPickupName( Pickup.PICKUP_TYPES type )
	{
		// When several entries share a type, the first one in the list wins.
		for( int i = 0; i < mNumPickups; i++ )
		{
			if( mPickUpInfos[i].mPickupType == type )
			{
				return mPickUpInfos[i].mPickUpName;
			}
		}

		// An unknown type returns an empty name.
		return string.Empty;
	}

	public Pickup CreatePickup( Pickup.PICKUP_TYPES type, Vector3 vPos, float inSpeed )
	{
		Pickup pickupObject = null;

		NPool pool = NPool.GetInstance();
		// An unknown type sends an empty name to the pool lookup.
		NPoolGameObj poolGameObj = pool.GetFreeObject(GetPickupName(type), true);

		if( poolGameObj != null )
		{
			pickupObject = poolGameObj.CachedGameObject.GetComponent<Pickup>();			
		}

		if( pickupObject != null )
		{
			// Spawned with parent id 0, a zero direction vector and the given speed.
			pickupObject.Spawn( 0, vPos, Vector3.zero, inSpeed );
		}
		return pickupObject;
	}

    public override void NInitialize()
    {
        base.NInitialize();
        // The count is cached here. OnLevelStarted and OnLevelUnpaused re-read it before their
        // loops.
        mNumPickups = mPickUpInfos.Count;

        for (int nPickupIndex = 0; nPickupIndex < mNumPickups; nPickupIndex++)
        {
            // Names already known to the pool are not pre-instantiated again, so entries sharing a
            // name share one pool filled with the first entry's mNumPool.
            if (NPool.GetInstance().HasPoolObject(mPickUpInfos[nPickupIndex].mPickUpName) == false)
            {
                NPool.GetInstance().PreInstantiate(mPickUpInfos[nPickupIndex].mPickUpName, mPickUpInfos[nPickupIndex].mNumPool);
            }
        }
    }

    public void OnLevelStarted()
    {
        mNumPickups = mPickUpInfos.Count;
        for (int nPickupIndex = 0; nPickupIndex < mNumPickups; nPickupIndex++)
        {
            // Stamping every entry with the current level time makes each one wait its full
            // mWaitTime before its first cooldown-checked spawn.
            mPickUpInfos[nPickupIndex].mLastSpawnedTime = UnityEngine.Time.timeSinceLevelLoad;
        }

        PlayerController player = GameDirector.GetInstance().Player;

        bool isShieldEquipped = player.IsShieldEquipped();
        bool isSecondaryEquipped = player.GetSecondaryWeapon() != null;
        bool isTertiaryEquipped = player.GetTertiaryWeapon() != null;

        // Turn off pickups for non-equipped items
        for (int nPickupIndex = 0; nPickupIndex < mNumPickups; nPickupIndex++)
        {
            if (mPickUpInfos[nPickupIndex].mPickupType == Pickup.PICKUP_TYPES.PICKUP_WEAPON_SECONDARY)
            {
                mPickUpInfos[nPickupIndex].mEnabled = isSecondaryEquipped;
            }

            else if (mPickUpInfos[nPickupIndex].mPickupType == Pickup.PICKUP_TYPES.PICKUP_WEAPON_TERTIARY)
            {
                mPickUpInfos[nPickupIndex].mEnabled = isTertiaryEquipped;
            }
            else if (mPickUpInfos[nPickupIndex].mPickupType == Pickup.PICKUP_TYPES.PICKUP_SHIELD)
            {
                mPickUpInfos[nPickupIndex].mEnabled = isShieldEquipped;
            }
    }
    }

    public void OnLevelPaused()
    {

    }

    public void OnLevelUnpaused(float pauseTime)
    {
        mNumPickups = mPickUpInfos.Count;
        for (int nPickupIndex = 0; nPickupIndex < mNumPickups; nPickupIndex++)
        {
            // Adding pauseTime shifts every cooldown later by that amount. Last spawned at 10 with
            // pauseTime 5 becomes 15, so a 5 second pause does not count toward mWaitTime.
            mPickUpInfos[nPickupIndex].mLastSpawnedTime += pauseTime;
        }


    }
	
    public void OnLevelEnded()
    {
       
    }
	
}

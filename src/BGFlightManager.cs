using UnityEngine;
using System.Collections.Generic;

public class BGFlightManager : NGameObject 
{
	[System.Serializable]
	public class BGFlyerInfo
	{
		public string	flyerType;	///< Flyer Type that will be spawned
		public int		maxEnemies;	///< Max number of this type of enemy that will exists within a wave
		public float	speed;		///< Speed that the specific flyer will travel at
		public float	spawnTimer; ///< Rate at which we spawn enemies within a wave
	}
	
	public List<BGFlyerInfo>		mBGFlyers = new List<BGFlyerInfo>();		///< List of flyers
	public List<NSpawnPoint>		mSpawnPoints = new List<NSpawnPoint>();		///< List of spawn points
	
	
	private float	mWaveTimerCountdown;										///< How long we wait between waves
	private float	mSpawnTimerCountdown;										///< How long we wait between spawns
	
	private int 	mNumFlyersToSpawn;											///< Number of enemies left to spawn in current wave
	private int		mActiveFlyerIndex;											///< Index within mBGFlyers of currently spawning enemy
	private int		mSpawnPointIndex;											///< Index within mSpawnPoints of currently spawning enemy
	

	// -----------------------------------
	/// <summary>
	/// Start this instance.
	/// </summary>
	public void Start ()
	{
		mNumFlyersToSpawn = 0;
		// A zero wave countdown starts the first wave on the first playing, unpaused frame.
		mWaveTimerCountdown = 0.0f;
		mSpawnTimerCountdown = 0.0f;	
		// Starts at -1 so the first wave's increment selects flyer type 0.
		mActiveFlyerIndex = -1;
		mSpawnPointIndex = 0;
	}

	
	
	// -----------------------------------
	/// <summary>
	/// Update this instance.
	/// </summary>
	public void Update () 
	{
		GameDirector lDirector = GameDirector.GetInstance();
		// While paused or not playing, both countdowns freeze.
		if( lDirector.IsPaused || !lDirector.IsGamePlaying )
			return;
		
		//if we are spawning within a wave
		if(mNumFlyersToSpawn > 0)
		{
			mSpawnTimerCountdown -= Time.deltaTime;
			
			//its time to spawn!
			if(mSpawnTimerCountdown <= 0.0f)
			{
				NPool lPool = NPool.GetInstance();
				// If the pool has no free flyer, the countdown stays expired and the spawn is
				// retried next frame. The count is decremented only on a successful spawn.
				NPoolGameObj	lFreeFlyer = lPool.GetFreeObject(mBGFlyers[mActiveFlyerIndex].flyerType, false);
				
				//pull from the pool
				if(lFreeFlyer != null)
				{
					//spawn it somewhere on the level using this pointer
					Vector3 lStartPos = mSpawnPoints[mSpawnPointIndex].transform.position;
					Vector3 lEndPos = lStartPos;
					//new spawn point is far away from old spawn point (normally on opposite side of level)
					if(lStartPos.x > 0)
						lEndPos.x -= 270.0f;
					else
						lEndPos.x += 270.0f;
					
					BGFlightController lFlightController = lFreeFlyer.CachedGameObject.GetComponent<BGFlightController>();
					// This manager's NID is passed as the flyer's parent.
					lFlightController.Spawn( NID, lStartPos, lEndPos );
					
					//remove this flyer from the number to spawn
					mNumFlyersToSpawn--;
					mSpawnTimerCountdown = mBGFlyers[mActiveFlyerIndex].spawnTimer;
				}
			}
		}
		//else not spawning now so check if its time for another wave
		else
		{
			mWaveTimerCountdown -= Time.deltaTime;
			
			//check if its time to spawn
			if(mWaveTimerCountdown <= 0.0f)
			{
				//spawn another batch of flyers
				
				//iterate to next flyer type
				mActiveFlyerIndex++;
				
				//if we hit past bounds, go back to begining
				if(mActiveFlyerIndex >= mBGFlyers.Count)
				{
					mActiveFlyerIndex = 0;
				}
				
				//pick random number of flyers to spawn for this new wave (but 
				//will always spawn +1 than first half of total allow for max of flyers)
				if(mBGFlyers[mActiveFlyerIndex].maxEnemies >= 2)
				{
					// The max is excluded, so maxEnemies 6 gives 4 or 5. Below 2 the count stays 0
					// and the wave spawns nothing.
					mNumFlyersToSpawn = Random.Range((mBGFlyers[mActiveFlyerIndex].maxEnemies/2)+1, mBGFlyers[mActiveFlyerIndex].maxEnemies);
				}
				//pick random spawn point to spawn these flyers
				if(mSpawnPoints.Count > 1)
				{
					// Picks an index from 0 to Count-1.
					mSpawnPointIndex = Random.Range(0, mSpawnPoints.Count);
				}
				else
				{
					mSpawnPointIndex = 0;
				}
				
				//start the new wave
				mWaveTimerCountdown = Random.Range(10.0f, 30.0f);
				// The first flyer of a wave waits one full spawnTimer.
				mSpawnTimerCountdown = mBGFlyers[mActiveFlyerIndex].spawnTimer;
			}
		}
		
	}
}  // End class

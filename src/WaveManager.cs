using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// WaveManager populates and follows the mission scenario defined by a track file
/// to produce waves of enemies and obstacles over the course of a track.
/// </summary>
public class WaveManager : NManager
{
	/// <summary>
	/// State values sent with the "Wave Event" message.
	/// </summary>
	public const int WAVE_START = 0;
	public const int WAVE_COMPLETE = 1;
	
	public const int MAX_ACTIVE_WAVES = 5;
	
	[Serializable]
	public class WaveInfo
	{
		/// <summary>
		/// Index into mWaves, which is also the wave ID that spawned AI report back when they die.
		/// </summary>
		public int waveIndex;			// Index into the mTrack->mWaves array.
		public string enemyType;		// Base name of the enemy prefab (i.e. PFWeakEnemy).
		public int maxEnemies;			// How many in all of the enemies will be spawned.
		public float spawnRate;			// How frequently an enemy is spawned in seconds.
		public float liveTime;			// How long before the Enemy should leave the screen. Always leaves off the back.
		public int aimID;				// ID type to aim it's bullets
		public float moveSpeedScale;	// Scale applied to the AI move speed
		/// <summary>
		/// One-based index into mSpawnPoints. Zero or out of range uses the fixed default position.
		/// </summary>
		public int mSpawnPoint;
	};
	
	// We want to be able to pre-instance enemies, etc. here, so we don't want to
	// reference the pool here directly.
	[Serializable]
	public class PrefabPreinstance
	{
		public string resType;
		public int numInstances;
	}
	
	/// <summary>
	/// ActiveWaveInfo contains statically allocated information needed to run the various
	/// waves as they're executing. One copy is maintained for each active wave. So if wave 1 and
	/// wave 3 are both executing, there will be wave 1's copy and wave 3's copy.
	/// </summary>
	class ActiveWaveInfo
	{
		/// <summary>
		/// -1 marks a free slot.
		/// </summary>
		public int waveInfoID;
		public int numEnemiesSpawned;		// How many enemies in this wave we've spawned. 
		public int numEnemiesDestroyed;		// Counts how many enemies we've destroyed. Wave ends when numDestroyed == maxEnemies.
		public float spawnCooldown;			// Used to time spawning of enemies.
		public int numEnemiesToSpawn;
		
		public ActiveWaveInfo()
		{
		}
		
		public void Reset()
		{
			waveInfoID = -1;
			numEnemiesSpawned = 0;
			numEnemiesDestroyed = 0;
			spawnCooldown = 0;
			numEnemiesToSpawn = 0;
		}
	};
	
	// NID
	private uint mNID;
	
	// Defines the various waves that will occur.
	public List<WaveInfo> mWaves = new List<WaveInfo>();
	
	// List of where the AI is allowed to spawn
	public List<NSpawnPoint> mSpawnPoints = new List<NSpawnPoint>();
	
	// List of prefabs to pre instance
	public List<PrefabPreinstance> mPrefabPreinstances = new List<PrefabPreinstance>();
	
	// Defines any active waves that are currently running and need to be synchronized
	// to the progress on the level.
	private ActiveWaveInfo[] mCurrentWaves;
	
	// Total Number of Active Enemies
	private int mTotalLiveEnemies;
	
	// Difficulty
	private int mDifficulty;
	
	// AI Controllers
	private List<AIController> mAIControllers;
	
	// Neutral Controllers
	private List<NeutralController> mNeutralControllers;
	
	void Awake()
	{
		// Init wave info
		mCurrentWaves = new ActiveWaveInfo[MAX_ACTIVE_WAVES];
	}
		
	public override void NInitialize ()
	{
		base.NInitialize();
		
		mNID = NGameObject.GetNewNID();
		mTotalLiveEnemies = 0;
		
		mAIControllers = new List<AIController>();
		mNeutralControllers = new List<NeutralController>();
		
		// Reset the active wave info
		for (int i=0; i < MAX_ACTIVE_WAVES; ++i)
		{
			mCurrentWaves[i] = new ActiveWaveInfo();
			mCurrentWaves[i].Reset();
		}
		
		// Preinstantiate all the prefab objects
		NPool pool = NPool.GetInstance();
		int len = mPrefabPreinstances.Count;
		for (int i = 0; i < len; ++i)
		{
			pool.PreInstantiateWithMin(mPrefabPreinstances[i].resType, mPrefabPreinstances[i].numInstances);
		}
		
		// Grab difficulty
		mDifficulty = GameDirector.GetInstance().mGameInstance.Difficulty;
		
		// Register for all waves, we need to activate waves when they trigger,
		// and to spawn/remove enemies, all controlled by the wave manager.
		Messenger<int, int>.AddListener("Wave Event", OnWaveEvent);
		Messenger<uint, int>.AddListener("AI Destroyed", OnAIDestroyed);
		Messenger.AddListener("Level Ended", OnLevelEnded);
	}

	private void OnDestroy()
	{
		// NGameObject cleanup
		Messenger<int, int>.RemoveListener("Wave Event", OnWaveEvent);
		Messenger<uint, int>.RemoveListener("AI Destroyed", OnAIDestroyed);
		Messenger.RemoveListener("Level Ended", OnLevelEnded);
	}
	
	public override void NTick ()
	{
		GameDirector gd = GameDirector.GetInstance();
		if (gd.IsPaused || !gd.IsGamePlaying)
		{
			return;
		}
		
		float deltaTime = GameDirector.GameDeltaTime;
		
		int numWaveInfos = mWaves.Count;
		
		// This function handles spawning of waves of enemies. On a per wave basis we track
		// how many have spawned and spawn another one when needed. Once we finish off enough
		// enemies for a given wave, we indicate the wave is complete.
		for (int i=0; i < MAX_ACTIVE_WAVES; ++i)
		{
			// Grab the wave id, if it's valid, process it
			int waveID = mCurrentWaves[i].waveInfoID;
			// Free slots (-1) and IDs outside mWaves are skipped.
			if (waveID >= 0 && waveID < numWaveInfos)
			{
				WaveInfo wi = mWaves[waveID];
				
				// We count down the wave timer to generate spawns
				mCurrentWaves[i].spawnCooldown -= deltaTime;
				
				// Spawn another enemy if needed
				if (mCurrentWaves[i].spawnCooldown <= 0 && mCurrentWaves[i].numEnemiesSpawned < wi.maxEnemies)
				{
					NPool pool = NPool.GetInstance();
					NPoolGameObj enemyObj = pool.GetFreeObject(wi.enemyType, true);
					if (enemyObj != null)
					{
						float xOffset = 0;
						// Each live enemy pushes the next spawn 0.5 further along z. For example,
						// 4 live enemies give an offset of 2.
						if (mTotalLiveEnemies >= 0)
						{
							xOffset = mTotalLiveEnemies * 0.5f;
						}
						Vector3 spawnPoint;
						if ((wi.mSpawnPoint > 0) && (wi.mSpawnPoint <= mSpawnPoints.Count))
						{
							spawnPoint = mSpawnPoints[wi.mSpawnPoint - 1].transform.position;
						}
						else
						{
							spawnPoint = new Vector3(135.0f, 50.0f, 2.0f);
						}
						spawnPoint.z += xOffset;
						
						// set the difficulty of the enemy
						int difficulty = mDifficulty;
						
						AIController aiController = enemyObj.CachedGameObject.GetComponent<AIController>();
						aiController.Spawn(mNID, waveID, spawnPoint, wi.liveTime, difficulty, wi.aimID, wi.moveSpeedScale);
						
						// Update counters so we know how many we've spawned
						mCurrentWaves[i].numEnemiesSpawned++;
						// The cooldown is reset only when the pool returns an object. With an
						// empty pool the spawn is retried every tick.
						mCurrentWaves[i].spawnCooldown = mWaves[waveID].spawnRate;
						
						// Track it!
						mAIControllers.Add(aiController);
						
						// Track total enemies for difficulty
						mTotalLiveEnemies++;
						
						// This actively managed count is increment when we notify the
						// wave manager of an AI spawning and decremented when we get the
						// AI killed event.
					}
				}
			}
		}
	}
	
	public void OnWaveEvent(int inWaveID, int inWaveState)
	{
		if (inWaveState == WAVE_START)
		{	// Find the next open slot and begin the wave. 
			for (int i=0; i < MAX_ACTIVE_WAVES; ++i)
			{
				// The ID check is inside the loop but does not depend on i, so a bad ID returns on
				// the first pass.
				if (inWaveID < 0 || inWaveID >= mWaves.Count)
				{
					Debug.LogError(string.Format("Wave {0} does not exist. Unable to start wave.", inWaveID));
					return;
				}
				
				if (mCurrentWaves[i].waveInfoID == -1)
				{
					mCurrentWaves[i].waveInfoID = inWaveID;

					// Single enemy waves wait for the spawn rate before spawning, others start at once
					if (mWaves[inWaveID].maxEnemies == 1)
					{
						mCurrentWaves[i].spawnCooldown = mWaves[inWaveID].spawnRate;
					}
					else
					{
						mCurrentWaves[i].spawnCooldown = 0;
					}
					mCurrentWaves[i].numEnemiesToSpawn = mWaves[inWaveID].maxEnemies;
					break;
				}
			}
		}
	}
	
	public void OnAIDestroyed(uint inNID, int inWaveID)
	{
		// check for a neutral object
		if (inWaveID == -10)
		{
			int numNeutrals = mNeutralControllers.Count;
			for (int i = 0; i < numNeutrals; ++i)
			{
				if (mNeutralControllers[i].NID == inNID)
				{
					mNeutralControllers.RemoveAt(i);
					break;
				}
			}
			return;
		}
		
		// ignore any GA spawned ai, right now there could be a bug where we may
		// get a GA spawned AI killed event being shared with us
		if (inWaveID == -1)
		{
			return;
		}
		
		// Remove the AI from the list
		int numControllers = mAIControllers.Count;
		for (int j = 0; j < numControllers; ++j)
		{
			if (mAIControllers[j].NID == inNID)
			{
				mAIControllers.RemoveAt(j);
				break;
			}
		}
		
		// More kills for where wave
		for (int i=0; i < MAX_ACTIVE_WAVES; ++i)
		{
			if (inWaveID == mCurrentWaves[i].waveInfoID)
			{
				mCurrentWaves[i].numEnemiesDestroyed++;
				
				// Check for wave end
				if (mCurrentWaves[i].numEnemiesDestroyed == mCurrentWaves[i].numEnemiesSpawned && 
						mCurrentWaves[i].numEnemiesDestroyed == mCurrentWaves[i].numEnemiesToSpawn)
				{
					// The slot is freed before the broadcast, so a listener that starts a new wave
					// can reuse it.
					mCurrentWaves[i].Reset();
					Messenger<int, int>.Broadcast("Wave Event", inWaveID, WAVE_COMPLETE);
				}
				
				// Update difficulty
				if (mTotalLiveEnemies > 0)
				{
					mTotalLiveEnemies--;
				}
				
				break;
			}
		}
	}
	
	public void OnLevelEnded()
	{
		// Clean up any active waves
		for (int i=0; i < MAX_ACTIVE_WAVES; ++i)
		{
			if (mCurrentWaves[i].waveInfoID != -1)
			{
				mCurrentWaves[i].Reset();
			}
		}
		
		// Reset counter
		mTotalLiveEnemies = 0;
	}
	
	public int GetWaveNumEnemies(int waveID)
	{
		if (waveID >= 0 && waveID < mWaves.Count)
		{
			return mWaves[waveID].maxEnemies;
		}
		
		return 0;
	}
	
	public NSpawnPoint GetRandomSpawnPoint()
	{
		// Random.Range with ints excludes its upper bound, so the last spawn point and index 4 are
		// never picked. With a single spawn point the range is (0,0), which returns 0.
		int randomIndex = UnityEngine.Random.Range(0, Mathf.Min(4, mSpawnPoints.Count-1));
		return mSpawnPoints[randomIndex];
	}
	
	public AIController GetRandomAIController()
	{
		// The upper bound is exclusive, so the last controller is never a starting point. The
		// search only runs forward and does not wrap, so it can return null while live controllers
		// exist earlier in the list.
		int startIndex = UnityEngine.Random.Range(0, mAIControllers.Count-1);
		for (int i = startIndex; i < mAIControllers.Count; ++i)
		{
			if (mAIControllers[i].IsAIStateAlive())
			{
				return mAIControllers[i];
			}
		}
		return null;
	}
	
	public AIController GetClosestAIController(Vector3 inPos, float maxRange)
	{
		AIController closestAC = null;
		// Compared with squared distance, so maxRange here acts as a squared range. A range of 10
		// units means passing 100.
		float closestDist = maxRange;
		float dist;
		Vector3 diff;
		int numControllers = mAIControllers.Count;
		for (int i = 0; i < numControllers; ++i)
		{
			if (mAIControllers[i].IsAIStateAlive())
			{
				diff = mAIControllers[i].transform.position - inPos;
				dist = diff.sqrMagnitude;
				
				if (dist < closestDist)
				{
					closestDist = dist;
					closestAC = mAIControllers[i];
				}
			}
		}
		
		return closestAC;
	}
	
	public DamagebleTarget GetClosestAIDamageTarget(Vector3 inPos, float maxRange)
	{
		GameDirector gd = GameDirector.GetInstance();
		// Unlike GetClosestAIController, this compares real distance, so maxRange is in plain
		// units.
		float closestDist = maxRange;
		float leftX = gd.LevelData.LevelWidthMin;
		float rightX = gd.LevelData.LevelWidthMax;
		float dist;
		Vector3 aiPos;
		Vector3 diff;
		DamagebleTarget closestTarget = null;
		DamagebleTarget target = null;
		
		int numControllers = mAIControllers.Count;
		for (int i = 0; i < numControllers; ++i)
		{
			if (mAIControllers[i].IsAIStateAlive())
			{	
				target = mAIControllers[i].GetLiveDamageTarget();
				if (target != null)
				{
					aiPos = mAIControllers[i].transform.position;
					// Only targets inside the level's horizontal bounds can be picked.
					if (aiPos.x >= leftX && aiPos.x <= rightX)
					{
						diff = aiPos - inPos;
						dist = diff.magnitude;
						
						if (dist < closestDist)
						{
							closestDist = dist;
							closestTarget = target;
						}
					}
				}
			}
		}
		
		// check neutral controllers
		numControllers = mNeutralControllers.Count;
		for (int i = 0; i < numControllers; ++i)
		{
			// Inert neutrals are never returned as targets.
			if (mNeutralControllers[i].mEventType != EventDirector.RandomEventType.RET_NONE &&
					mNeutralControllers[i].IsAIStateAlive())
			{	
				target = mNeutralControllers[i].GetLiveDamageTarget();
				if (target != null)
				{
					aiPos = mNeutralControllers[i].transform.position;
					if (aiPos.x >= leftX && aiPos.x <= rightX)
					{
						diff = aiPos - inPos;
						dist = diff.magnitude;
						
						if (dist < closestDist)
						{
							closestDist = dist;
							closestTarget = target;
						}
					}
				}
			}
		}
		
		return closestTarget;
	}
	
	public void AddNeutralController(NeutralController nc)
	{
		mNeutralControllers.Add(nc);
	}
}

/*
 * Drives survival mode by keeping up to MAX_ACTIVE_WAVES enemy waves in a fixed slot array and
 * spawning their members over time. After NInitialize allocates the slots and StartLevel sets the
 * first round, NTick counts down a start wait and then spawns from each active wave on its
 * cooldown. It starts new random waves on a timer or when too few enemies are live or pending, and
 * raises the round every mRoundTime. CreateRandomWave picks a tier and type by round, CreateWave
 * claims a free slot, and SpawnEnemy takes enemies from the pool; "AI Destroyed" messages report
 * kills so waves finish and free their slots.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SurvivalManager : NManager
{
	/// <summary>
	/// Per-type spawn settings kept as serialized data; a type cannot be picked before mMinRound,
	/// and its count and rate ranges feed CreateRandomWave.
	/// </summary>
	[Serializable]
	public class EnemyType
	{
		public string mPrefab;
		public int mMinRound;
		public float mStartMoveSpeed;
		public float mMaxMoveSpeed;
		public int mMinSpawnCount;
		public int mMaxSpawnCount;
		public bool mBoss;
		public float mMinSpawnRate;
		public float mMaxSpawnRate;
	}
	
	public int mStartingRound;
	public float mRoundTime;
	public float mStartWaitTime;
	/// <summary>
	/// The three tiers CreateRandomWave chooses between; heavy enemies appear only after round 10,
	/// medium ones after round 5.
	/// </summary>
	public List<EnemyType> mLightEnemies = new List<EnemyType>();
	public List<EnemyType> mMediumEnemies = new List<EnemyType>();
	public List<EnemyType> mHeavyEnemies = new List<EnemyType>();
	/// <summary>
	/// Indices below 4 serve ordinary moves and indices from 5 up serve vertically flipped moves,
	/// as chosen in CreateRandomWave and SpawnEnemy.
	/// </summary>
	public List<NSpawnPoint> mSpawnPoints = new List<NSpawnPoint>();
	
	// Game vars
	public class WaveInfo
	{
		/// <summary>
		/// A slot is free while mInUse is false; Reset returns it to that state.
		/// </summary>
		public bool mInUse;
		/// <summary>
		/// Wave id handed to spawned enemies and echoed back in the AI Destroyed message.
		/// </summary>
		public int mIndex;
		public EnemyType mEnemyType;
		public int mSpawnPoint;
		public float mSpawnRate;
		public float mSpawnCooldown;
		public int mNumToSpawn;
		public int mNumSpawned;
		public int mNumDestroyed;
		public int mAILevel;
		/// <summary>
		/// Stays -1 until the wave's first spawn picks a move, which the rest of the wave then
		/// shares.
		/// </summary>
		public int mAIMIndex;
		public Vector3 mSpawnPos;
		public float mSpeed;
		
		public void Reset()
		{
			mInUse = false;
			mIndex = -1;
			mEnemyType = null;
			mSpawnPoint = -1;
			mSpawnRate = 0;
			mSpawnCooldown = 0;
			mNumToSpawn = 0;
			mNumSpawned = 0;
			mNumDestroyed = 0;
			mAILevel = 0;
			mAIMIndex = -1;
			mSpeed = 0;
		}
	}
	
	/// <summary>
	/// Fixed slot count: at most five waves run at once, and CreateWave fails when all of them are
	/// busy.
	/// </summary>
	public const int MAX_ACTIVE_WAVES = 5;
	
	private float mEnemyGlobalSpeedMod;
	private WaveInfo[] mWaves;
	private int mNextWaveIndex;
	private float mCountdownToNextWave;
	private int mRound;
	private float mRoundCountdown;
	private float mStartWaitCountdown;
	private int mNumWaves;
	/// <summary>
	/// Live counts enemies spawned and not yet destroyed; pending counts enemies claimed by waves
	/// but not yet spawned. Their sum is compared with mRandomMinEnemyCount.
	/// </summary>
	private int mTotalLiveEnemies;
	private int mPendingSpawnEnemies;
	private int mTotalDeadEnemies;
	private bool mGameStarted;
	private List<AIController> mAIControllers;
	private List<NeutralController> mNeutralControllers;
	
	private int mMinEnemyCount;
	private int mMaxEnemyCount;
	/// <summary>
	/// Random target picked each round from mMinEnemyCount up to mMaxEnemyCount minus one; fewer
	/// live plus pending enemies forces a new wave.
	/// </summary>
	private int mRandomMinEnemyCount;
	
	/// <summary>
	/// AI level from 1 to 3 given to every wave, set in StartLevel.
	/// </summary>
	private int mGlobalAILevel;

	
	public int NumWaves
	{
		get { return mNumWaves; }
	}
	
	public int TotalLiveEnemies
	{
		get { return mTotalLiveEnemies; }
	}
	
	public int PendingSpawnEnemies
	{
		get { return mPendingSpawnEnemies; }
	}
	
	public int TotalDeadEnemies
	{
		get { return mTotalDeadEnemies; }
	}
	
	public bool NoActiveWaves
	{
		get { return mTotalLiveEnemies == 0 && mPendingSpawnEnemies == 0; }
	}
	
	public override void NInitialize() 
	{ 
		base.NInitialize();
		// Slots are created once here and reused through Reset, so wave state is not reallocated
		// by ResetAll.
		mWaves = new WaveInfo[MAX_ACTIVE_WAVES];
		for (int i = 0; i < MAX_ACTIVE_WAVES; i++)
		{
			mWaves[i] = new WaveInfo();
		}
	
		ResetAll();
		mGameStarted = false;
		
		Messenger<uint, int>.AddListener("AI Destroyed", OnAIDestroyed);
		Messenger<uint>.AddListener("Player Killed", OnPlayerKilled);
	}

	void OnDestroy()
	{
		// Listeners are added only in NInitialize, so removal is skipped when it never ran.
		if (!Initialized)
			return;
		
		Messenger<uint>.RemoveListener("Player Killed", OnPlayerKilled);
		Messenger<uint, int>.RemoveListener("AI Destroyed", OnAIDestroyed);
		
		
	}

	public override void NTick()
	{
		GameDirector GDirector = GameDirector.GetInstance();
		if (GDirector.IsPaused || !mGameStarted)
		{
			return;
		}
		
		float deltaTime = GameDirector.GameDeltaTime;
		
		int numActiveWaves = 0;
		// No wave is updated, created or advanced until the start wait has run out.
		if (mStartWaitCountdown > 0.0f)
		{
			mStartWaitCountdown -= deltaTime;
		}
		else
		{
			// Update each wave
			for (int i = 0; i < MAX_ACTIVE_WAVES; i++)
			{
				if (mWaves[i].mInUse)
				{
					if (mWaves[i].mNumSpawned < mWaves[i].mNumToSpawn)
					{
						mWaves[i].mSpawnCooldown -= deltaTime;
						// At most one enemy per wave spawns each tick, even if the cooldown has
						// fallen far below zero.
						if (mWaves[i].mSpawnCooldown <= 0.0f)
						{
							SpawnEnemy(mWaves[i]);
						}
						
						if (mWaves[i].mNumSpawned < mWaves[i].mNumToSpawn)
						{
							numActiveWaves++;
						}
					}
					
					// A wave ends when every enemy it was to spawn has been destroyed, which frees
					// its slot for CreateWave.
					if (mWaves[i].mNumToSpawn == mWaves[i].mNumDestroyed)
					{
						mWaves[i].Reset();
					}
				}
			}
			
			// Setup another wave
			mCountdownToNextWave -= deltaTime;
			// A new wave starts when the timer runs out or when live plus pending enemies drop
			// below the round's target.
			if (mCountdownToNextWave <= 0.0f || mTotalLiveEnemies + mPendingSpawnEnemies < mRandomMinEnemyCount)
			{
				float t = CreateRandomWave();
				// The returned time, count times rate, is randomised: a 4-enemy wave at 1.5 s
				// gives 6, so the next wave comes 1.5 to 8 seconds later. A 0 result (no free slot
				// or no eligible type) leaves the timer at 0, so creation is tried again next
				// tick.
				if (t > 0.0f)
				{
					t = UnityEngine.Random.Range(t*0.25f, t + 2.0f);
				}
				mCountdownToNextWave = t;
			}
			
			// Up difficulty
			mRoundCountdown -= deltaTime;
			if (mRoundCountdown <= 0.0f)
			{
				// The round advances every mRoundTime seconds, raising speed and enemy targets
				// through SetupRound.
				mRoundCountdown = mRoundTime;
				SetupRound(mRound + 1);
			}
		}
	}
	
	void SetupRound(int newRound)
	{
		mRound = newRound;
		
		// Four bands by round (up to 3, 4 to 6, 7 to 10, above 10), each with a speed multiplier
		// and an enemy count range.
		if (mRound <= 3)
		{
			mEnemyGlobalSpeedMod = 1.05f;
			mMinEnemyCount = 5;
			mMaxEnemyCount = 8;
		}
		else if (mRound <= 6)
		{
			mEnemyGlobalSpeedMod = 1.12f;
			mMinEnemyCount = 6;
			mMaxEnemyCount = 10;
		}		
		else if (mRound <= 10)
		{
			mEnemyGlobalSpeedMod = 1.20f;
			mMinEnemyCount = 7;
			mMaxEnemyCount = 12;
		}
		else
		{
			mEnemyGlobalSpeedMod = 1.25f;
			mMinEnemyCount = 8;
			mMaxEnemyCount = 15;
		}
		
		// Integer Random.Range excludes the maximum, so rounds 1 to 3 give a target of 5, 6 or 7.
		mRandomMinEnemyCount = UnityEngine.Random.Range(mMinEnemyCount, mMaxEnemyCount);
	}
	
	public void StartLevel()
	{
		mGameStarted = true;
		SetupRound(mStartingRound);
		mRoundCountdown = mRoundTime;
		// Zero makes the first wave form as soon as the start wait ends.
		mCountdownToNextWave = 0.0f;
		mStartWaitCountdown = mStartWaitTime;
		
		// Without a player the level stays 1 and freemium mode always uses 3; otherwise the
		// average weapon upgrade level picks it, e.g. 2.0 gives 2 and 2.6 gives 3.
		mGlobalAILevel = 1;

		PlayerController player = GameDirector.GetInstance().Player;
		if (player != null)
		{
			if (NAppProfile.FREEMIUM_MODE)
			{
				mGlobalAILevel = 3;
			}
			else
			{
				float avgLevel = player.GetAverageWeaponUpgradeLevel();
				if (avgLevel <= 1.5f)
				{
					mGlobalAILevel = 1;
				}
				else if (avgLevel <= 2.5f)
				{
					mGlobalAILevel = 2;
				}
				else 
				{
					mGlobalAILevel = 3;
				}
			}
		}
	}
	
	public void EndLevel()
	{
		mGameStarted = false;
	}
	
	private void ResetAll()
	{
		for (int i = 0; i < MAX_ACTIVE_WAVES; i++)
		{
			mWaves[i].Reset();
		}
		mAIControllers = new List<AIController>();
		mNeutralControllers = new List<NeutralController>();
		mNextWaveIndex = 0;
		mRound = 0;
		mRoundCountdown = 0;
		mNumWaves = 0;
		mTotalLiveEnemies = 0;
		mPendingSpawnEnemies = 0;
		mTotalDeadEnemies = 0;
	}
	
	public void OnAIDestroyed(uint inNID, int inWaveID)
	{
		// Enemies not owned by a wave report -1 and are ignored.
		if (inWaveID == -1)
		{
			return;
		}
		
		// First we remove the ai controller from our list
		int aiControllersCount = mAIControllers.Count;
		for (int i = 0; i < aiControllersCount; i++)
		{
			if (mAIControllers[i].NID == inNID)
			{
				mAIControllers.RemoveAt(i);
				break;
			}
		}
		
		for (int i = 0; i < MAX_ACTIVE_WAVES; i++)
		{
			// Only an active wave with the matching id that is still below its spawn total counts
			// the kill, so its destroyed count cannot pass the number it was to spawn.
			if (mWaves[i].mInUse && mWaves[i].mIndex == inWaveID && mWaves[i].mNumDestroyed < mWaves[i].mNumToSpawn)
			{
				mWaves[i].mNumDestroyed++;
				mTotalLiveEnemies--;
				mTotalDeadEnemies++;
			}
		}
	}
	
	public void OnPlayerKilled(uint inPlayerNID)
	{
		
	}
	
	public NSpawnPoint GetRandomSpawnPoint()
	{
		// Draws an index from 0 up to, but not including, min(4, count - 1); with 10 points that
		// is 0 to 3.
		int rand = UnityEngine.Random.Range(0, Mathf.Min(4,mSpawnPoints.Count-1));
		return mSpawnPoints[rand];
	}

	public float CreateRandomWave()
	{
		
		// Tier odds by round: up to round 5 every wave is light, and for rounds 6 to 10 a roll of
		// 0.35 or less picks medium. From 11 to 30, rolls up to 0.25 pick heavy and up to 0.6 pick
		// medium. Later the Max terms grow: round 60 gives 0.3 and 0.3 + 0.7 = 1.0, leaving no
		// light waves.
		float roundPercentageAdj = 0.0f;
		if (mRound > 10)
		{
			roundPercentageAdj = 0.25f * Mathf.Max(mRound / 50.0f, 1);
		}

		float heavyEnemyPerc = 0.0f;
		if (mRound > 5)
		{
			heavyEnemyPerc = roundPercentageAdj + 0.35f * Mathf.Max(mRound / 30.0f, 1);
		}
		
		// This spawn point is provisional; SpawnEnemy picks the point again on the wave's first
		// spawn when the enemy has a mover.
		int spawnPoint = UnityEngine.Random.Range(0, Mathf.Min(4,mSpawnPoints.Count-1));
		float randomEnemyType = UnityEngine.Random.Range(0.0f, 1.0f);
		
		int enemyIndex = -1;
		EnemyType enemyType = null;
		if (roundPercentageAdj > 0.0f && randomEnemyType <= roundPercentageAdj)
		{
			enemyIndex = GetRandomEnemyIndex(mHeavyEnemies);
			if (enemyIndex >= 0 && enemyIndex < mHeavyEnemies.Count)
			{
				enemyType = mHeavyEnemies[enemyIndex];
			}
		}
		else if (heavyEnemyPerc > 0.0f && randomEnemyType <= heavyEnemyPerc)
		{
			enemyIndex = GetRandomEnemyIndex(mMediumEnemies);
			if (enemyIndex >= 0 && enemyIndex < mMediumEnemies.Count)
			{
				enemyType = mMediumEnemies[enemyIndex];
			}
		}
		else
		{
			enemyIndex = GetRandomEnemyIndex(mLightEnemies);
			if (enemyIndex >= 0 && enemyIndex < mLightEnemies.Count)
			{
				enemyType = mLightEnemies[enemyIndex];
			}
		}
		
		if (enemyType != null)
		{
			// Spawn count grows with the round. At round 12 the mod is 2, so a type with counts 3
			// to 6 has a max of min(5, 6) = 5, and Random.Range(3, 5) gives 3 or 4. When the max
			// does not exceed the minimum, the minimum is used.
			int scalingEnemyMod = mRound / 5;
		
			int enemySpawnMax = Mathf.Min(enemyType.mMinSpawnCount + scalingEnemyMod, enemyType.mMaxSpawnCount);
			int enemySpawn = enemyType.mMinSpawnCount;
			if (enemySpawnMax > enemyType.mMinSpawnCount)
			{
				enemySpawn = UnityEngine.Random.Range(enemyType.mMinSpawnCount, enemySpawnMax);
			}
			
			float enemySpawnRate = UnityEngine.Random.Range(enemyType.mMinSpawnRate, enemyType.mMaxSpawnRate);
			
			int aiLevel = mGlobalAILevel;
			// Speed scales the type's start speed by the round band's multiplier.
			float speed = enemyType.mStartMoveSpeed * mEnemyGlobalSpeedMod;
			
			bool success = CreateWave(enemyType, aiLevel, spawnPoint, enemySpawnRate, enemySpawn, speed);
			if (success)
			{
				// Total spawn duration of the wave, which NTick uses to time the next wave.
				return (enemySpawn * enemySpawnRate);
			}
		}
		
		return 0.0f;
	}
	
	/// <summary>
	/// Counts the types whose mMinRound has been reached: none gives -1, and exactly one gives that
	/// type directly. With several, a uniform pick chooses among them in list order; for min rounds
	/// 1, 4 and 8 at round 5, two are eligible and Random.Range(0, 2) picks the first or second.
	/// </summary>
	private int GetRandomEnemyIndex(List<EnemyType> enemyList)
	{
		int result = -1;
		
		int numAvailable = 0;
		int enemyCount = enemyList.Count;
		for (int i = 0; i < enemyCount; i++)
		{
			 if (mRound >= enemyList[i].mMinRound)
			 {
				numAvailable++;
			 	result = i;
			 }
		}
		
		if (numAvailable > 1)
		{
			int randomMax = UnityEngine.Random.Range(0, numAvailable);
			int availableIndex = 0;
			for (int i = 0; i < enemyCount; i++)
			{
				 if (mRound >= enemyList[i].mMinRound)
				 {
				 	if (availableIndex == randomMax)
				 	{
				 		result = i;
				 		break;
				 	}
					availableIndex++;
				 }
			}
		}		
		
		return result;
	}

	private WaveInfo GetFreeWaveInfo()
	{
		for (int i = 0; i < MAX_ACTIVE_WAVES; i++)
		{
			if (!mWaves[i].mInUse)
			{
				return mWaves[i];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns false without changing anything when all slots are busy. Wave ids grow with each
	/// created wave, so a freed slot gets a new id.
	/// </summary>
	public bool CreateWave(EnemyType enemyType, int aiLevel, int spawnPoint, float spawnRate, int numToSpawn, float speed)
	{
		WaveInfo waveInfo = GetFreeWaveInfo();
		if (waveInfo != null)
		{
			waveInfo.mInUse = true;
			waveInfo.mIndex = mNextWaveIndex;
			waveInfo.mEnemyType = enemyType;
			waveInfo.mSpawnPoint = spawnPoint;
			waveInfo.mSpawnRate = spawnRate;
			// The cooldown starts at the full rate, so the first enemy appears one interval after
			// the wave is created.
			waveInfo.mSpawnCooldown = spawnRate;
			waveInfo.mNumToSpawn = numToSpawn;
			waveInfo.mNumSpawned = 0;
			waveInfo.mNumDestroyed = 0;
			waveInfo.mAILevel = aiLevel;
			waveInfo.mAIMIndex = -1;
			waveInfo.mSpeed = speed;
			mNextWaveIndex++;
			mNumWaves++;
			// Pending is raised by the full count now and lowered one at a time in SpawnEnemy.
			mPendingSpawnEnemies += waveInfo.mNumToSpawn;
		}
		
		return waveInfo != null;
	}
	
	private void SpawnEnemy(WaveInfo waveInfo)
	{
		NPool pool = NPool.GetInstance();
		
		NPoolGameObj poolGameObj = pool.GetFreeObject(waveInfo.mEnemyType.mPrefab, true);
		// If the pool has no free object nothing changes; the cooldown stays at or below zero and
		// the spawn is tried again next tick.
		if (poolGameObj != null)
		{
			AIController aiController = poolGameObj.CachedGameObject.GetComponent<AIController>();
			// Spawn point and move are chosen once per wave, at its first spawn; later enemies
			// reuse mSpawnPos and mAIMIndex.
			if (waveInfo.mNumSpawned == 0)
			{
				// This is a fresh wave
				if (waveInfo.mAIMIndex < 0 && aiController.mAIMover != null)
				{
					waveInfo.mAIMIndex = aiController.mAIMover.GetRandomValidMove();
					// Vertically flipped moves use spawn points from index 5 up to count - 2, and
					// other moves use indices 0 to 3.
					if (aiController.mAIMover.mMoveInfos[waveInfo.mAIMIndex].mVFlip)
					{
						waveInfo.mSpawnPoint = UnityEngine.Random.Range(5, mSpawnPoints.Count-1);
					}
					else
					{
						waveInfo.mSpawnPoint = UnityEngine.Random.Range(0, Mathf.Min(4,mSpawnPoints.Count-1)); 
					}
				}
				else
				{
					// Without a mover, move index 0 is used.
					waveInfo.mAIMIndex = 0;
				}
				
				float forwardAdj = 0.0f;
				if (waveInfo.mNumSpawned >= 0)
				{
					forwardAdj = waveInfo.mNumSpawned * 0.5f;
				}
				
				if (waveInfo.mSpawnPoint >= 0 && waveInfo.mSpawnPoint < mSpawnPoints.Count)
				{
					waveInfo.mSpawnPos = mSpawnPoints[waveInfo.mSpawnPoint].transform.position;
				}
				else
				{
					// Fallback position used when the chosen index lies outside the list.
					waveInfo.mSpawnPos = new Vector3(135, 50, 2);
				}
				
				waveInfo.mSpawnPos.z += forwardAdj;
			}
			
			aiController.Spawn(0, waveInfo.mIndex, waveInfo.mSpawnPos, 20, waveInfo.mAILevel, waveInfo.mAIMIndex, waveInfo.mSpeed);
			mAIControllers.Add(aiController);
			waveInfo.mNumSpawned++;
			waveInfo.mSpawnCooldown = waveInfo.mSpawnRate;
			mTotalLiveEnemies++;
			mPendingSpawnEnemies--;
		}
	}
	
	/// <summary>
	/// The search radius starts at maxRange, so only targets strictly closer than maxRange qualify,
	/// and each nearer target shrinks it.
	/// </summary>
	public DamagebleTarget GetClosestAIDamageTarget(Vector3 inPos, float maxRange)
	{
		GameDirector GDirector = GameDirector.GetInstance();
		float curMagnitude = maxRange;
		float difference;
		
		float leftBound = GDirector.LevelData.LevelWidthMin;
		float rightBound = GDirector.LevelData.LevelWidthMax;
		
		DamagebleTarget closestTarget = null;
		DamagebleTarget tempTarget = null;
		Vector3 diff;
		
		int numControllers = mAIControllers.Count;
		for (int i = 0; i < numControllers; i++)
		{
			if (mAIControllers[i].IsAIStateAlive())
			{
				tempTarget = mAIControllers[i].GetLiveDamageTarget();
				if (tempTarget != null)
				{
					Vector3 targetPos = mAIControllers[i].transform.position;
					// Targets outside the level's horizontal bounds are skipped, however close
					// they are.
					if (targetPos.x >= leftBound && targetPos.x <= rightBound)
					{
						diff = targetPos - inPos;
						difference = diff.magnitude;
						if (difference < curMagnitude)
						{
							curMagnitude = difference;
							closestTarget = tempTarget;
						}
					}
				}
			}
		}
		
		numControllers = mNeutralControllers.Count;
		for (int i = 0; i < numControllers; i++)
		{
			// Neutral controllers count only while they are tied to a random event and alive.
			if (mNeutralControllers[i].mEventType != EventDirector.RandomEventType.RET_NONE && mNeutralControllers[i].IsAIStateAlive())
			{
				tempTarget = mNeutralControllers[i].GetLiveDamageTarget();
				if (tempTarget != null)
				{
					Vector3 targetPos = mNeutralControllers[i].transform.position;
					diff = targetPos - inPos;
					difference = diff.magnitude;
					
					if (targetPos.x >= leftBound && targetPos.x <= rightBound && difference < curMagnitude)
					{
						curMagnitude = difference;
						closestTarget = tempTarget;
					}
				}
			}
		}
		
		return closestTarget;
	}
}

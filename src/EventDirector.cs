/*
 * Schedules enemy waves and timed hazard events for a level. Tick counts down to the next wave,
 * and DoNextWave places the next eligible entry of mEvents into one of five active slots and
 * broadcasts "Wave Event" with state 0. OnWaveEvent receives state 1 completions, frees the slots
 * holding that wave and can release the wait flag that freezes the countdown. Each random event
 * has its own countdown, set by ResetTimer, and fires through DoRandomEvent until it reaches its
 * spawn cap. Awake must run before Spawn, SaveGame or LoadGame, since it allocates the slot array;
 * Spawn registers the listeners that Destroy removes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Dictate the wave progression
/// </summary>
public class EventDirector : NGameObject {

	[Serializable]
	public class EventWaveInfo {
		/// <summary>
		/// Id sent in "Wave Event" broadcasts and matched against completions; it is distinct from
		/// the mEvents index that the slots hold.
		/// </summary>
		public int mWaveID;
		public bool mWaitUntilWaveComplete = false;
		/// <summary>
		/// Becomes the wave countdown once this entry starts; a value of 0 lets DoNextWave start
		/// the following entry in the same call.
		/// </summary>
		public float mNextWaveWaitTime;
		/// <summary>
		/// Entries above the current difficulty are skipped by DoNextWave and left out of
		/// GetTotalEnemies.
		/// </summary>
		public int mMinDifficulty;
		public EventType mEventType = EventType.EWT_NORMAL;
	}

	[Serializable]
	public enum EventType {
		EWT_NORMAL,
		EWT_BOSS,
		EWT_EXTRA,
	}

	[Serializable]
	public class RandomEventInfo {
		public RandomEventType mEventType;
		public string mPrefab;
		public float mTimer;
		public float mTimerRandomRange = 0.0f;
		public float mCountdown;
		public int mMaxSpawns;
		/// <summary>
		/// Reset in Spawn and incremented by DoRandomEvent, even when nothing was actually spawned.
		/// </summary>
		public int mNumSpawned = 0;

		/// <summary>
		/// Base timer, minus 2 s at difficulty 2 or 5 s at difficulty 3, plus a random
		/// 0..mTimerRandomRange; for example, mTimer 20 with range 4 at difficulty 3 gives 15 to 19
		/// s. Other difficulties keep the base timer.
		/// </summary>
		public void ResetTimer(int difficulty) {
			float timer = mTimer;
			if (difficulty == 1) {
				
			} else if (difficulty == 2) {
				timer -= 2.0f;
			} else if (difficulty == 3) {
				timer -= 5.0f;
			}
			mCountdown = timer + UnityEngine.Random.Range(0.0f, mTimerRandomRange);
		}
	}

	[Serializable]
	public enum RandomEventType {
		RET_MEDIVAC,
		RET_FREIGHTER,
		RET_DEBRIS,
		RET_POISON_CLOUD,
		RET_METEOR,
		RET_SPIKEBOMB,
		RET_NONE,	// no event; WaveManager and SurvivalManager skip such neutrals as targets
	}

	public int mStartingWave = 0;
	
	// Number of active waves allowed at any given time
	public const int MAX_ACTIVE_EVENTS = 5;
	
	// Wave Info holders
	private int mCurrentEventID = 0;
	/// <summary>
	/// Seconds until DoNextWave runs; it only decreases while no wait is pending.
	/// </summary>
	private float mNextEventCountdown = 0;
	private bool mWaitUntilCurrentWaveCompleted = false;
	/// <summary>
	/// Each slot holds an index into mEvents, or -1 when free.
	/// </summary>
	private int[] mActiveEventsID;

	// Special event info	
	public List<EventWaveInfo> mEvents = new List<EventWaveInfo>();
	
	public List<RandomEventInfo> mRandomEvents = new List<RandomEventInfo>();

	private int mNumRandomEvents;

	private int mDifficulty;

	private float mNeutralAISpeedScale;

	private bool mHasBossRoundStarted = false;

	public bool HasBossRoundStarted {
		get {
			return mHasBossRoundStarted;
		}
	}

	public int mDebugOverrideWave = -1;
	public bool mDebugSimpleWave = true;

	/// <summary>
	/// Keys are the caller's key plus "ED_" and a suffix, with the slots stored as AE0 through AE4.
	/// </summary>
	public void SaveGame(NProfileTable profile, string key) {
		string ns = key + "ED_";
		profile.SetInt(ns + "CE", mCurrentEventID);
		profile.SetFloat(ns + "NEC", mNextEventCountdown);
		profile.SetBool(ns + "WCW", mWaitUntilCurrentWaveCompleted);
		for (int i = 0; i < MAX_ACTIVE_EVENTS; ++i) {
			profile.SetInt(ns + "AE" + i, mActiveEventsID[i]);		
		}
	}
	
	public bool LoadGame(NProfileTable profile, string key) {

		string ns = key + "ED_";
		
		// The current values act as defaults, so absent keys leave the state unchanged.
		mCurrentEventID = profile.GetInt(ns + "CE", mCurrentEventID);
		mNextEventCountdown = profile.GetFloat(ns + "NEC", mNextEventCountdown);
		mWaitUntilCurrentWaveCompleted = profile.GetBool(ns + "WCW", mWaitUntilCurrentWaveCompleted);

		for (int i = 0; i < MAX_ACTIVE_EVENTS; ++i) {
			mActiveEventsID[i] = profile.GetInt(ns + "AE" + i, mActiveEventsID[i]);		
		}
		return true;
	}

    public override void Awake()
	{
		base.Awake();
		mActiveEventsID = new int[MAX_ACTIVE_EVENTS];
	}

    public virtual void Spawn( uint inParentNID, int startingEventID)
	{
        // Initialize Data
		base.Spawn(inParentNID);
		// Marks a fresh start so the block below always seeds the wave cursor.
		mCurrentEventID = -1;
		mNextEventCountdown = 5.0f;
		mWaitUntilCurrentWaveCompleted = false;
		mHasBossRoundStarted = false;

		GameDirector gd = GameDirector.GetInstance();
		mDifficulty = gd.mGameInstance.Difficulty;
		// Difficulties outside 1 to 3 leave the previous scale, which is 0 on a first spawn.
		if (mDifficulty == 1) {
			mNeutralAISpeedScale = 1.15f;
		} else if (mDifficulty == 2) {
			mNeutralAISpeedScale = 1.25f;
		} else if (mDifficulty == 3) {
			mNeutralAISpeedScale = 1.4f;
		}

		for (int i = 0; i < MAX_ACTIVE_EVENTS; ++i) {
			mActiveEventsID[i] = -1;
		}
		
		// Listen for Waves Starting and Ending
        Messenger<int, int>.AddListener("Wave Event", OnWaveEvent);
        Messenger<uint>.AddListener("Player Killed", OnPlayerKilled);

		if (mCurrentEventID == -1) {
			// The cursor is set one before the start because both wave paths pre-increment it;
			// startingEventID 4 gives 3, and in simple mode the call below advances it to 4 and
			// broadcasts that.
			mCurrentEventID = (startingEventID > -1) ? (startingEventID-1) : (mStartingWave-1);
			OnWaveEvent(mCurrentEventID, 1);

			// Applied after the first call, so a simple-mode broadcast still uses the normal
			// start.
			if (mDebugOverrideWave != -1) {
				mCurrentEventID = mDebugOverrideWave;
			}
		}
		
		// setup special events
		mNumRandomEvents = mRandomEvents.Count;
		for (int i = 0; i < mNumRandomEvents; ++i) {
			mRandomEvents[i].ResetTimer(mDifficulty);
			mRandomEvents[i].mNumSpawned = 0;
		}
    }
    
    public override void Destroy()
	{
        // Guards against a second removal when OnDestroy calls Destroy again.
        if (IsDestroyed || !IsSpawned)
            return;

        Messenger<uint>.RemoveListener("Player Killed", OnPlayerKilled);
        Messenger<int, int>.RemoveListener("Wave Event", OnWaveEvent);

        base.Destroy();
    }
	
	private void OnDestroy() {
		Destroy();
	}
	
	/// <summary>
	/// Main event manager logic
	/// 
	/// Responsibilities
	/// - Counting down to and starting the next wave
	/// - Counting down to and triggering the special events
	/// </summary>
	public override bool Tick() {
		
		float dt = GameDirector.GameDeltaTime;

		

		if (!mDebugSimpleWave) {
			
			if (!mWaitUntilCurrentWaveCompleted) {
				
				mNextEventCountdown -= dt;
					
				if (mNextEventCountdown <= 0) {
					DoNextWave();
				}
			}
	
			// update countdown for special events
			for (int i = 0; i < mNumRandomEvents; ++i) {
				mRandomEvents[i].mCountdown -= dt;
				// A capped event stops firing, but its countdown keeps falling.
				if (mRandomEvents[i].mCountdown <= 0 && mRandomEvents[i].mNumSpawned < mRandomEvents[i].mMaxSpawns) {
					DoRandomEvent(i);
				}
			}
		}
		return (true);
	}
	
	public void OnWaveEvent(int inWaveID, int inWaveState) {

		// Simple mode ignores inWaveID: every completion advances to the next id, wrapping to 0 at
		// the WaveManager's wave count, and broadcasts it.
		if (mDebugSimpleWave) {
			if (inWaveState == 1) {
				mCurrentEventID++;
				WaveManager wm = CachedGameObject.GetComponentInChildren<WaveManager>();
				if (wm != null && mCurrentEventID >= wm.mWaves.Count) {
					mCurrentEventID = 0;
				}
				Messenger<int, int>.Broadcast("Wave Event", mCurrentEventID, 0);
			}
		} else {
			if (inWaveID >= 0 && inWaveState == 1) {
				bool hasRemainingWavesRunning = true;
		
				// Frees every slot whose entry has the finished wave id; the flag goes false when
				// any other slot stays occupied. For slots {2,5,-1,-1,-1}, finishing mEvents[2]'s
				// wave frees slot 0, slot 1 remains, and the wait continues.
				for (int i = 0; i < MAX_ACTIVE_EVENTS; ++i) {
					int j = mActiveEventsID[i];
					if (j == -1)
						continue;
		
					int iWaveID = mEvents[j].mWaveID;
		
					if ( iWaveID == inWaveID) {
						mActiveEventsID[i] = -1;
					} else if (mActiveEventsID[i] != -1) {
						hasRemainingWavesRunning = false;
					}
				}
				
				if (mWaitUntilCurrentWaveCompleted && hasRemainingWavesRunning) {
					mWaitUntilCurrentWaveCompleted = false;
				}
			}
		}
	}
	
	private void DoNextWave() {
		GameDirector gameDir = GameDirector.GetInstance();
		
		// Keeps starting entries while no wait is set and the new countdown is exactly 0. If every
		// slot is full it stops, and the countdown stays at or below 0, so the next Tick retries.
		do
		{
			// find a free slot
			int slot = -1;
	
			for (int i = 0; i < MAX_ACTIVE_EVENTS; ++i) {
				if ( mActiveEventsID[i] == -1) {
					slot = i;
					break;
				}
			}
	
			if (slot == -1) {
				break;
			}

			mCurrentEventID++;
			
			// we've reached the end of the event list
			if (mCurrentEventID >= mEvents.Count) {
				// When waves are still running, the cursor steps back and the wait flag is set, so
				// this end check repeats after a completion clears the wait; otherwise the level
				// ends.
				if (AreAnyWavesActive()) {
					// repeat the current event id
					mWaitUntilCurrentWaveCompleted = true;
					mCurrentEventID--;
					break;
				} else {
					gameDir.RequestToEndLevel(true);
					break;
				}
			}

			if (mEvents[mCurrentEventID].mMinDifficulty > mDifficulty) {
				// The continue jumps to the loop condition, so the next entry is tried in this
				// call only if the countdown is exactly 0; otherwise it is tried on a later Tick.
				continue;
			}
			if (mEvents[mCurrentEventID].mEventType == EventType.EWT_BOSS && !GameDirector.GetInstance().Player.IsKilled) {
				// Start warning panel flash
				gameDir.NHUD.StartBossWarningFlash();
				mHasBossRoundStarted = true;
				// The checkpoint records the mEvents index, not the wave id.
				gameDir.mGameInstance.mCheckpointID = mCurrentEventID;
				gameDir.NHUD.ShowCheckpoint(true);
			}
	
			Messenger<int, int>.Broadcast("Wave Event", mEvents[mCurrentEventID].mWaveID, 0);
			mActiveEventsID[slot] = mCurrentEventID;
	
			// Get the current wave event
			mWaitUntilCurrentWaveCompleted = mEvents[mCurrentEventID].mWaitUntilWaveComplete;
	
			mNextEventCountdown = mEvents[mCurrentEventID].mNextWaveWaitTime;
			// At difficulty 3 and above nothing waits; a 2 s gap is used instead.
			if (mDifficulty >= 3 && mWaitUntilCurrentWaveCompleted) {
				mWaitUntilCurrentWaveCompleted = false;
				mNextEventCountdown = 2.0f;
			}
		} while (!mWaitUntilCurrentWaveCompleted && mNextEventCountdown == 0.0f);
	}
	
	public int GetTotalEnemies() {
		int output = 0;
		GameDirector gd = GameDirector.GetInstance();
		
		WaveManager wm = gd.NWaveManager;
		
		if (wm != null) {
			// Each eligible entry adds its wave's count, so an id listed twice is counted twice.
			int n = mEvents.Count;
			for (int i = 0; i < n; ++i) {
				if (mEvents[i].mMinDifficulty <= gd.mGameInstance.Difficulty) {
					output += wm.GetWaveNumEnemies(mEvents[i].mWaveID);
				}
			}
		}
		Debug.Log("Total enemies: " + output);

		return output;
	}
	
	/// <summary>
	/// Trigger the special event at the given index
	/// </summary>
	public void DoRandomEvent(int index) {
		
		// An out-of-range index returns before counting a spawn or resetting the timer.
		if (index < 0 || index >= mNumRandomEvents) {
			return;
		}
	
		GameDirector gameDir = GameDirector.GetInstance();
		WaveManager wm = GameDirector.GetInstance().NWaveManager;
		if (mRandomEvents[index].mEventType == RandomEventType.RET_MEDIVAC || mRandomEvents[index].mEventType == RandomEventType.RET_FREIGHTER) {
		
			NPool nPool = NPool.GetInstance();
			NPoolGameObj obj = nPool.GetFreeObject(mRandomEvents[index].mPrefab, true);
	
			if (obj != null) {
				NSpawnPoint sp = wm.GetRandomSpawnPoint();
	
				Vector3 p = sp.transform.position;
				p.z += 5.0f;
	
				NeutralController ncon = obj.CachedGameObject.GetComponent<NeutralController>();
				// The speed scale is jittered by ±0.3; at difficulty 2, 1.25 gives 0.95 to 1.55.
				ncon.Spawn(0, p, mNeutralAISpeedScale + UnityEngine.Random.Range(-0.3f, 0.3f), mDifficulty, mRandomEvents[index].mEventType);
				gameDir.AddNeutralController(ncon);
			}
	
		} else if (mRandomEvents[index].mEventType != RandomEventType.RET_DEBRIS) {
			
			// Suppressed once a boss round has started, though still counted below; debris spawns
			// nothing at all.
			if (mRandomEvents[index].mEventType == RandomEventType.RET_POISON_CLOUD) {
				if (!mHasBossRoundStarted) {
					NPool nPool = NPool.GetInstance();
					NPoolGameObj obj = nPool.GetFreeObject(mRandomEvents[index].mPrefab, true);
					if (obj != null) {
						NSpawnPoint sp = wm.GetRandomSpawnPoint();
				
						Vector3 p = sp.transform.position;
						p.y = -70;
				
				
						// Random.Range returns values between its bounds in either order, so x
						// lies in -15..-5 and y in 1..5 before normalizing.
						Vector3 n = new Vector3(UnityEngine.Random.Range(-5.0f, -15.0f), UnityEngine.Random.Range(1.0f, 5.0f), 0.0f);
						n.Normalize();
				
						// The travel distance grows by 7 per difficulty level; at difficulty 3 it
						// is 71 to 81.
						float dist = UnityEngine.Random.Range(50.0f, 60.0f)+ 7*mDifficulty;
						float speed = 40;
				
						CheggSpore spore = obj.CachedGameObject.GetComponent<CheggSpore>();
						spore.Spawn(0, p, 30, dist, speed, ProjectileAI.DAMAGE_AFFECTS.DA_PLAYER, false, n);
						spore.mRotationRate = 40.0f;
				
		
						AudioManager audioManager = GameDirector.GetInstance().NAudioManager;
						audioManager.PlaySoundEffect(audioManager.GetAudioClip("cheggFire"), 1.0f);
					}
				}
			} else if (mRandomEvents[index].mEventType == RandomEventType.RET_METEOR) {
				NPool nPool = NPool.GetInstance();
				NPoolGameObj obj = nPool.GetFreeObject(mRandomEvents[index].mPrefab, true);
				if (obj != null) {
					Vector3 p = new Vector3(UnityEngine.Random.Range(30.0f, 175.0f), UnityEngine.Random.Range(82.0f, 92.0f), -40);
					Vector3 n = new Vector3(UnityEngine.Random.Range(-0.5f, -1.5f), UnityEngine.Random.Range(-0.5f, -1.0f), 0.0f);
					n.Normalize();
					
					// The distance is 65, 80 or 95 for difficulties 1, 2 and 3.
					float dist = 65 + 15 * (mDifficulty-1);
					float speed = 60;
					
					Meteor meteor = obj.CachedGameObject.GetComponent<Meteor>();
					meteor.Spawn(0, p, 40, dist, speed, n);
				}
			} else if (mRandomEvents[index].mEventType == RandomEventType.RET_SPIKEBOMB) {
				if (!mHasBossRoundStarted) {
					NPool nPool = NPool.GetInstance();
					NPoolGameObj obj = nPool.GetFreeObject(mRandomEvents[index].mPrefab, true);
					if (obj != null) {
						NSpawnPoint sp = wm.GetRandomSpawnPoint();
				
						Vector3 p = sp.transform.position;
						p.y += UnityEngine.Random.Range(-10.0f, 10.0f);
				
						Vector3 n = Vector3.left;
				
						// The distance is 30, 45 or 60 for difficulties 1, 2 and 3.
						float dist = 30 + 15 * (mDifficulty-1);
						float speed = 10;
				
						SpikeBomb spikeBomb = obj.CachedGameObject.GetComponent<SpikeBomb>();
						spikeBomb.Spawn(0, p, 50, speed, n, dist);
					}
				}
			}

		}
		// Runs even when the pool returned nothing or the spawn was suppressed, so those attempts
		// still count toward mMaxSpawns.
		mRandomEvents[index].mNumSpawned++;
		mRandomEvents[index].ResetTimer(mDifficulty);
	}
	
	private bool AreAnyWavesActive() {
		for (int i = 0; i < MAX_ACTIVE_EVENTS; ++i) {
			if ( mActiveEventsID[i] != -1) {
				return true;
			}
		}
		return false;
	}

	public void OnPlayerKilled(uint inPlayerNID) {
		GameDirector gd = GameDirector.GetInstance();
		if (gd != null) {
			gd.mGameInstance.mPlayerDiedEventID = GetEarliestActiveEvent();
		}
	}

	private int GetEarliestActiveEvent() {
		// 100000 is a sentinel; the result is the lowest occupied mEvents index, or -1 when all
		// slots are free.
		int output = 100000;
		for (int i = 0; i < MAX_ACTIVE_EVENTS; ++i) {
			if (mActiveEventsID[i] >= 0 && mActiveEventsID[i] < output) {
				output = mActiveEventsID[i];
			}
		}
		return (output == 100000) ? -1 : output;
	}
}

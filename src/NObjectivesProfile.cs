/*
 * Tracks a fixed catalogue of player objectives, each with a progress value, a target and a
 * lifecycle state, and persists them in an NProfileTable. The constructor registers every
 * objective in two places: a dictionary for lookup by id, and a list that keeps registration
 * order. LoadAll then overwrites values and states from saved data and recounts the per-state
 * counters. SetPendingActiveObjectives promotes inactive objectives in list order, and
 * OnCompleteStage feeds the results of a finished stage into the objectives. The pending states
 * hold until a caller confirms them with SetActive or SetCompleted, and the four counters stay
 * correct only while state changes go through these methods or LoadAll.
 */
#region Usings

using System.Collections;
using System.Collections.Generic;
 
#endregion

public class NObjectivesProfile {

	/// <summary>
	/// SaveAll stores states as their int values and LoadAll reads them back, so reordering or
	/// renumbering members changes what saved data means. The normal path is INACTIVE,
	/// PENDING_ACTIVE, ACTIVE, PENDING_COMPLETED, COMPLETED, though SetPendingCompleted can also
	/// move a PENDING_ACTIVE objective straight to PENDING_COMPLETED.
	/// </summary>
	public enum NObjectiveState {
		NOBJ_INACTIVE = 0,
		NOBJ_PENDING_ACTIVE,
		NOBJ_ACTIVE,
		NOBJ_PENDING_COMPLETED,
		NOBJ_COMPLETED
	};

	/// <summary>
	/// Plain mutable record for one objective. Its fields are public, so writing mState directly
	/// bypasses the counters in the enclosing class. A new objective always starts INACTIVE,
	/// whatever its start value.
	/// </summary>
	public class NObjectivesInfo {
		public NObjectivesInfo( string id, string description, int startValue, int targetValue ) {
			mID = id;
			mDescription = description;
			mValue = startValue;
			mTargetValue = targetValue;
			mState = NObjectiveState.NOBJ_INACTIVE;
		}

		public string mID;
		public string mDescription;
		public int mValue;
		public int mTargetValue;
		public NObjectiveState mState;
	};

	/// Objectives keyed by their ID.
	Dictionary<string, NObjectivesInfo>	mObjectives;

	/// <summary>
	/// Holds the same objects as mObjectives, in registration order. Promotion, finding the next
	/// inactive objective and filtered listing walk this list, because dictionary enumeration order
	/// is not specified.
	/// </summary>
	List<NObjectivesInfo>  mObjectivesList;

	/// <summary>
	/// Prefix for saved keys. The value of oj_kill1 is stored under NOBJT_oj_kill1 and its state
	/// under NOBJT__cmp_oj_kill1; the doubled underscore comes from appending _cmp_ to this prefix.
	/// </summary>
	const string OBJECTIVES_KEY = "NOBJT_";

	/// <summary>
	/// These count the objectives in the ACTIVE, COMPLETED, PENDING_ACTIVE and PENDING_COMPLETED
	/// states; INACTIVE objectives are not counted. They start at zero, are never saved, and are
	/// rebuilt by LoadAll.
	/// </summary>
	int		mActiveObjectives;
	int		mCompletedObjectives;
	int		mPendingActive;
	int		mPendingCompleted;

	/// <summary>
	/// Every objective starts with value 0 and state INACTIVE. The ids here must match the literal
	/// keys that OnCompleteStage indexes, because indexing a missing key in the dictionary throws
	/// KeyNotFoundException.
	/// </summary>
	public NObjectivesProfile() {
		mObjectives = new Dictionary<string, NObjectivesInfo>();
		mObjectivesList = new List<NObjectivesInfo>();

		// Normal difficulty
		AddObjective( "oj_boss1", "Destroy a boss on Normal.", 0, 1 );
		AddObjective( "oj_coll_ej1", "Collect 5000 Enerjules.", 0, 5000 );
		AddObjective( "oj_dmg_missile1", "Do 1000 damage with Homing Missiles.", 0, 1000 );
		AddObjective( "oj_nohit1", "Win without taking damage on Normal.", 0, 1 );
		AddObjective( "oj_noshock1", "Win without using Shockwave on Normal.", 0, 1 );
		AddObjective( "oj_multi1", "Collect 5x multiplier.", 0, 5 );
		AddObjective( "oj_camp_score1", "Score 5000 on a Campaign stage.", 0, 5000 );
		AddObjective( "oj_kill1", "Destroy 200 enemies.", 0, 200 );
		AddObjective( "oj_dmg_laser1", "Do 3000 damage with Laser.", 0, 3000 );
		AddObjective( "oj_armor1", "Play with 1 armor for 2 minutes.", 0, 120 );
		AddObjective( "oj_shckkill1", "Destroy 20 enemies with Shockwave.", 0, 20 );
		AddObjective( "oj_dmg_rocket1", "Do 1000 damage with Rockets.", 0, 1000 );
		AddObjective( "oj_surv_time1", "Last 10 minutes on Survival.", 0, 600 );
		AddObjective( "oj_surv_score1", "Score 10000 on Survival.", 0, 10000 );
		AddObjective( "oj_dmg_flame1", "Do 3000 damage with Flamethrower.", 0, 3000 );

		AddObjective( "oj_insane1", "Finish Stage 3 on Insane.", 0, 1 );

		// Hard difficulty
		AddObjective( "oj_boss2", "Destroy a boss on Hard.", 0, 1 );
		AddObjective( "oj_nohit2", "Win without taking damage on Hard.", 0, 1 );
		AddObjective( "oj_noshock2", "Win without using Shockwave on Hard.", 0, 1 );
		AddObjective( "oj_multi2", "Collect 10x multiplier.", 0, 10 );
		AddObjective( "oj_dmg_missile2", "Do 5000 damage with Homing Missiles.", 0, 5000 );
		AddObjective( "oj_coll_ej2", "Collect 10000 Enerjules.", 0, 10000 );
		AddObjective( "oj_camp_score2", "Score 10000 on a Campaign stage.", 0, 10000 );
		AddObjective( "oj_kill2", "Destroy 500 enemies.", 0, 500 );
		AddObjective( "oj_dmg_laser2", "Do 8000 damage with Laser.", 0, 8000 );
		AddObjective( "oj_armor2", "Play with 1 armor for 5 minutes.", 0, 300 );
		AddObjective( "oj_shckkill2", "Destroy 50 enemies with Shockwave.", 0, 50 );
		AddObjective( "oj_dmg_rocket2", "Do 5000 damage with Rockets.", 0, 5000 );
		AddObjective( "oj_surv_time2", "Last 20 minutes on Survival.", 0, 1200 );
		AddObjective( "oj_surv_score2", "Score 25000 on Survival.", 0, 25000 );
		AddObjective( "oj_dmg_flame2", "Do 8000 damage with Flamethrower.", 0, 8000 );

		AddObjective( "oj_insane2", "Finish Stage 4 on Insane.", 0, 1 );

		// Insane
		AddObjective( "oj_boss3", "Destroy a boss on Insane.", 0, 1 );
		AddObjective( "oj_nohit3", "Win without taking damage on Insane.", 0, 1 );
		AddObjective( "oj_noshock3", "Win without using Shockwave on Insane.", 0, 1 );
		AddObjective( "oj_multi3", "Collect 15x multiplier.", 0, 15 );
		AddObjective( "oj_dmg_missile3", "Do 10000 damage with Homing Missiles.", 0, 10000 );
		AddObjective( "oj_coll_ej3", "Collect 20000 Enerjules.", 0, 20000 );
		AddObjective( "oj_camp_score3", "Score 50000 on a Campaign stage.", 0, 50000 );
		AddObjective( "oj_kill3", "Destroy 1000 enemies.", 0, 1000 );
		AddObjective( "oj_dmg_laser3", "Do 12000 total damage with Laser.", 0, 12000 );
		AddObjective( "oj_armor3", "Play with 1 armor for 10 minutes.", 0, 600 );
		AddObjective( "oj_shckkill3", "Destroy 100 enemies with Shockwave.", 0, 100 );
		AddObjective( "oj_dmg_rocket3", "Do 10000 damage with Rockets.", 0, 10000 );
		AddObjective( "oj_surv_time3", "Last 30 minutes on Survival.", 0, 1800 );
		AddObjective( "oj_surv_score3", "Achieve a score of 50000 on Survival.", 0, 50000 );
		AddObjective( "oj_dmg_flame3", "Do 12000 damage with Flamethrower.", 0, 12000 );

		AddObjective( "oj_insane3", "Finish Stage 5 on Insane.", 0, 1 );

	}

	public int NumActive {
		get { return mActiveObjectives; }
	}

	public int NumCompleted {
		get { return mCompletedObjectives; }
	}

	public int NumPendingActive {
		get { return mPendingActive; }
	}

	public int NumPendingCompleted {
		get { return mPendingCompleted; }
	}
	/// <summary>
	/// Load all saved objectives data.
	/// </summary>
	/// <param name="profileTable">Profile table used to store objectives.</param>
	public void LoadAll(NProfileTable profileTable) {
		// The counters are zeroed first because they are rebuilt from the loaded states below, so
		// calling LoadAll twice gives the same counts instead of doubling them.
		mActiveObjectives = 0;
		mCompletedObjectives = 0;
		mPendingActive = 0;
		mPendingCompleted = 0;

		foreach( KeyValuePair<string, NObjectivesInfo> pair in mObjectives ) {
			// The in-memory value and state serve as defaults, so an objective with no saved entry
			// keeps whatever it currently holds, which after construction is value 0 and INACTIVE.
			pair.Value.mValue = profileTable.GetInt( OBJECTIVES_KEY + pair.Value.mID, pair.Value.mValue );
			pair.Value.mState = (NObjectiveState)profileTable.GetInt( OBJECTIVES_KEY + "_cmp_" + pair.Value.mID, (int)pair.Value.mState );

			if ( pair.Value.mState == NObjectiveState.NOBJ_ACTIVE ) {
				mActiveObjectives++;
			} else if ( pair.Value.mState == NObjectiveState.NOBJ_COMPLETED ) {
				mCompletedObjectives++;
			} else if ( pair.Value.mState == NObjectiveState.NOBJ_PENDING_ACTIVE ) {
				mPendingActive++;
			} else if ( pair.Value.mState == NObjectiveState.NOBJ_PENDING_COMPLETED ) {
				mPendingCompleted++;
			}
		}
	}
	
	/// <summary>
	/// Save all objectives data.
	/// </summary>
	/// <param name="profileTable">Profile table to store objectives information.</param>
	public void SaveAll(NProfileTable profileTable) {
		// Writes both keys for every objective, inactive ones included. The counters are derived,
		// so they are not written.
		foreach( KeyValuePair<string, NObjectivesInfo> pair in mObjectives) {
			profileTable.SetInt( OBJECTIVES_KEY + pair.Value.mID, pair.Value.mValue );
			profileTable.SetInt( OBJECTIVES_KEY + "_cmp_" + pair.Value.mID, (int)pair.Value.mState );
		}
	}

	/// <summary>
	/// Adds the objective.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="description">Description.</param>
	private void AddObjective( string id, string description, int startValue, int targetValue ) {
		// Ids are expected to be unique. A repeated id replaces the dictionary entry, while the
		// list would keep both objects.
		mObjectives[id] = new NObjectivesInfo( id, description, startValue, targetValue );
		mObjectivesList.Add( mObjectives[id] );
	}

	/// <summary>
	/// Gets the objective by ID.
	/// </summary>
	/// <returns>The objective with the given ID, or null.</returns>
	/// <param name="id">Identifier.</param>
	public NObjectivesInfo GetObjectiveByID( string id ) {
		// Unlike the direct indexing in OnCompleteStage, an unknown id here returns null instead
		// of throwing.
		if ( mObjectives.ContainsKey( id ) ) {
			return mObjectives[ id ];
		}

		return null;
	}


	/// <summary>
	/// Returns an enumerator that iterates through a collection.
	/// </summary>
	/// <returns>An <see cref="IEnumerator"/> object that can be used to iterate through the collection.</returns>
	public IEnumerator<KeyValuePair<string, NObjectivesInfo>> GetEnumerator() {
		// A public GetEnumerator is enough for foreach to iterate over an NObjectivesProfile
		// directly. It yields id and objective pairs in dictionary order, not registration order.
		return mObjectives.GetEnumerator();
	}


	/// <summary>
	/// Tops up the number of objectives that are active or waiting to become active to numActive.
	/// Objectives already ACTIVE or PENDING_ACTIVE count toward the quota, and INACTIVE ones are
	/// promoted to PENDING_ACTIVE in registration order until the quota is used up. For example,
	/// with numActive 3 and a list that starts with one ACTIVE objective followed by INACTIVE ones,
	/// the active one leaves 2, the next two are promoted, and the loop stops.
	/// </summary>
	public void SetPendingActiveObjectives( int numActive ) {
		if ( numActive <= 0 ) {
			// This is only logged; the loop below still runs with the given value.
			UnityEngine.Debug.LogError( "Invalid number of active objectives: " + numActive );
		}

		int size = mObjectivesList.Count;
		for ( int i = 0; i < size; i++ ) {
			NObjectivesInfo objInfo = mObjectivesList[ i ];
			if ( objInfo != null ) {
				if ( objInfo.mState == NObjectiveState.NOBJ_INACTIVE ) {
					objInfo.mState = NObjectiveState.NOBJ_PENDING_ACTIVE;
					// Progress is reset on promotion because OnCompleteStage also adds to
					// objectives that are not yet active, so anything gathered while INACTIVE is
					// discarded here.
					objInfo.mValue = 0;
					mPendingActive++;
					numActive--;
				} else if ( objInfo.mState == NObjectiveState.NOBJ_ACTIVE || objInfo.mState == NObjectiveState.NOBJ_PENDING_ACTIVE ) {
					numActive--;
				}

				if ( numActive == 0 ) {
					break;
				}
			}
		}
	}

	/// <summary>
	/// Returns the first INACTIVE objective in registration order without changing its state, or
	/// null when none is left.
	/// </summary>
	public NObjectivesInfo GetNextInactiveObjective() {
		int size = mObjectivesList.Count;
		for ( int i = 0; i < size; i++ ) {
			NObjectivesInfo objInfo = mObjectivesList[ i ];
			if ( objInfo != null ) {
				if ( objInfo.mState == NObjectiveState.NOBJ_INACTIVE ) {
					return objInfo;
				}
			}
		}

		return null;
	}

	public void OnCompleteStage( NPlayerProfile playerProfile, NStagePlayerProfile stagePlayerprofile, NStageDifficultyProfile diffProfile, GameInstance gameInstance ) {
		// When nothing is ACTIVE the stage is ignored entirely, so no progress is added even to
		// objectives that are PENDING_ACTIVE or INACTIVE.
		if ( NumActive == 0 ) {
			return;
		}

		NObjectivesInfo objInfo = null;

		if ( gameInstance.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_CAMPAIGN ) {
			// Difficulty objectives
			if ( diffProfile.mDifficulty == NStageDifficultyProfile.NStageDifficulty.NSTAGE_DIFFICULTY_NORMAL ) {
				// Boss objectives need only one boss kill at the matching difficulty and do not
				// require victory, while the no-hit and no-shockwave checks below do. These
				// one-shot objectives skip the value and go straight to PENDING_COMPLETED.
				objInfo = mObjectives[ "oj_boss1" ];
				if ( gameInstance.mBossesKilled > 0 && objInfo.mState == NObjectiveState.NOBJ_ACTIVE ) {
					SetPendingCompleted( objInfo );
				}

				if ( gameInstance.Victory ) {
					objInfo = mObjectives[ "oj_nohit1" ];
					if ( gameInstance.mDamageTaken == 0 && objInfo.mState == NObjectiveState.NOBJ_ACTIVE ) {
						SetPendingCompleted( objInfo );
					}

					objInfo = mObjectives[ "oj_noshock1" ];
					if ( gameInstance.mShockwavesUsed == 0 && objInfo.mState == NObjectiveState.NOBJ_ACTIVE ) {
						SetPendingCompleted( objInfo );
					}
				}
			} else if ( diffProfile.mDifficulty == NStageDifficultyProfile.NStageDifficulty.NSTAGE_DIFFICULTY_HARD ) {
				objInfo = mObjectives[ "oj_boss2" ];
				if ( gameInstance.mBossesKilled > 0 && objInfo.mState == NObjectiveState.NOBJ_ACTIVE ) {
					SetPendingCompleted( objInfo );
				}

				if ( gameInstance.Victory ) {
					objInfo = mObjectives[ "oj_nohit2" ];
					if ( gameInstance.mDamageTaken == 0 && objInfo.mState == NObjectiveState.NOBJ_ACTIVE ) {
						SetPendingCompleted( objInfo );
					}

					objInfo = mObjectives[ "oj_noshock2" ];
					if ( gameInstance.mShockwavesUsed == 0 && objInfo.mState == NObjectiveState.NOBJ_ACTIVE ) {
						SetPendingCompleted( objInfo );
					}
				}
			} else if ( diffProfile.mDifficulty == NStageDifficultyProfile.NStageDifficulty.NSTAGE_DIFFICULTY_INSANE ) {
				objInfo = mObjectives[ "oj_boss3" ];
				if ( gameInstance.mBossesKilled > 0 && objInfo.mState == NObjectiveState.NOBJ_ACTIVE ) {
					SetPendingCompleted( objInfo );
				}

				if ( gameInstance.Victory ) {
					objInfo = mObjectives[ "oj_nohit3" ];
					if ( gameInstance.mDamageTaken == 0 && objInfo.mState == NObjectiveState.NOBJ_ACTIVE ) {
						SetPendingCompleted( objInfo );
					}

					objInfo = mObjectives[ "oj_noshock3" ];
					if ( gameInstance.mShockwavesUsed == 0 && objInfo.mState == NObjectiveState.NOBJ_ACTIVE ) {
						SetPendingCompleted( objInfo );
					}

					// The Insane stage objectives are checked only inside the Insane branch after
					// a victory, each tied to one stage index.
					objInfo = mObjectives[ "oj_insane1" ];
					if ( stagePlayerprofile.StageIndex == NStageProfile.NStageIndex.NSTAGE3 && objInfo.mState == NObjectiveState.NOBJ_ACTIVE ) {
						SetPendingCompleted( objInfo );
					}

					objInfo = mObjectives[ "oj_insane2" ];
					if ( stagePlayerprofile.StageIndex == NStageProfile.NStageIndex.NSTAGE4 && objInfo.mState == NObjectiveState.NOBJ_ACTIVE ) {
						SetPendingCompleted( objInfo );
					}

					objInfo = mObjectives[ "oj_insane3" ];
					if ( stagePlayerprofile.StageIndex == NStageProfile.NStageIndex.NSTAGE5 && objInfo.mState == NObjectiveState.NOBJ_ACTIVE ) {
						SetPendingCompleted( objInfo );
					}
				}
			}

			// Score objectives
			ObjectiveUpdateHelper( mObjectives["oj_camp_score1"], gameInstance.Score, false );
			ObjectiveUpdateHelper( mObjectives["oj_camp_score2"], gameInstance.Score, false );
			ObjectiveUpdateHelper( mObjectives["oj_camp_score3"], gameInstance.Score, false );
		} else if ( gameInstance.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_SURVIVAL ) {
			// The cast drops the fractional part of the flight time before it is compared as a
			// best result.
			int time = (int)gameInstance.FlightTime;
			ObjectiveUpdateHelper( mObjectives["oj_surv_time1"], time, false );
			ObjectiveUpdateHelper( mObjectives["oj_surv_time2"], time, false );
			ObjectiveUpdateHelper( mObjectives["oj_surv_time3"], time, false );

			ObjectiveUpdateHelper( mObjectives["oj_surv_score1"], gameInstance.Score, false );
			ObjectiveUpdateHelper( mObjectives["oj_surv_score2"], gameInstance.Score, false );
			ObjectiveUpdateHelper( mObjectives["oj_surv_score3"], gameInstance.Score, false );
		}


		// General objectives
		ObjectiveUpdateHelper( mObjectives["oj_multi1"], gameInstance.PointsMultiplerHighest, false );
		ObjectiveUpdateHelper( mObjectives["oj_multi2"], gameInstance.PointsMultiplerHighest, false );
		ObjectiveUpdateHelper( mObjectives["oj_multi3"], gameInstance.PointsMultiplerHighest, false );

		ObjectiveUpdateHelper( mObjectives["oj_dmg_missile1"], gameInstance.mMissileDamage, true );
		ObjectiveUpdateHelper( mObjectives["oj_dmg_missile2"], gameInstance.mMissileDamage, true );
		ObjectiveUpdateHelper( mObjectives["oj_dmg_missile3"], gameInstance.mMissileDamage, true );

		ObjectiveUpdateHelper( mObjectives["oj_dmg_laser1"], gameInstance.mLaserDamage, true );
		ObjectiveUpdateHelper( mObjectives["oj_dmg_laser2"], gameInstance.mLaserDamage, true );
		ObjectiveUpdateHelper( mObjectives["oj_dmg_laser3"], gameInstance.mLaserDamage, true );

		ObjectiveUpdateHelper( mObjectives["oj_dmg_rocket1"], gameInstance.mRocketDamage, true );
		ObjectiveUpdateHelper( mObjectives["oj_dmg_rocket2"], gameInstance.mRocketDamage, true );
		ObjectiveUpdateHelper( mObjectives["oj_dmg_rocket3"], gameInstance.mRocketDamage, true );

		ObjectiveUpdateHelper( mObjectives["oj_dmg_flame1"], gameInstance.mFlamethrowerDamage, true );
		ObjectiveUpdateHelper( mObjectives["oj_dmg_flame2"], gameInstance.mFlamethrowerDamage, true );
		ObjectiveUpdateHelper( mObjectives["oj_dmg_flame3"], gameInstance.mFlamethrowerDamage, true );

		ObjectiveUpdateHelper( mObjectives["oj_coll_ej1"], gameInstance.Credits, true );
		ObjectiveUpdateHelper( mObjectives["oj_coll_ej2"], gameInstance.Credits, true );
		ObjectiveUpdateHelper( mObjectives["oj_coll_ej3"], gameInstance.Credits, true );

		ObjectiveUpdateHelper( mObjectives["oj_kill1"], gameInstance.Kills, true );
		ObjectiveUpdateHelper( mObjectives["oj_kill2"], gameInstance.Kills, true );
		ObjectiveUpdateHelper( mObjectives["oj_kill3"], gameInstance.Kills, true );

		ObjectiveUpdateHelper( mObjectives["oj_shckkill1"], gameInstance.mShockwaveKills, true );
		ObjectiveUpdateHelper( mObjectives["oj_shckkill2"], gameInstance.mShockwaveKills, true );
		ObjectiveUpdateHelper( mObjectives["oj_shckkill3"], gameInstance.mShockwaveKills, true );

		// Truncated to a whole number before being added, so each stage's fraction is dropped
		// rather than carried over.
		int armorTime = (int)gameInstance.mOneArmorTime;
		ObjectiveUpdateHelper( mObjectives["oj_armor1"], armorTime, true );
		ObjectiveUpdateHelper( mObjectives["oj_armor2"], armorTime, true );
		ObjectiveUpdateHelper( mObjectives["oj_armor3"], armorTime, true );
	}

	/// <summary>
	/// The value is updated whatever the objective's state, but only an ACTIVE objective that
	/// reaches its target moves to PENDING_COMPLETED. Returns true only when that transition
	/// happens; the calls in OnCompleteStage ignore the result.
	/// </summary>
	private bool ObjectiveUpdateHelper( NObjectivesInfo objInfo, int currentValue, bool bAdd ) {
		// Update value
		if ( bAdd ) {
			objInfo.mValue += currentValue;
		} else {
			objInfo.mValue = UnityEngine.Mathf.Max( currentValue, objInfo.mValue );
		}

		// Check if its time to award
		if ( objInfo.mValue >= objInfo.mTargetValue && objInfo.mState == NObjectiveState.NOBJ_ACTIVE ) {
			SetPendingCompleted( objInfo );
			return true;
		}

		return false;
	}

	/// <summary>
	/// Accepts an objective that is ACTIVE or PENDING_ACTIVE and moves one count from the matching
	/// counter to mPendingCompleted. Any other state returns without change, so a repeated call
	/// changes nothing.
	/// </summary>
	public void SetPendingCompleted( NObjectivesInfo objInfo ) {
		if ( objInfo.mState == NObjectiveState.NOBJ_ACTIVE ) {
			mActiveObjectives--;
		} else if ( objInfo.mState == NObjectiveState.NOBJ_PENDING_ACTIVE )  {
			mPendingActive--;
		} else {
			return;
		}

		mPendingCompleted++;
		objInfo.mState = NObjectiveState.NOBJ_PENDING_COMPLETED;
	}

	/// <summary>
	/// Only a PENDING_COMPLETED objective becomes COMPLETED. Any other state leaves the objective
	/// and the counters unchanged.
	/// </summary>
	public void SetCompleted( NObjectivesInfo objInfo ) {
		if ( objInfo.mState == NObjectiveState.NOBJ_PENDING_COMPLETED ) {
			mPendingCompleted--;
			mCompletedObjectives++;
			objInfo.mState = NObjectiveState.NOBJ_COMPLETED;
		}
	}

	/// <summary>
	/// Confirms a PENDING_ACTIVE objective and leaves other states as they are. The value is not
	/// reset here, so progress added while pending is kept.
	/// </summary>
	public void SetActive( NObjectivesInfo objInfo ) {
		if ( objInfo.mState == NObjectiveState.NOBJ_PENDING_ACTIVE ) {
			mPendingActive--;
			mActiveObjectives++;
			objInfo.mState = NObjectiveState.NOBJ_ACTIVE;
		}
	}

	/// <summary>
	/// Collects at most max objectives in the given state, in registration order; a max of zero or
	/// less gives an empty list. The list is new on each call but holds the live objects, so
	/// changing them affects this profile.
	/// </summary>
	public List<NObjectivesInfo> GetObjectivesList( NObjectiveState state, int max ) {
		List<NObjectivesInfo> list = new List<NObjectivesInfo>();

		int size = mObjectivesList.Count;
		for ( int i = 0; i < size && max > 0; i++ ) {
			if ( mObjectivesList[ i ].mState == state ) {
				list.Add( mObjectivesList[ i ] );
				max--;
			}
		}

		return list;
	}
}

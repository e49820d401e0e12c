/*
 * Drives one enemy through a live, killed and destroyed life cycle, together with the damageable
 * targets, weapon systems and collision targets found among its children. Awake collects these
 * parts once, and Spawn resets position, state and difficulty before spawning each part under this
 * controller's ID. Tick runs the weapons and mover, ends the enemy when its lifetime expires or no
 * vulnerable target is left, and periodically asks the HUD for targeting reticules. Kill and
 * Destroy broadcast "AI Killed" and "AI Destroyed" with the wave ID and pass the call on to every
 * part.
 */
using UnityEngine;

public class AIController : NController {

	/// <summary>
	/// Tick keeps running the mover only in AIS_KILLED, and stops returning true once the death
	/// countdown ends or the state is AIS_DESTROYED.
	/// </summary>
	public enum AISTATE {
		AIS_DESTROYED = 0,
		AIS_LIVE = 1,
		AIS_KILLED = 2
	}
	
	public AISTATE	mAIState;
	
	/// <summary>
	/// A value of zero or less means the enemy never expires on its own.
	/// </summary>
	public float	mLifeTime = 0.0f;
	
	public int 		mAILevel;

	public bool		mDontUpdatePlayerKillCount = false;

	/// <summary>
	/// When positive, replaces the initial hit points of every target that does not opt out through
	/// mDontOverrideHitPoints.
	/// </summary>
	public int		mOverrideDamageTargetHP;
	
	private int mWaveID = 0;
	
	private float			mAge = 0.0f;
	
	public AIMover	mAIMover;

	// Damageable Targets
	protected DamagebleTarget[]	mDamageableTargets = null;
	protected int 				mNumDamageableTargets;
	
	// Weapons
	private WeaponSystem[] 	mWeaponSystems = null;
	private int 		   	mNumWeaponSystems;

	// Collision Targets
	private CollisionTarget[]	mCollisionTargets = null;
	private int					mNumCollisionTargets;

	//--------------------------------// 
	// Targetting damage targets radar 
	//--------------------------------//
	public	float	mDamageTargetRadarTimer = 0.0f;

	/// <summary>
	/// Counts down from mDamageTargetRadarTimer, and a reticule wave is requested each time it
	/// reaches zero.
	/// </summary>
	protected float mDamageTargetRadarCooldown = 0.0f;

	/// <summary>
	/// Extra hit points for AI levels 1 to 3, read at index level minus one.
	/// </summary>
	public 	int[]	mHealthDifficultyLevels = new int[3];

	
	public AIController() {
	}

	public override void Awake() {
		base.Awake();

		// Get a reference to all the damageable targets
		mNumDamageableTargets = 0;
		// Passing true also collects inactive children, so parts that are switched off at load
		// still get spawned and killed.
		mDamageableTargets = CachedGameObject.GetComponentsInChildren<DamagebleTarget>(true);	// true will search all child even inactive
		if (mDamageableTargets != null) {
			mNumDamageableTargets = mDamageableTargets.Length;
		}

		// Pre-instantiate reticules
		if (mDamageTargetRadarTimer > 0.0f) {
			string assetName = "Prefab/Items/PFTargetReticule";
			// Pools at least one reticule per damageable target, since one radar pulse can request
			// a reticule for each of them.
			NPool.GetInstance().PreInstantiateWithMin(assetName, mNumDamageableTargets);
		}

		// Get weapon components
		mNumWeaponSystems = 0;
		mWeaponSystems = CachedGameObject.GetComponentsInChildren<WeaponSystem>(true);	// true will search all child even inactive
		if (mWeaponSystems != null) {
			mNumWeaponSystems = mWeaponSystems.Length;
		}

		// Get a reference to all the collision targets
		mCollisionTargets = CachedGameObject.GetComponentsInChildren<CollisionTarget>(true);
		if (mCollisionTargets != null) {
			mNumCollisionTargets = mCollisionTargets.Length;
		}
	}

	/// <summary>
	/// Must follow Awake, because it iterates the part arrays that Awake gathered.
	/// </summary>
	public virtual void Spawn(uint inParentID, int inWaveID, Vector3 inPos, float inLifeTime, int inAILevel, int inOverrideAIM, float moveSpeedScale) {
		base.Spawn(inParentID);
		
		mAIState = AISTATE.AIS_LIVE;
		mWaveID = inWaveID;
		transform.position = inPos;
		mLifeTime = inLifeTime;
		mAge = 0.0f;

		//---------------------//
		// Difficulty changes
		//---------------------//
		mAILevel = inAILevel;

		// Example: level 2 with moveSpeedScale 1.0 gives a speed scale of 1.35 and bonus HP from
		// mHealthDifficultyLevels[1].
		int benefitHP = 0;
		if (mAILevel == 1) {
			moveSpeedScale += 0.25f;
			benefitHP = mHealthDifficultyLevels[0];
		} else if (mAILevel == 2) {
			moveSpeedScale += 0.35f;
			benefitHP = mHealthDifficultyLevels[1];
		} else if (mAILevel == 3) {
			moveSpeedScale += 0.45f;
			benefitHP = mHealthDifficultyLevels[2];
		} else {
			// Any other level only logs an error, so the speed scale stays as passed in and no
			// bonus HP is added.
			Debug.LogError("AILevel is set to non-valid: " + mAILevel);
		}
		
		// Reset rotation
		transform.rotation = Quaternion.identity;
		
		// Reset AIMover
		if (mAIMover != null) {
			// The mover is reset before its spawn Z and move are set, so no state from an earlier
			// life carries over.
			mAIMover.ResetState();
			mAIMover.SpawnZ = inPos.z;
			mAIMover.GoToMove(inOverrideAIM);
			mAIMover.WaveSpeedScale = moveSpeedScale;
		}
		
		// Spawn collision targets
		if (mCollisionTargets != null) {
			for (int i = 0; i < mNumCollisionTargets; ++i) {
				mCollisionTargets[i].Spawn(NID, this);
			}
		}
		
		//---------------------------------//
		// Spawn all the damageable targets
		//---------------------------------//
		for (int i = 0; i < mNumDamageableTargets; ++i) {			

			// Targets that opt out keep their own hit points and also get no difficulty bonus.
			int overrideBenefitHP = 0;
			if (!mDamageableTargets[i].mDontOverrideHitPoints) {
				if (mOverrideDamageTargetHP > 0) {
					mDamageableTargets[i].mInitialHitpoints = mOverrideDamageTargetHP;
				}
				overrideBenefitHP = benefitHP;
			}
			mDamageableTargets[i].Spawn(NID, this, overrideBenefitHP);
		}
		
		// Spawn all the weapon systems
		for (int i = 0; i < mNumWeaponSystems; ++i) {
			mWeaponSystems[i].Spawn(NID, this, null);
		}

		// Starts a full radar interval on each spawn, so the first reticule wave is one timer
		// period away.
		mDamageTargetRadarCooldown = mDamageTargetRadarTimer;

		// Registered on every spawn and removed in Destroy, which keeps one registration per life.
		Messenger.AddListener("Kill Game Elements", OnKillGameElements); 
	}
		
	public override void Destroy() {

		// "AI Destroyed" is broadcast only on the transition into the destroyed state, so a second
		// Destroy does not broadcast it again.
		if (mAIState != AISTATE.AIS_DESTROYED) {
			mAIState = AISTATE.AIS_DESTROYED;
			
			// Broadcast message
			Messenger<uint, int>.Broadcast("AI Destroyed", NID, mWaveID);
		}

		if (mAIMover != null) {
			mAIMover.ResetState();
		}

		for (int i = 0; i < mNumDamageableTargets; ++i) {	
			mDamageableTargets[i].Destroy();
		}

		for (int i = 0; i < mNumWeaponSystems; ++i) {	
			mWeaponSystems[i].Destroy();
		}

		if (mCollisionTargets != null) {
			for (int i = 0; i < mNumCollisionTargets; ++i) {	
				mCollisionTargets[i].Destroy();
			}
		}

		Messenger.RemoveListener("Kill Game Elements", OnKillGameElements); 

		base.Destroy();
	}
	
	/// <summary>
	/// The kill credit and the broadcast must come before the parts are killed, because killing a
	/// part would change the state this check reads.
	/// </summary>
	public override void Kill(bool bPlayDeathAnim) {

		if (IsKilled) {
			return;
		}

		// See if all the damage targets are dead
		// If they are, call KilledByPlayer
		bool bCheckDamageTargets = (mNumDamageableTargets > 0);
		// The player is credited only if every vulnerable part was killed by the player. Parts not
		// yet killed block this, and an enemy with no damageable targets is never
		// credited.
		for (int i = 0; i < mNumDamageableTargets; ++i) {	
			if ((!mDamageableTargets[i].KilledByPlayer || !mDamageableTargets[i].mKilled)
					&& !mDamageableTargets[i].mArmor && !mDamageableTargets[i].mInvulnerable) {
				bCheckDamageTargets = false;
				break;
			}
		}
		// The kill count may be skipped, but KilledByPlayer still runs.
		if (bCheckDamageTargets) {
			if (!mDontUpdatePlayerKillCount) {
				GameDirector.GetInstance().mGameInstance.AddKill(1);
			} else {
				Debug.Log("Not updating kill count");
			}
			KilledByPlayer();
		}

		// Only a live enemy broadcasts "AI Killed" and plays its death animation, so a killed or
		// destroyed one stays silent.
		if (mAIState == AISTATE.AIS_LIVE) {
			mAIState = AISTATE.AIS_KILLED;
			
			// Broadcast message
			Messenger<uint, int>.Broadcast("AI Killed", NID, mWaveID);
			
			if (bPlayDeathAnim) {
				PlayDeathAnimation();
			}
		}

		// Parts are killed even when the state was not live.
		for (int i = 0; i < mNumDamageableTargets; ++i) {	
			mDamageableTargets[i].Kill(bPlayDeathAnim);
		}

		for (int i = 0; i < mNumWeaponSystems; ++i) {	
			mWeaponSystems[i].Kill();
		}
		
		base.Kill(bPlayDeathAnim);
	}

	public virtual void KilledByPlayer() {

	}
	
	public virtual void PlayDeathAnimation() {
	}
	
	/// <summary>
	/// Returns false once the death countdown runs out or the state is destroyed, and true
	/// otherwise.
	/// </summary>
	public override bool Tick() {
		float dt = GameDirector.GameDeltaTime;

		if (mAIState == AISTATE.AIS_LIVE) {
			// Example: a lifetime of 5 at a dt of 0.02 ends after 250 ticks with Kill(false), so
			// no death animation plays.
			if (mLifeTime > 0.0f && mAge < mLifeTime) {
				mAge += dt;
				if (mAge >= mLifeTime) {
					Kill(false);
					return true;
				}
			}
			
			// Update weapon systems
			for (int i = 0; i < mNumWeaponSystems; ++i) {	
				mWeaponSystems[i].Tick();
			}

			// Update mover
			if (mAIMover != null) {
				mAIMover.UpdateMove();
			}

			//-------------------------------------------------//
			// Radar. Used to program damage targetting reticules
			//-------------------------------------------------//
			bool bDoTargettingReticule = false;
			// After the cooldown fires it is reset to the full timer, so the pulses repeat at that
			// interval while the enemy is live.
			if (mDamageTargetRadarTimer > 0.0f && mDamageTargetRadarCooldown > 0) {
				mDamageTargetRadarCooldown -= dt;
				if (mDamageTargetRadarCooldown <= 0.0f) {
					bDoTargettingReticule = true;
					mDamageTargetRadarCooldown = mDamageTargetRadarTimer;
				}
			}

			// Update targets
			bool bCheckDamageTargets = (mNumDamageableTargets > 0);
			// Reticules in one pulse are staggered 0.2 seconds apart: the first at 0, the second
			// at 0.2, the third at 0.4.
			float startDelay = 0.0f;
			// Only live targets are ticked. Any live target that is neither armor nor invulnerable
			// keeps the enemy alive, so an enemy with no damageable targets is never ended by this
			// check.
			for (int i = 0; i < mNumDamageableTargets; ++i) {
				if (mDamageableTargets[i].IsLive()) {
					mDamageableTargets[i].Tick();
					if (!mDamageableTargets[i].mArmor && !mDamageableTargets[i].mInvulnerable) {
						bCheckDamageTargets = false;

						if (bDoTargettingReticule) {
							StartCoroutine(GameDirector.GetInstance().NHUD.DelayedCreateTargetReticule(mDamageableTargets[i], startDelay));
							startDelay += 0.2f;
						}
					}
				}
			}
			// All targets dead, destroy self
			if (bCheckDamageTargets) {
				Kill(true);
				return true;
			}

			UpdateHighlight();
		} else if (mAIState == AISTATE.AIS_KILLED) {
			// Update countdown
			mDeathCountdown -= dt;
			// mDeathCountdown is not set here, and Tick returns false once it reaches zero.
			if (mDeathCountdown <= 0.0f) {
				return false;
			}

			// Update mover
			if (mAIMover != null) {
				mAIMover.UpdateMove();
			}
		} else if (mAIState == AISTATE.AIS_DESTROYED) {
			// Destroyed
			return false;
		}
		
		return true;
	}
	
	public bool IsAIStateAlive() {
		return (mAIState == AISTATE.AIS_LIVE);
	}
	
	public bool IsAIStateKilled() {
		return (mAIState == AISTATE.AIS_KILLED);
	}
	
	public bool IsAIStateDestroyed() {
		return (mAIState == AISTATE.AIS_DESTROYED);
	}
	
	/// <summary>
	/// Returns the first weapon with an exactly matching name in child order, or null if none
	/// matches.
	/// </summary>
	public WeaponSystem GetWeaponSystem(string weaponName) {
		
		for (int i =0; i < mNumWeaponSystems; ++i) {
			if (mWeaponSystems[i].WeaponName == weaponName) {
				return mWeaponSystems[i];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns TA_NONE when there is no player.
	/// </summary>
	public TARGET_ATTACK_POSITION GetPlayerTargetAttackPosition() {
		
		TARGET_ATTACK_POSITION attackPosition = TARGET_ATTACK_POSITION.TA_NONE;
		
		PlayerController player = GameDirector.GetInstance().Player;
		if (player != null) {
		
			Vector3 pos = player.transform.position;

			// Y values exactly on a threshold fall into TA_MIDDLE.
			if (pos.y > GameDirector.PLAYER_HIGH_Y) {
				attackPosition = TARGET_ATTACK_POSITION.TA_HIGH;
			} else if (pos.y < GameDirector.PLAYER_LOW_Y) {
				attackPosition = TARGET_ATTACK_POSITION.TA_LOW;
			} else {
				attackPosition = TARGET_ATTACK_POSITION.TA_MIDDLE;
			}
		}
		
		// Returns a position from HIGH, MIDDLE, LOW
		return attackPosition;
	}
	//-----------------------------------//
	// Specific functions to call on AIs
	//-----------------------------------//
	public void EnableAllTargetting() {

		// Collision Targets
		if (mCollisionTargets != null) {
			// Only collision targets whose own object is active are changed. Damageable targets
			// are not touched here.
			for (int i = 0; i < mNumCollisionTargets; ++i) {
				if(mCollisionTargets[i].CachedGameObject.activeSelf)
					mCollisionTargets[i].collider.enabled = true;
			}
		}
	}

	public void DisableAllTargetting() {

		// Collision Targets
		if (mCollisionTargets != null) {
			for (int i = 0; i < mNumCollisionTargets; ++i) {
				if(mCollisionTargets[i].CachedGameObject.activeSelf)
					mCollisionTargets[i].collider.enabled = false;
			}
		}

		// Damageable Targets
		if (mDamageableTargets != null) {
			for (int i = 0; i < mNumDamageableTargets; ++i) {
				if (mDamageableTargets[i].IsLive()) {	
					mDamageableTargets[i].DisableAllTargetting();
				}
			}
		}
	}

	public void SetItemDrop(bool bEnable) {
		// Damageable Targets
		if (mDamageableTargets != null) {
			for (int i = 0; i < mNumDamageableTargets; ++i) {
				mDamageableTargets[i].mDropItem = bEnable;
			}
		}
	}

	public void SetItemDropChance(float chance) {
		// Damageable Targets
		if (mDamageableTargets != null) {
			for (int i = 0; i < mNumDamageableTargets; ++i) {
				// A chance of zero or less also turns the drop flag off.
				mDamageableTargets[i].mDropItem = (chance > 0.0f);
				mDamageableTargets[i].mDropItemChance = chance;
			}
		}
	}

	/// <summary>
	/// Returns the first target, in child order, that is live and vulnerable, not shielded and not
	/// fully auto-targeted, or null if none is.
	/// </summary>
	public DamagebleTarget GetLiveDamageTarget() {
		if (mDamageableTargets != null) {
			for (int i = 0; i < mNumDamageableTargets; ++i) {	
				if (mDamageableTargets[i].IsLive() && !mDamageableTargets[i].mArmor && !mDamageableTargets[i].mInvulnerable && !mDamageableTargets[i].mShielded && !mDamageableTargets[i].IsFullyAutoTargetted()) {
					return mDamageableTargets[i];
				}
			}
		}

		return null;
	}
}

using UnityEngine;
using System;
using System.Collections.Generic;

/** 
 *  \brief
 *  Class implementation to handle player's controller movements,
 *  status such as health and shield, available vehicle modules &
 *  weapons equipped as well as executing player actions
 *  
 *  @ingroup PROJRRT_GROUP
 */

public class PlayerController : NController {
	
	///////////////////////////////// ENUM TYPES ////////////////////////////////
	/**
	 * Player controller state
	 */
	public enum PLAYERSTATE {
		PS_SLEEP,		/**< Unspawned state */
		PS_DESTROYED,	/**< Fully destroyed from the scene */
		PS_LIVE,		/**< Spawned and controller is live */
		PS_KILLED		/**< Spawned but controller is dead */
	};
	/**
	 * Animation state during controller's entry-exit phase
	 */
	public enum PLAYER_ANIMATIONS {
		PA_NONE,		/**< No animation */
		PA_FLY_IN,		/**< Idle or fly in to battlefield */
		PA_FLY_OUT		/**< Fly out */
	};
	/**
	* Touch event type
	*/
	public enum NTOUCHTYPE {
		NTOUCHTYPE_NONE,	/**< No touch */
		NTOUCHTYPE_LEFT,	/**< Left touch */
		NTOUCHTYPE_RIGHT,	/**< Right touch */
	};
	////////////////////////////////// PUBLIC VARIABLES //////////////////////////
	public string                               mVehicleName;					/**< vehicle name */
	public PLAYERSTATE                          mPlayerState;					/**< current state */
	public float                                mMaxWorldHeight;				/**< max height pos */
	public float                                mMinWorldHeight;				/**< min height pos */
	///////////////////////////////// PROTECTED VARIABLES ////////////////////////
	protected DamagebleTarget                   mDamageableTarget;				/**< vehicle damageablety */
	protected bool                              mInputControlAllowed;			/**< accept input flag */
	protected int                               mActiveWeaponIndex;				/**< current active weapon idx */
	protected int                               mLastWeaponIndex;				/**< last active weapon idx */
	protected WeaponSystem                      mActiveWeapon;					/**< current active weapon obj */
	protected NInventorySkinInfo                mActiveSkinInfo;				/**< vehicle skin info */
	protected List<VehicleItem>                 mVehicleItems;					/**< vehicle modules */
	protected List<WeaponSystem>                mWeapons = new List<WeaponSystem>();	/**< vehicle weapons */
	protected ShieldItem                        mShield;						/**< vehicle shield */
	protected AttractorItem                     mAttractor;						/**< vehicle attractor */
	protected ShockwaveItem                     mEquippedShockwave;				/**< vehicle shockwave */
	private NInventoryVehicleProfile            mVehicleProfile;				/**< vehicle profile */
    
    public Transform                            mWeaponSlot;
    public ParticleSystem                       mDeathSmokeSystem;

    private WeaponSystem mTertiaryWeapon;
    private WeaponSystem mSecondaryWeapon;

	///////////////////////////////// NVEHICLE VARIABLES ///////////////////
	/**
	 * Properties to track state such as banking, animation
	 */
	// player input state handling
	public static Vector3                       FIRE_AIM_DIR = new Vector3(1,0,0);		/**< aim vector */
	public float                                mMaxWorldWidth;							/**< max width pos */
	public float                                mMinWorldWidth;							/**< min width pos */
	protected float                             mTiltAngle;								/**< current tilt angle */
	protected float                             mTiltResetCountdown;					/**< tilt time */
	public float                               mTiltAngleMax;							/**< max tilt angle */
	public GameObject                           mVehicleMesh;							/**< tiltable mesh */
	private Quaternion							mVehicleMeshStartRotation;				/**< original mesh rot */
	protected PLAYER_ANIMATIONS                 mPlayerAnimation;						/**< animation state */
	protected Vector3                           mAnimTargetPos;							/**< animation target pos */
	public Transform							mShieldTransform;						/**< shield attach point */

	/**
	 * Properties get/set accessors
	 */
	public bool InputControlAllowed {
		get { return mInputControlAllowed; }
		set { mInputControlAllowed = value; }
	}
	public WeaponSystem ActiveWeapon {
		get { return mActiveWeapon; }
	}
	public NInventorySkinInfo ActiveSkinInfo {
		get { return mActiveSkinInfo; }
	}
	/**
	 * Accessing the attractor item instance
	 */
	public AttractorItem GetAttractorItem() {
		return mAttractor;
	}
	public NInventoryVehicleProfile VehicleProfile {
		get { return mVehicleProfile; }
	}
	/**
	 * Check if this NController is a player controller
	 */
	public override bool IsPlayerController() {
		return true;
	}

	/////////////////////////////// MAIN ACTIONS ///////////////////////////////
	/** apply armor and shield damage */
	public override int CalculateDamageToApply(uint instigatorNID, int inDamage, bool isPlayerWeapon) {
		// customize damage to single hit
		inDamage = 1;
		GameInstance instance = GameDirector.GetInstance().mGameInstance;
		instance.mDamageTaken += inDamage;
		// apply shield damage
		if(mShield != null && mShield.ShieldTakeDamage(instigatorNID, inDamage, isPlayerWeapon)) {
			inDamage = 0;
		}
		// armor is left with damage
		else {
			instance.ResetPointsMultiplier();
			// switch back to primary weapon if currently in an upgrade weapon mode
			if(mActiveWeapon != null && mActiveWeapon.NWeaponType != WeaponSystem.WeaponType.WEAPON_TYPE_PRIMARY) {
				SwitchToWeaponType(WeaponSystem.WeaponType.WEAPON_TYPE_PRIMARY);
			}
		}
		return inDamage;
	}
	/**
	 * Get max player's armor HP
	 */
	public int ArmorMax() {
		return mDamageableTarget.TotalHitPoints;
	}
	/**
	 * Get current player's armor HP
	 */
	public int Armor() {
		return mDamageableTarget.HitPoints;
	}

	/////////////////////////////// CORE SYSTEM ACTIONS ////////////////////////
	/** hook up with damageableTarget child object */
	public override void Awake() {
		base.Awake();
		mPlayerState = PLAYERSTATE.PS_SLEEP;
		mDamageableTarget = CachedGameObject.GetComponentInChildren<DamagebleTarget>();
		
		// exile self out of battle arena on awake
		transform.position = new Vector3(-200, 10, -40);
			
		mVehicleMeshStartRotation = mVehicleMesh.transform.localRotation;
	}
	/**
	* Engage controller
	*/
	public virtual void Spawn(uint inParentID, NInventoryVehicleProfile vehicleProfile, Transform spawnPoint) {
		
		base.Spawn(inParentID);
		
		GameDirector Director = GameDirector.GetInstance();
		mVehicleProfile = vehicleProfile;
		mLastWeaponIndex = -1;
		mTiltAngle = 0;
		mTiltResetCountdown = 0;
		
		mPlayerState = PLAYERSTATE.PS_LIVE;
		if(mDamageableTarget) {
			int difficulty = Director.mGameInstance.Difficulty;
			// extra hp by difficulty, none in survival mode
			int addedHP = 0;
			// Survival forces difficulty 3 and no extra HP. Other modes give 4, 2 or 1 bonus HP
			// for difficulty 1, 2 or 3, and none for any other value.
			if(Director.mGameInstance.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_SURVIVAL) {
				difficulty = 3;
				addedHP = 0;
			}
			else if(difficulty == 1) {
				addedHP = 4;
			}
			else if(difficulty == 2) {
				addedHP = 2;
			}
			else if(difficulty == 3) {
				addedHP = 1;
			}
			// kick in hp points
			mDamageableTarget.Spawn(NID, this, addedHP);
			
			Director.NHUD.SetArmorVisible(true);
			Director.NHUD.SetArmor(Armor(), ArmorMax());
		}
		
		// button down grace period to allow player to acclimatize
		if(!mDamageableTarget.mInvulnerable) {
			ActivateInvulnerability(2.0f);
		}
		
		if(mDeathSmokeSystem != null) {
			mDeathSmokeSystem.Stop();
			mDeathSmokeSystem.Clear();
			mDeathSmokeSystem.gameObject.SetActive(false);
		}
		
		// Weapons and modules are built in campaign and survival modes.
		if(Director.mGameInstance.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_CAMPAIGN || 
		   Director.mGameInstance.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_SURVIVAL) {
			// setup weapon system
			SetupWeapons();
			// setup modules
			SetupModules();
		}
	}
	
	/**
	* Shut down controller system
	*/
	public override void Destroy() {
		// Only a spawned, not yet destroyed controller is torn down, so a repeat call does
		// nothing.
		if(IsDestroyed || !IsSpawned) {
			return;
		}
		
		Debug.Log("Player destroyed!!!");
		
		// stop any death smoke
		if(mDeathSmokeSystem != null) {
			mDeathSmokeSystem.Stop();
			mDeathSmokeSystem.Clear();
		}
		
		// turn off all vehicle modules
		if(mVehicleItems != null) {
			for(int i=0; i<mVehicleItems.Count; i++) {
				if(mVehicleItems[i].IsSpawned) {
					mVehicleItems[i].Destroy();
					UnityEngine.Object.Destroy(mVehicleItems[i].CachedGameObject);
				}
			}
		}
		// After teardown the weapon and module lists are null. Callers that index mWeapons
		// directly, such as pause, tilt and HasFiredRecently, must not run after Destroy.
		mVehicleItems = null;
		mShield = null;
		mAttractor = null;
		mEquippedShockwave = null;
		
		// turn off all vehicle weapons
		for(int i=0; i<mWeapons.Count; i++) {
			if(mWeapons[i].IsSpawned) {
				mWeapons[i].Destroy();
				UnityEngine.Object.Destroy(mWeapons[i].CachedGameObject);
			}
		}
		mWeapons = null;
		mActiveWeapon = null;
		
		// turn off damageable
		if(mDamageableTarget) {
			mDamageableTarget.Destroy();
		}
		
		// The broadcast fires at most once per transition into the destroyed state.
		if(mPlayerState != PLAYERSTATE.PS_DESTROYED) {
			mPlayerState = PLAYERSTATE.PS_DESTROYED;
			Messenger<uint>.Broadcast("Player Destroyed", NID);
		}
		base.Destroy();
	}
	/** Shutdown live activities */
	public override void Kill(bool bPlayDeathAnim) {
		// Kill does nothing if already killed, so the death count and smoke happen once per death.
		if (IsKilled) {
			return;
		}
        
        NAppProfile.GetInstance().ActivePlayerProfile.AddTotalDeaths(1);
		
        // play any death smoke
        if(mDeathSmokeSystem != null) {
            mDeathSmokeSystem.gameObject.SetActive(true);
			mDeathSmokeSystem.Play();
		}
		
		// kill all vehicle modules
		if(mVehicleItems != null) {
			for(int i=0; i<mVehicleItems.Count; i++) {
				if(mVehicleItems[i].IsSpawned) {
					mVehicleItems[i].Kill();
				}
			}
		}
		for(int i=0; i<mWeapons.Count; i++) {
			if(mWeapons[i].IsSpawned) {
				mWeapons[i].Kill();
			}
		}
		if(mDamageableTarget) {
			mDamageableTarget.Kill(bPlayDeathAnim);
		}
		
		// The killed message is sent only on the first transition into the killed state.
		if(mPlayerState != PLAYERSTATE.PS_KILLED) {
			mPlayerState = PLAYERSTATE.PS_KILLED;
			Messenger<uint>.Broadcast("Player Killed", NID);
		}
		
		base.Kill(bPlayDeathAnim);
	}
	/** Game sys refresh */
	public override bool Tick() {
		
		if(base.Tick()) {
		
			// tick the modules
			if(mVehicleItems != null) {
				for(int i=0; i<mVehicleItems.Count; i++) {
					if(mVehicleItems[i].IsSpawned) {
						mVehicleItems[i].Tick();
					}
				}
			}
			
			if(mPlayerAnimation == PLAYER_ANIMATIONS.PA_FLY_IN ||
			   mPlayerAnimation == PLAYER_ANIMATIONS.PA_FLY_OUT) {
				// animate vehicle
				if((transform.position - mAnimTargetPos).magnitude > 3) {
					transform.position = Vector3.Lerp(transform.position, mAnimTargetPos, Time.deltaTime * 1.5f);
				}
				else {
					mPlayerAnimation = PLAYER_ANIMATIONS.PA_NONE;
					GameDirector.GetInstance().NHUD.ShowStartingHUD();
				}
			}
			
			// accumulate seconds in one hp
			if(mDamageableTarget != null && mDamageableTarget.IsLive() && mDamageableTarget.HitPoints == 1) {
				if(mShield == null || !mShield.IsShieldActive) {
					// singleton that is reset in each GameInstance: in survival, can be started mid-way
					GameDirector.GetInstance().mGameInstance.mOneArmorTime += Time.deltaTime;
				}
			}
		}
		else {
			return false;
		}
		return true;
	}

	/**
	 * Vehicle weapon related actions
	 */
	/** switch current weapon system to a particular type */
	public void SwitchToWeaponType(WeaponSystem.WeaponType weaponType) {
	
		if(mWeapons == null) { 
			return;
		}
		// iterate and search for matching target weapon system name
		for(int i=0; i<mWeapons.Count; i++) {
			if(mWeapons[i].NWeaponType == weaponType) {
				SwitchToWeapon(mWeapons[i].WeaponName);
				break;
			}
		}
	}
	/** switch current weapon system to next in list */
	public void SwitchToNextWeapon() {
		if(mWeapons == null) {
			return;
		}
		int numWeapons = mWeapons.Count;
		// Searching starts one past the current weapon and wraps to 0. It checks each slot once
		// and picks the first with ammo. If none has ammo the weapon stays as it is.
		int potentialWeaponIndex = mActiveWeaponIndex;
		// wrap around for roll forward
		++potentialWeaponIndex;
		
		// iterate and find next WS
		for(int i=0; i<numWeapons; i++) {
			// iterate through each weapon system
			if(potentialWeaponIndex >= numWeapons) {
				potentialWeaponIndex = 0;
			}
			if(mWeapons[potentialWeaponIndex] != null && mWeapons[potentialWeaponIndex].HasAmmo()) {
				SwitchToWeapon(mWeapons[potentialWeaponIndex].WeaponName);
				break;
			}
			++potentialWeaponIndex;
		}
	}
	/** Switch active weapon to a weapon with given name */
	public void SwitchToWeapon(string weaponName) {
		
		// Re-selecting the active weapon is a no-op. Otherwise an unknown name leaves the current
		// weapon active.
		if(mActiveWeapon != null && mActiveWeapon.WeaponName == weaponName) {
			return;
		}
		// iterate and search for matching target weapon system name
		int targetWeaponIndex = -1;
		for(int i=0; i<mWeapons.Count; i++) {
			if(mWeapons[i].WeaponName == weaponName) {
				targetWeaponIndex = i;
				break;
			}
		}
		if(targetWeaponIndex >= 0) {
			
			// turn off old weapon
			if(mActiveWeapon != null && mActiveWeapon.IsSpawned && !mActiveWeapon.IsDestroyed) {
				mActiveWeapon.DisableSystem();
			}
			
			// remember last weapon
			if(mActiveWeapon != null && !mActiveWeapon.IsTertiaryWeapon()) {
				mLastWeaponIndex = mActiveWeaponIndex;
			}
			
			mActiveWeaponIndex = targetWeaponIndex;
			mActiveWeapon = mWeapons[mActiveWeaponIndex];
			
			// turn on new weapon
			mActiveWeapon.EnableSystem();
		}
	}
	/** Toggle shield state */
	public void SetShieldState(bool bEnable) {
	
		if(mShield != null) {
	
			if(bEnable) {
				// shield is down, raise shield
				NInventoryModuleProfile shieldModProfile = mVehicleProfile.GetEquippedModule(NInventoryManager.NITEM_MODULE_SHIELD);
			
				// active the shield only if it's equipped
				if(shieldModProfile != null) {
					mShield.Spawn(NID, this, shieldModProfile);
				}
			}
			// going down
			else {
				mShield.Kill();
			}
		}
	}
	public bool IsShieldUp {
		get { return mShield != null && mShield.IsSpawned; }
	}
	/** fire! */
	public void DoFire() {
		if(mActiveWeapon != null) {
			mActiveWeapon.Fire(FIRE_AIM_DIR, null, ProjectileAI.DAMAGE_AFFECTS.DA_ALIENS);
		}
	}
	
	public override void NotifyTakeDamage(uint instigatorNID, int inDamage, bool isPlayerWeapon, DamagebleTarget damageTarget) {
	
		GameDirector Director = GameDirector.GetInstance();
		
		Director.mGameInstance.ResetPointsMultiplier();
		
		// Feedback, the switch back to primary and 2 s invulnerability apply only if the ship
		// survives the hit. The armour HUD and base handling always run.
		if(damageTarget.HitPoints > 0) {
			
			if(mActiveWeapon != null && mActiveWeapon.NWeaponType != WeaponSystem.WeaponType.WEAPON_TYPE_PRIMARY) {
				SwitchToWeaponType(WeaponSystem.WeaponType.WEAPON_TYPE_PRIMARY);
			}
			// gain a bit of invurnerability after taking damage
			ActivateInvulnerability(2.0f);
			
			// shake camera
			Director.ShakeCamera(new Vector3(7,7,0), 1f);
			Director.NAudioManager.PlaySoundEffect(GameDirector.GetInstance().NAudioManager.mSoundVehicleArmorHit, 0.7f);
			
			// generate explosion
			NPool pool = NPool.GetInstance();
			NPoolGameObj obj = pool.GetFreeObject("Prefab/FX/PFExplosion", true);
			if(obj != null) {
				FXExplosion explObj = obj.CachedGameObject.GetComponent<FXExplosion>();
				Vector3 vPos = transform.position;
				// The explosion is placed at z = -30, in front of the ship.
				vPos.z = -30;
				explObj.Spawn(NID, vPos, 1);
			}
		}
		Director.NHUD.SetArmor(Armor(), ArmorMax());
		
		base.NotifyTakeDamage(instigatorNID, inDamage, isPlayerWeapon, damageTarget);
	}
	/**
	 * Vehicle invurnerability
	 */
	/* invulnerability activate */
	public override void ActivateInvulnerability(float time) {
		mInvulnerableCountdown = time;
		// A time of 0 or less sets the countdown but does not turn invulnerability on.
		if(mInvulnerableCountdown > 0.0f) {
			mDamageableTarget.mInvulnerable = true;
		}
	}
	public override void DeactivateInvulnerability() {
		mDamageableTarget.mInvulnerable = false;
	}
	public void MakePermanentInvulnerability() {
		mDamageableTarget.mInvulnerable = true;
	}
	public bool NotifyShieldAbsorbedDamage() {
		// for cool down
		ActivateInvulnerability(1.0f);
		return true;
	}

	/**
	 * Vehicle weapon system retrieval
	 */
	public WeaponSystem GetWeaponFromWeaponProfile(NInventoryWeaponProfile weaponProfile) {
	
		if(mWeapons == null) {
			return null;
		}
		// find by weapon name
		for(int i=0; i<mWeapons.Count; i++) {
			if(mWeapons[i].WeaponProfile.WeaponInfo.UniqueName == weaponProfile.WeaponInfo.UniqueName) {
				return mWeapons[i];
			}
		}
		return null;
	}
	
	public WeaponSystem AddWeaponFromWeaponProfile(NInventoryWeaponProfile weaponProfile, bool bSpawnIt) {
	
		if(mWeapons == null) {
			mWeapons = new List<WeaponSystem>();
		}
		
		// Weapons are unique by UniqueName. A duplicate add returns the existing instance and
		// instantiates nothing.
		WeaponSystem newWeaponSystem = GetWeaponFromWeaponProfile(weaponProfile);
		if(newWeaponSystem != null) {
			// already exists, return this
			Debug.LogWarning("Adding duplicate weapon system not allowed");
			return newWeaponSystem;
		}
		
		GameObject weaponPrefab = Resources.Load(weaponProfile.WeaponInfo.ResourcePath) as GameObject;
		if(weaponPrefab != null) {
			GameObject newInstance = Instantiate(weaponPrefab) as GameObject;
			newWeaponSystem = newInstance.GetComponent<WeaponSystem>();
			
			// add new weapon to controller's weapon list
			mWeapons.Add(newWeaponSystem);
			
			// attach new instance to the slot
			newWeaponSystem.transform.parent = mWeaponSlot;
			newWeaponSystem.transform.localPosition = Vector3.zero;
			newWeaponSystem.transform.localRotation = Quaternion.identity;
			newWeaponSystem.transform.localScale = Vector3.one;
			// spawn it
			if(bSpawnIt) {
				newWeaponSystem.Spawn(NID, this, weaponProfile);
				newWeaponSystem.DisableSystem();
			}
			else {
				// cannot spawn it because it was accessed too early. need to be
				// called outside of Awake()
			}
			
			return newWeaponSystem;
		}
		Debug.LogError("Weapon prefab is not found: " + weaponProfile.WeaponInfo.ResourcePath);
		return null;
	}
	
	/** Activate all equipped weapons */
	public void SetupWeapons() {
		if(mVehicleProfile == null) {
			Debug.LogError("No vehicle profile");
			return;
		}
		if(mWeaponSlot == null) {
			Debug.LogError("No weapon slot found!");
			return;
		}
		
		for(int i=0; i<mVehicleProfile.NumEquippedWeapons; i++) {
			// retrieve the right weapon profile and object
			NInventoryWeaponProfile weaponProfile = mVehicleProfile.GetEquippedWeaponAt(i+1);
			if(weaponProfile != null) {
				// turn on object
				WeaponSystem weaponSystem = GetWeaponFromWeaponProfile(weaponProfile);
				if(weaponSystem == null) {
					weaponSystem = AddWeaponFromWeaponProfile(weaponProfile, true);
				}
				
				if(weaponSystem != null) {
					weaponSystem.InitializeWeapon();
				
					// save tertiary weapon
					if(weaponSystem.IsTertiaryWeapon()) {
						mTertiaryWeapon = weaponSystem;
					}
                    else if(weaponSystem.IsSecondaryWeapon()) {
                        mSecondaryWeapon = weaponSystem;
                    }
				}
			}
		}
	}
	
	/** for vehicle selection */
	public void HideAllWeaponsForMenu() {
		if(mWeapons != null) {
			for(int i=0; i<mWeapons.Count; i++) {
				mWeapons[i].HideForMenu();
			}
		}
	}
	
	/** Setup all vehicle modules */
	protected void SetupModules() {
		if(mVehicleProfile == null) {
			Debug.LogError("No vehicle profile");
			return;
		}
		
		// refresh all modules just in case player choose to "uninstall" 
		// while shutting down
		mVehicleProfile.RefreshEquippedModules(NAppProfile.GetInstance().ActivePlayerProfile);
        mVehicleItems = new List<VehicleItem>();
        for(int i=0; i<mVehicleProfile.NumEquippedModules; i++) {
            NInventoryModuleProfile moduleProfile = mVehicleProfile.GetEquippedModuleAt(i+1);
            if(moduleProfile != null) {
                GameObject modulePrefab = Resources.Load(moduleProfile.ModuleInfo.ResourcePath) as GameObject;
                if(modulePrefab != null) {
                    GameObject newInstance = Instantiate(modulePrefab) as GameObject;
                    VehicleItem vehicleItem = newInstance.GetComponent<VehicleItem>();
                    mVehicleItems.Add(vehicleItem);
                    
                    vehicleItem.AttachToVehicle(mShieldTransform);
                    // engage the module
                    vehicleItem.Spawn(NID, this, moduleProfile);
                    
                    // also add to active list
                    if(vehicleItem.GetType() == typeof(ShieldItem)) {
                        if(mShield != null) {
                            Debug.LogWarning("Multiple shield objects found");
                        }
                        mShield = vehicleItem as ShieldItem;
                    }
                    else if(vehicleItem.GetType() == typeof(AttractorItem)) {
                        if(mAttractor != null) {
                            Debug.LogWarning("Multiple attractors found");
                        }
                        mAttractor = vehicleItem as AttractorItem;
                    }
                    else if(vehicleItem.GetType() == typeof(ShockwaveItem)) {
                        mEquippedShockwave = vehicleItem as ShockwaveItem;
                    }

                }
            }
        }
	}
	
	/**
	 * Update skin for vehicle body and all equipped weapons
	 */
	
	public virtual void SetSkin(NInventorySkinInfo newSkinInfo, NInventoryVehicleProfile vehicleProfile) { }
	public virtual void UpdateSkin() { }
	
	/**
	 * Quick visiblity state overall change for controller, weapons, attached items on vehicle.
	 */
	public void SetVisiblity(bool bBody, bool bWeapons, bool bItems) {
		
		CachedGameObject.SetActive(bBody);
		// Weapons are found from gameObject but items from CachedGameObject. Inactive children are
		// included so hidden parts can be shown again.
		WeaponSystem[] weaponSystem = gameObject.GetComponentsInChildren<WeaponSystem>(true);
		foreach(WeaponSystem ws in weaponSystem) {
			ws.CachedGameObject.SetActive(bWeapons);
		}
		VehicleItem[] vehicleItem = CachedGameObject.GetComponentsInChildren<VehicleItem>(true);
		foreach(VehicleItem vi in vehicleItem) {
			vi.CachedGameObject.SetActive(bItems);
		}
	}
	
	
	/**
	 * Global System Pause
	 */
	public override void PauseEverything() {
		
		// super call
		base.PauseEverything();
		
		// pause all weapons
		for(int i=0; i<mWeapons.Count; i++) {
			mWeapons[i].PauseEverything();
		}
	}
	public override void UnpauseEverything() {
		// unpause all weapons
		for(int i=0; i<mWeapons.Count; i++) {
			mWeapons[i].UnpauseEverything();
		}
		
		// super call
		base.UnpauseEverything();
	}
	

	public DamagebleTarget GetDamageableTarget() {
		return mDamageableTarget;
	}
	/**
	 * Special stunting options
	 */
	public virtual void OnPrimaryFire(bool bPressed) { }
	public void OnShockwave() {
		
		// A blast needs a charge and a free pooled effect. The charge and tallies drop only if a
		// shockwave module is equipped in the profile.
		if(mEquippedShockwave != null && mEquippedShockwave.Count > 0) {
			NPool pool = NPool.GetInstance();
			NPoolGameObj obj = pool.GetFreeObject(mEquippedShockwave.EffectPrefabName, true);
			if(obj != null) {
                ScreenblastAI sbObj = obj.CachedGameObject.GetComponent<ScreenblastAI>();
				sbObj.Spawn(NID, transform.position,
				            mEquippedShockwave.Damage,
				            0.0f, mEquippedShockwave.LifeTime);
                
                NInventoryModuleProfile moduleProfile = mVehicleProfile.GetEquippedModule(NInventoryManager.NITEM_MODULE_SHOCKWAVE);
                if(moduleProfile != null) {
                    moduleProfile.DecrementValue();
                    
                    mEquippedShockwave.UpdateCount(mEquippedShockwave.Count - 1);
                    
                    // tally up
                    NPlayerProfile playerProfile = NAppProfile.GetInstance().ActivePlayerProfile;
                    playerProfile.AddShockwavesUsed(1);
                    
                    GameDirector.GetInstance().mGameInstance.mShockwavesUsed++;
                }
			}
		}
	}
	public bool HasFiredRecently {
		// Only the first weapon in the list is checked, and only while its object is active.
		get { return mWeapons.Count > 0 && mWeapons[0].CachedGameObject.activeSelf && mWeapons[0].HasFiredRecently; }
	}
	/**
	 * Animate controller vehicle in/out
	 */
	public virtual void DoFlyIn() { }
	public virtual void DoFlyOut() {	}
	public void WarnPlayer() {
		// brief time dilation for effect
		GameDirector game = GameDirector.GetInstance();
		// slow motion
		game.SetGameTimeScale(game.GameTimeCurrent, 0.2f, 0.05f);
	}
	/**
	 * Weapon upgrade handling
	 */
	public void NotifySecondaryWeaponPickup(float val) {
		// Assumes an active weapon exists. The pickup switches to the secondary only if that is
		// not already active.
		if(mActiveWeapon.NWeaponType != WeaponSystem.WeaponType.WEAPON_TYPE_SECONDARY) {
	        SwitchToWeaponType(WeaponSystem.WeaponType.WEAPON_TYPE_SECONDARY);
		}
    }
    public void NotifyTertiaryWeaponPickup(float val) {
		if(mActiveWeapon.NWeaponType != WeaponSystem.WeaponType.WEAPON_TYPE_TERTIARY) {
	        SwitchToWeaponType(WeaponSystem.WeaponType.WEAPON_TYPE_TERTIARY);
		}
	}
	/**
	 * Shield upgrade handling
	 */
	public void AddShieldPickup(float val) {
		if(mShield != null) {
			// Each shield pickup adds a fixed 25 whatever its value. It does nothing if no shield
			// is equipped.
			mShield.AddShield(25);
        }
	}
	/**
	 * Multiplier upgrade handling
	 */
	public void AddMultiplierPickup(float val) {
		GameDirector.GetInstance().mGameInstance.IncrementPointsMultiplier((int)val);
	}
	/**
	 * Shock wave upgrade handling
	 */
	public void AddShockwavePickup() {
		NInventoryModuleProfile moduleProfile = mVehicleProfile.GetEquippedModule(NInventoryManager.NITEM_MODULE_SHOCKWAVE);
		if(moduleProfile != null) {
			if(mEquippedShockwave != null) {
				// Pickups raise the charge count by one, up to the module's MaxValue, and are
				// ignored beyond that.
				if(mEquippedShockwave.Count < moduleProfile.ModuleInfo.MaxValue) {
					mEquippedShockwave.UpdateCount(mEquippedShockwave.Count + 1);
				}
			}
		}
	}
	/**
	 * Notify controller to switch from current weapon to next in list
	 */
	public void NotifyWeaponAmmoOut() {
		// go back to last highest level weapon
		if(mLastWeaponIndex >= 0 && 
				mLastWeaponIndex < mWeapons.Count &&
				mWeapons[mLastWeaponIndex].HasAmmo())
		{
			SwitchToWeapon(mWeapons[mLastWeaponIndex].WeaponName);
		}
		else {
			SwitchToNextWeapon();
		}
	}
	
	/**
	 * For NController update
	 */
	protected void ProcessInput() {
		
		GameDirector Director = GameDirector.GetInstance();
		
		// stop processing any touches if game session is over
		if(Director.IsGameEnded) {
			return;
		}
		
		bool bDisableWeaponNoTouch = true;
		if(mInputControlAllowed) {
			// tilt and the HUD pads steer when the options select them; touches then only fire
			SteerFromInputType();
			if(Input.touchCount > 0) {
				// check for movement area (X + 10 from controller)
				Vector3 checkPoint = transform.position;
				checkPoint.x += 10;
				Vector3 screenPt = Camera.main.WorldToScreenPoint(checkPoint);
				// initialize checker indexes
				int touchMoveIdx = -1;
				int touchFireIdx = -1;
				for(int i=0; i<Input.touchCount; i++) {
					// get the touch
					Touch touch = Input.GetTouch(i);
					// must be a valid touch
					if(!Director.IsTouchValid(touch.position)) {
						continue;
					}
					// check for move
					if(touchMoveIdx == -1 && touch.position.x <= screenPt.x) {
						// cache this and try to use this as the single movement touch index
						// only if one hasn't been found before
						touchMoveIdx = i;
						continue;
					}
					// check for second
					if(touchFireIdx == -1) {
						touchFireIdx = i;
					}
				}
				// With both a move touch and a fire touch, the fire touch shoots as RIGHT. With
				// only a move touch, that same touch steers and shoots as LEFT.
				if(touchMoveIdx != -1) {
					// do movement
					CalculateTouchMovement(Input.GetTouch(touchMoveIdx));
					// proceed to firing
					if(mActiveWeapon != null) {
						// the second touch is used for shooting
						if(touchFireIdx != -1) {
							Touch touch = Input.GetTouch(touchFireIdx);
							bDisableWeaponNoTouch = !mActiveWeapon.ProcessTouch(touch.position, touch.phase, ProjectileAI.DAMAGE_AFFECTS.DA_ALIENS,
							                                                    NTOUCHTYPE.NTOUCHTYPE_RIGHT);
						}
						else {
							Touch touch = Input.GetTouch(touchMoveIdx);
							bDisableWeaponNoTouch = !mActiveWeapon.ProcessTouch(touch.position, touch.phase, ProjectileAI.DAMAGE_AFFECTS.DA_ALIENS,
							 	NTOUCHTYPE.NTOUCHTYPE_LEFT);
						}
					}
				}
				else if(touchFireIdx != -1) {
					// single touch outside the movement area both moves and fires
					CalculateTouchMovement(Input.GetTouch(touchFireIdx));
					if(mActiveWeapon != null) {
						Touch touch = Input.GetTouch(touchFireIdx);
						bDisableWeaponNoTouch = !mActiveWeapon.ProcessTouch(touch.position, touch.phase, ProjectileAI.DAMAGE_AFFECTS.DA_ALIENS,
						 	NTOUCHTYPE.NTOUCHTYPE_LEFT);
					}
				}
			}
			// mark inactive movements
			if(Input.touchCount == 0) {
				// Canceled means no mouse button state this frame. Only a non-Canceled phase
				// reaches the weapon. Up is tested before held and held before down, so the
				// release frame reports Ended.
				TouchPhase mousePhaseState = TouchPhase.Canceled;
				float hAxis = Input.GetAxis("Vertical");
				float vAxis = Input.GetAxis("Horizontal");
				if(Input.GetMouseButtonUp(0)) {
					mousePhaseState = TouchPhase.Ended;
				}
				else if(Input.GetMouseButton(0)) {
					mousePhaseState = TouchPhase.Stationary;
				}
				else if(Input.GetMouseButtonDown(0)) {
					mousePhaseState = TouchPhase.Began;
				}

				// SHOCKWAVE KEY
				if(Input.GetKeyDown(KeyCode.Space)) {
					OnShockwave();
				}

				// "mouse" movements
				float xThrust = vAxis != 0 ? vAxis * 100.0f * Time.deltaTime : 0;
				float yThrust = hAxis != 0 ? hAxis * 150.0f * Time.deltaTime : 0;
				MoveShip(xThrust, yThrust);
				// "mouse" clicks
				if(mousePhaseState != TouchPhase.Canceled) {
					bDisableWeaponNoTouch = false;
					if(mActiveWeapon != null && Director.IsTouchValid(Input.mousePosition)) {
						bDisableWeaponNoTouch = !mActiveWeapon.ProcessTouch(Input.mousePosition, mousePhaseState, 
						  		ProjectileAI.DAMAGE_AFFECTS.DA_ALIENS, NTOUCHTYPE.NTOUCHTYPE_RIGHT);
					}
				}
			}
		}
		// Stays true when input is blocked or nothing was pressed, so the weapon always gets a
		// no-touch update in those cases and can stop firing.
		if(bDisableWeaponNoTouch && mActiveWeapon != null) {
			mActiveWeapon.ProcessNoTouch(ProjectileAI.DAMAGE_AFFECTS.DA_ALIENS);
		}
	}
	
	/**
	 * Movement handling
	 */
	protected void CalculateTouchMovement(Touch touch) {
		
		// finger drags steer only when the options select touch steering
		if(NAppProfile.GetInstance().InputType != NAppProfile.STEERING_INPUT_TYPE.INPUT_TOUCH) {
			return;
		}
		
		// Touch deltas are divided by screen size, so a swipe of the same fraction of the screen
		// gives the same thrust on any resolution.
		float xDist = touch.deltaPosition.x / Screen.width;
		float yDist = touch.deltaPosition.y / Screen.height;
		
		// Sensitivity is floored at 0.05 so a zero or negative profile setting still lets the ship
		// move.
		float sensitivity = Mathf.Max(NAppProfile.GetInstance().InputTouchSensitivity, 0.05f);
		// Move ship
		if(touch.deltaTime > 0) {
			// Calibration rescales the finger delta from touch frame time to game frame time. With
			// a game delta of 0.02 s and a touch delta of 0.04 s, thrust is halved. A zero touch
			// deltaTime skips movement and so avoids a divide by zero.
			float calibration = GameDirector.GameDeltaTime / touch.deltaTime;
			float xThrust = (xDist * sensitivity) * GameDirector.TOUCH_SENSITIVITY_MAGIC * calibration;
			float yThrust = (yDist * sensitivity) * GameDirector.TOUCH_SENSITIVITY_MAGIC * calibration;
			MoveShip(xThrust, yThrust);
		}
	}
	/**
	 * Tilt and d-pad steering
	 */
	protected void SteerFromInputType() {
		NAppProfile profile = NAppProfile.GetInstance();
		float dt = Time.deltaTime;
		if(profile.InputType == NAppProfile.STEERING_INPUT_TYPE.INPUT_TILT) {
			// the director keeps the calibrated, smoothed forward tilt; full tilt at the default
			// sensitivity 0.5 climbs 150 a second, as the vertical key does
			MoveShip(0, GameDirector.mInputAccelerationZ * profile.InputTiltSensitivity * 300.0f * dt);
		}
		else if(profile.InputType == NAppProfile.STEERING_INPUT_TYPE.INPUT_DPAD) {
			// the pads' offsets steer at the speeds of the direction keys
			HUDManager hud = GameDirector.GetInstance().NHUD;
			if(hud.mDPad != null && hud.mDPad.IsPressed) {
				MoveShip(hud.mDPad.OffsetDir.x * 100.0f * dt, hud.mDPad.OffsetDir.y * 150.0f * dt);
			}
			if(hud.mButtonInput != null && hud.mButtonInput.IsPressed) {
				MoveShip(0, hud.mButtonInput.OffsetDir.y * 150.0f * dt);
			}
		}
	}
	protected void MoveShip(float xThrust, float yThrust) {
		// move ship!
		Vector3 pos = transform.position;

		pos.x = Mathf.Clamp(pos.x + xThrust, mMinWorldWidth, mMaxWorldWidth);
		pos.y = Mathf.Clamp(pos.y + yThrust, mMinWorldHeight, mMaxWorldHeight);
		transform.position = pos;
		// constant refreshing and accumulate overall tilt angle
		float tilt = xThrust - yThrust;
		if(tilt != 0) {
			mTiltResetCountdown = 0.05f;
			// The tilt angle grows by 5 per second in the thrust direction. It takes about 0.2 s
			// of steady input to reach the clamp at 1.
			mTiltAngle += Mathf.Sign(tilt) * Time.deltaTime * 5;
			// limit to -1..1 up and down
			mTiltAngle = Mathf.Clamp(mTiltAngle, -1.0f, 1.0f);
			TiltShip();
		}
	}
	protected void TiltShip() {
		if(mVehicleMesh != null) {
			// left,right tilt
			float tiltMag = mTiltAngleMax;
			if(mTiltAngle >= 0) {
				// the right side of the vehicle is left handed (-1), so realign
				tiltMag *= -1;
			}
			
			// tilt x.y.z axis in left or right dir
			Quaternion tilt = Quaternion.AngleAxis(tiltMag, new Vector3(-1, 0, -0.2f));
			// The tilt is applied on top of the mesh rotation saved in Awake. The slerp fraction
			// is |mTiltAngle|, so 0.5 gives half of mTiltAngleMax.
			mVehicleMesh.transform.localRotation =
				mVehicleMeshStartRotation * 
					Quaternion.Slerp(Quaternion.identity, tilt, Mathf.Abs(mTiltAngle));
			
			// fixup the weapon slots
			for(int i=0; i<mWeapons.Count; i++) {
				mWeapons[i].PostTiltFixup();
			}
		}
	}
	
	/**
	 * State transitions methods
	 */
	public bool IsControllerAlive() {
		return mPlayerState == PLAYERSTATE.PS_LIVE;
	}
	public bool IsControllerKilled() {
		return mPlayerState == PLAYERSTATE.PS_KILLED;
	}
    public bool IsControllerDestroyed() {
        return mPlayerState == PLAYERSTATE.PS_DESTROYED;
    }
    public WeaponSystem GetTertiaryWeapon() {
        return mTertiaryWeapon;
    }
    public WeaponSystem GetSecondaryWeapon() {
        return mSecondaryWeapon;
    }
    public float GetAverageWeaponUpgradeLevel() {
        int sum = 0;
        int weaponsCount = mWeapons.Count;
        for(int i = 0; i < weaponsCount; i++) {
            sum += mWeapons[i].WeaponProfile.CurrentValue;
        }
        // The upgrade average is a float division, so it is not truncated. With no weapons it
        // returns 0/0, which is NaN.
        return sum / ((float)weaponsCount);
    }
    public bool IsShieldEquipped() {
        return mShield != null;
    }
}

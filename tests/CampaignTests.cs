/*
 * Runs whole campaign stages frame by frame. StageScene registers the start, menu and loading
 * scenes and builds every prefab the stage loads by path. It then loads the stage scene, whose
 * builder wires cameras, managers, HUD, jet and game director under an inactive root and activates
 * it in one step. Each test creates a StageScene from a list of waves and may Equip a vehicle and
 * weapons in the player profile. It then advances frames and sends touches until a state is
 * reached, with every wait loop bounded by a frame count. Assertions read the director, the game
 * instance counters, the HUD widgets and the saved stage result.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// A campaign stage as its scene holds it (run straight from the editor, without the loading
/// scene): the director and its managers, the HUD with its intro and menus, the player's jet in
/// the scene, and the prefabs the stage loads through Resources.
/// </summary>
public class StageScene
{
	/// <summary>
	/// These are the resource paths of the enemies and of the energy pickup; tests use them to list
	/// waves and to check pools.
	/// </summary>
	public const string Alien = "Prefab/Aliens/PFScreemer", Gunner = "Prefab/Aliens/PFGunner", Boss = "Prefab/Aliens/PFBoss", Energy = "Prefab/Items/PFPickupEnergySmall";
	public GameDirector Director;
	public HUDManager HUD;
	public EventDirector Events;
	public ItemManager Items;
	public CinematicIntro Intro;
	public NMenu EndGame;

	public static GameObject Go(string name, GameObject parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		return go;
	}

	public static T Add<T>(GameObject go, Action<T> set = null) where T : Component
	{
		T c = go.AddComponent<T>();
		if (set != null) set(c);
		return c;
	}

	/// <summary>A prefab: built out of the scene and registered under its path; an active one wakes its clones.</summary>
	public static GameObject Prefab(string path, Action<GameObject> build, bool active = true)
	{
		// The object is named after the last path segment, so "Prefab/Aliens/PFScreemer" becomes
		// PFScreemer.
		GameObject go = Go(path.Substring(path.LastIndexOf('/') + 1));
		// The object is built inactive so its components do not wake on the template before their
		// fields are set. The final SetActive decides whether the template, and therefore its
		// clones, start active.
		go.SetActive(false);
		build(go);
		StandInPlayer.RegisterResource(path, go);
		go.SetActive(active);
		return go;
	}

	/// <summary>A clip library: each clip (name:frames, default 3) runs once at 30 fps, its last frame the event frame.</summary>
	public static tk2dSpriteAnimation Lib(params string[] clips)
	{
		// Each entry is "name" or "name:count": "SA_Attack:5" gives five frames with the event on
		// index 4, and "ExplosionSmall" gives three. With Once wrap at the default 30 fps, a
		// three-frame clip shows steps 0 to 2 and completes at step 3, about 0.1 s after it
		// starts.
		tk2dSpriteAnimation lib = new tk2dSpriteAnimation();
		lib.clips = Array.ConvertAll(clips, c =>
		{
			string[] p = c.Split(':');
			int n = p.Length > 1 ? int.Parse(p[1]) : 3;
			tk2dSpriteAnimationClip clip = new tk2dSpriteAnimationClip { name = p[0], wrapMode = tk2dSpriteAnimationClip.WrapMode.Once, frames = new tk2dSpriteAnimationFrame[n] };
			for (int i = 0; i < n; i++) clip.frames[i] = new tk2dSpriteAnimationFrame { triggerEvent = i == n - 1 };
			return clip;
		});
		return lib;
	}

	public static tk2dAnimatedSprite Anim(GameObject go, params string[] clips) { return Add<tk2dAnimatedSprite>(go, s => s.anim = Lib(clips)); }

	public static BoxCollider Box(GameObject go, float size, bool trigger = true)
	{
		return Add<BoxCollider>(go, b => { b.size = Vector3.one * size; b.isTrigger = trigger; });
	}

	/// <summary>A damageable part with a trigger box: the tag says whose target it is.</summary>
	public static DamagebleTarget Target(GameObject parent, string tag, int hp, int points = 0, float size = 10f)
	{
		// Callers use PlayerTarget for the player's vehicles and EnemyTarget for aliens.
		GameObject go = Go("Target", parent);
		go.tag = tag;
		Box(go, size);
		// The death animation is looked up by path, so the explosion prefab must be registered
		// before any target dies.
		return Add<DamagebleTarget>(go, t => { t.mInitialHitpoints = hp; t.mKillPoints = points; t.mDeathAnimPF = "Prefab/FX/PFExplosion"; });
	}

	static void Pickup(string path, Pickup.PICKUP_TYPES type, float value)
	{
		Prefab(path, go =>
		{
			// Both ammo sprite names are in the collection, so a pickup can show either one; each
			// is 4 by 4.
			tk2dSprite sprite = Add<tk2dSprite>(go, s => s.Collection = new tk2dSpriteCollectionData { spriteNames = new[] { "AmmoMissile", "AmmoLaser" }, spriteSizes = new[] { new Vector2(4, 4), new Vector2(4, 4) } });
			Collider box = Box(go, 8f);
			Add<Pickup>(go, p => { p.mPickupType = type; p.mGeneralValue = value; p.mSprite = sprite; p.mCollider = box; });
		});
	}

	static void Prefabs()
	{
		Prefab("Prefab/Global/PFNAppProfile", go => Add<NAppProfile>(go));
		Prefab("Prefab/Misc/PFAdsManager", go => Add<NAdManager>(go), false);
		Prefab("Prefab/Audio/PFAudioInstance", go => Add<AudioInstance>(go));
		foreach (string fx in new[] { "Prefab/FX/PFExplosion", "Prefab/FX/PFPulseExplosion" })
			Prefab(fx, go => { Anim(go, "ExplosionSmall"); Add<FXExplosion>(go); });
		Prefab("Prefab/HUD/PFReticule", go => Add<Reticule>(go));
		Prefab("Prefab/Weapons/PFScreenBlast", go => Add<ScreenblastAI>(go));
		foreach (string item in new[] { "SHOCKWAVE", "MULTIPLIER", "WEAPON_SECONDARY", "WEAPON_TERTIARY", "SHIELD", "ENERGY_SMALL" })
		{
			// Turns the enum suffix into the path segment: "WEAPON_SECONDARY" becomes
			// "WeaponSecondary" and "ENERGY_SMALL" becomes "EnergySmall", which matches the Energy
			// path.
			string name = string.Concat(Array.ConvertAll(item.Split('_'), w => w[0] + w.Substring(1).ToLower()));
			// The same suffix, prefixed with "PICKUP_", is parsed back into the pickup type. The
			// small energy pickup carries 25 and every other pickup carries 1.
			Pickup("Prefab/Items/PFPickup" + name, (Pickup.PICKUP_TYPES)Enum.Parse(typeof(Pickup.PICKUP_TYPES), "PICKUP_" + item), item == "ENERGY_SMALL" ? 25 : 1);
		}
		Prefab("Prefab/Weapons/PFPulse", go => { Box(go, 4f); Add<PulseAI>(go); });
		Prefab("Prefab/Vehicles/Jet/Weapons/PFJetWeaponPulseCannon", go =>
		{
			GameObject body = Go("LaserBody", go);
			body.transform.localRotation = Quaternion.Euler(0, 0, 180);
			Add<WeaponPulseCannon>(go, w =>
			{
				w.mAnimatedFlareLeft = Go("FlareLeft", go);
				w.mAnimatedFlareRight = Go("FlareRight", go);
				w.mLaserBodyTransform = body.transform;
				// Projectiles are referenced by path, which is why PFPulse is registered above
				// this weapon.
				w.mProjectilePrefab = "Prefab/Weapons/PFPulse";
				w.mMaxProjectilePoolCount = 4;
				w.mFireTimer = 0.1f; w.mSpeed = 300; w.mLifeTime = 1f;
			});
		});
		Prefab("Prefab/Weapons/PFMissile", go =>
		{
			Add<MeshRenderer>(Go("Mesh", go));
			Box(go, 4f);
			Add<MissileAI>(go, m => { m.mRotationSpeed = 10; m.mWobbleTimer = 0.5f; m.mExplosionAnimation = "Prefab/FX/PFExplosion"; });
		});
		Prefab("Prefab/Vehicles/Jet/Weapons/PFJetWeaponAutoMissile", go => Add<WeaponAutoMissile>(go, w =>
		{
			w.mMaxTargetRange = 250; w.mFireTimer = 0.5f; w.mSpeed = 150; w.mLifeTime = 3f; w.mMaxProjectilePoolCount = 2; w.mPickupSprite = "AmmoMissile";
		}));
		Prefab("Prefab/Vehicles/Jet/Weapons/PFJetWeaponLaser", go =>
		{
			GameObject body = Go("LaserBody", go);
			Add<LaserBody>(body);
			GameObject beam = Go("Beam", body);
			beam.transform.localPosition = new Vector3(-120, 0, 0);
			Add<BoxCollider>(beam, b => { b.size = new Vector3(240, 6, 20); b.isTrigger = true; });
			Add<LaserBeamAI>(beam);
			Add<WeaponLaser>(go, w => { w.mBeamTransform = beam.transform; w.mBeamTimeOn = 1f; w.mBeamTimeOff = 0.2f; w.mFireTimer = 0.5f; w.mPickupSprite = "AmmoLaser"; });
		});
		// The heli: its weapon slot turned so that the weapons' down points ahead.
		Prefab("Prefab/Vehicles/Heli/PFHeli", go =>
		{
			GameObject slot = Go("WeaponSlot", go);
			slot.transform.localRotation = Quaternion.Euler(0, 0, 90);
			Target(go, "PlayerTarget", 2, 0, 8f);
			Add<HeliController>(go, h => { h.mVehicleMesh = Go("Mesh", go); h.mWeaponSlot = slot.transform; h.mShieldTransform = go.transform; h.mDeathTimer = 1f; h.mMinWorldWidth = -130; h.mMaxWorldWidth = 130; h.mMinWorldHeight = -80; h.mMaxWorldHeight = 90; });
		});
		Prefab("Prefab/Vehicles/Heli/Weapons/PFHeliMiniGun", go => Add<HeliMiniGun>(go, w => { w.mGunTransform = go.transform; w.mProjectilePrefab = "Prefab/Weapons/PFPulse"; w.mMaxProjectilePoolCount = 4; w.mFireTimer = 0.1f; w.mSpeed = 300; w.mLifeTime = 1f; }));
		Prefab("Prefab/Weapons/PFHeliRocket", go => { Box(go, 30f); Add<RocketGeneralAI>(go, r => { r.mRotationRate = 5; r.mExplosionAnimation = "Prefab/FX/PFExplosion"; }); });
		Prefab("Prefab/Vehicles/Heli/Weapons/PFHeliRocketLauncher", go => Add<HeliRocketLauncher>(go, w => { w.mProjectilePrefab = "Prefab/Weapons/PFHeliRocket"; w.mMaxProjectilePoolCount = 2; w.mFireTimer = 0.5f; w.mSpeed = 150; w.mLifeTime = 2f; }));
		Prefab("Prefab/Vehicles/Heli/Weapons/PFHeliFlameThrower", go =>
		{
			GameObject flame = Go("Flame", go);
			Box(flame, 1f);
			Add<HeliFlameThrower>(go, w => { w.mParticleSystem = Add<ParticleSystem>(go); w.mFlameCollider = Add<HeliFlameCollider>(flame); });
		});
		// An alien that flies left across the screen; its part drops an item on every kill.
		Prefab(Alien, go =>
		{
			AIMover mover = Mover(go, AIMover.MoveType.MOVE_DIRECTION, Vector3.left, 20);
			DamagebleTarget t = Target(go, "EnemyTarget", 10, 100);
			t.mDropItem = true; t.mDropItemChance = 1f; t.mDropItemMaxValue = 10f;
			Add<AIController>(go, a => { a.mAIMover = mover; a.mDeathTimer = 0.5f; });
		});
		// An alien that stops ahead of the player and shoots at it.
		Prefab("Prefab/Weapons/PFAlienPulse", go => { Box(go, 4f); Add<PulseAI>(go); });
		Prefab(Gunner, go =>
		{
			AIMover mover = Mover(go, AIMover.MoveType.MOVE_TO_LOCATION, new Vector3(60, 0, 0), 40);
			Target(go, "EnemyTarget", 10, 100);
			GameObject gun = Go("Gun", go);
			tk2dAnimatedSprite anim = Anim(gun, "SA_Idle", "SA_Attack");
			// The gun aims at the player by itself and fires an alien pulse every second, each
			// dealing 1 damage; its clips come from Lib.
			Add<WeaponGeneralProjectile>(gun, w => { w.mAttackAnim = anim; w.mAutoTarget = true; w.mFireTimer = 1f; w.mDamage = 1; w.mSpeed = 120; w.mLifeTime = 2f; w.mProjectilePrefab = "Prefab/Weapons/PFAlienPulse"; });
			Add<AIController>(go, a => { a.mAIMover = mover; a.mDeathTimer = 0.5f; });
		});
		Prefab(Boss, go =>
		{
			AIMover mover = Mover(go, AIMover.MoveType.MOVE_TO_LOCATION, new Vector3(60, 0, 0), 40);
			// The boss has six times the alien's hit points and a larger box; its 1000 kill points
			// become the whole score in ABossTakesCappedDamage.
			Target(go, "EnemyTarget", 60, 1000, 30f);
			Add<AIBossController>(go, a => { a.mAIMover = mover; a.mDeathTimer = 0.5f; a.mHUDName = "Big Boss"; });
		});
	}

	public static AIMover Mover(GameObject go, AIMover.MoveType type, Vector3 v, float speed)
	{
		// Each mover gets a single move step with acceleration 100 that ends by staying, so
		// finishing the move never removes the enemy.
		return Add<AIMover>(go, m => m.mMoveInfos.Add(new AIMover.AIMoveInfo { moveType = type, mVector = v, moveMaxSpeed = speed, moveAcceleration = 100, endBehaviour = AIMover.MoveEnd.MOVE_STAY_FOREVER }));
	}

	/// <summary>The stage's waves, one event each in order (a boss wave is a boss event), each waited for.</summary>
	public StageScene(params (string enemy, int count)[] waves)
	{
		tk2dAnimatedSprite.g_paused = false;	// as a new run has it, whatever a paused test left
		StandInPlayer.SetPlatform(RuntimePlatform.WindowsEditor);
		StandInPlayer.RegisterScene("P9_Start", null);
		StandInPlayer.RegisterScene("P9_NMenu", null);
		StandInPlayer.RegisterScene(LevelLoadManager.LoadingLevelScene, null);
		// Prefabs are registered before the stage loads, because the stage builder and the
		// managers it wakes resolve them by path.
		Prefabs();
		// Registering the builder under the scene name lets LoadLevel create the stage; one 1/30 s
		// frame follows.
		StandInPlayer.RegisterScene("P9_Stage1", () => Build(waves));
		Application.LoadLevel("P9_Stage1");
		StandInPlayer.Frame(1.0f / 30.0f);
	}

	/// <summary>As the hangar leaves the profile: the vehicle bought (with its default skin) and flown, the weapons bought into its free slots.</summary>
	public void Equip(string vehicle, params string[] weapons)
	{
		NPlayerProfile profile = NAppProfile.GetInstance().ActivePlayerProfile;
		NInventoryManager shop = NInventoryManager.GetInstance();
		// A vehicle that is already in the inventory is neither bought again nor made active; only
		// the weapons are added for it.
		if (profile.GetItemFromInventory(vehicle) == null)
		{
			NInventoryVehicleProfile v = (NInventoryVehicleProfile)shop.CreateInventoryItemProfile(vehicle);
			// The skin comes from the vehicle's own default skin name and is equipped before the
			// vehicle is set active.
			NInventorySkinProfile skin = (NInventorySkinProfile)shop.CreateInventoryItemProfile(v.VehicleInfo.DefaultSkinName);
			profile.AddItemToInventory(v);
			profile.AddItemToInventory(skin);
			v.EquipSkin(skin);
			profile.SetActiveVehicleProfile(vehicle);
		}
		foreach (string weapon in weapons)
		{
			NInventoryWeaponProfile w = (NInventoryWeaponProfile)shop.CreateInventoryItemProfile(weapon);
			profile.AddItemToInventory(w);
			// Each weapon goes into whichever empty slot the active vehicle reports at that
			// moment.
			profile.ActiveVehicleProfile.EquipWeaponAt(profile.ActiveVehicleProfile.GetEmptyWeaponSlot(), w);
		}
	}

	void Build((string enemy, int count)[] waves)
	{
		GameObject scene = Go("Stage");
		// The root stays inactive while everything is wired, so no manager wakes before its
		// references are set; activating it at the end wakes them all together.
		scene.SetActive(false);
		GameObject cam = Go("Main Camera", scene);
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 0, -300);
		// A culling mask of 1 means this camera renders only layer 0; the UI camera below renders
		// only the NGUI layer.
		Add<Camera>(cam, c => { c.orthographic = true; c.orthographicSize = 100; c.cullingMask = 1; });
		GameObject uiCam = Go("UICamera", scene);
		uiCam.layer = LayerMask.NameToLayer("NGUILayer");
		uiCam.transform.position = new Vector3(0, 0, -10);
		Camera ui = Add<Camera>(uiCam, c => { c.orthographic = true; c.orthographicSize = 1; c.cullingMask = 1 << uiCam.layer; });

		Add<NPool>(Go("NPool", scene));
		Add<NLevelData>(Go("LevelData", scene), d => { d.LevelName = "Stage 1"; d.LevelWidthMin = -150; d.LevelWidthMax = 150; });
		Add<AudioManager>(Go("PFAudioManager", scene));
		GameObject spawnPoint = Go("SpawnPoint", scene);
		// Enemies spawn at x 100 on the enemy depth, 180 units to the right of the player spawn.
		spawnPoint.transform.position = new Vector3(100, 0, GameDirector.ENEMY_Z);
		Add<WaveManager>(Go("WaveManager", scene), w =>
		{
			w.mSpawnPoints.Add(Add<NSpawnPoint>(spawnPoint));
			for (int i = 0; i < waves.Length; i++)
			{
				// Each wave pre-creates exactly as many enemies as its maximum, so the pool covers
				// the whole wave.
				w.mPrefabPreinstances.Add(new WaveManager.PrefabPreinstance { resType = waves[i].enemy, numInstances = waves[i].count });
				w.mWaves.Add(new WaveManager.WaveInfo { waveIndex = i, enemyType = waves[i].enemy, maxEnemies = waves[i].count, spawnRate = 1f, moveSpeedScale = 1f, mSpawnPoint = 1 });
			}
		});
		Add<AIDirector>(Go("AIDirector", scene), a => a.mSpawnPoints.Add(spawnPoint.GetComponent<NSpawnPoint>()));
		Events = Add<EventDirector>(Go("EventDirector", scene), e =>
		{
			e.mDebugSimpleWave = false;
			// Each event waits for its wave to complete and then 5 s before the next one. A wave
			// of the Boss prefab becomes a boss event.
			for (int i = 0; i < waves.Length; i++)
				e.mEvents.Add(new EventDirector.EventWaveInfo { mWaveID = i, mWaitUntilWaveComplete = true, mNextWaveWaitTime = 5f, mEventType = waves[i].enemy == Boss ? EventDirector.EventType.EWT_BOSS : EventDirector.EventType.EWT_NORMAL });
		});
		// Kills drop energy (roll 5); the other pickups (roll 50) come only when asked for.
		Items = Add<ItemManager>(Go("PFItemManager", scene), m =>
		{
			foreach (var p in new[] { (global::Pickup.PICKUP_TYPES.PICKUP_ENERGY_SMALL, Energy, 5), (global::Pickup.PICKUP_TYPES.PICKUP_MULTIPLIER, "Prefab/Items/PFPickupMultiplier", 50),
				(global::Pickup.PICKUP_TYPES.PICKUP_WEAPON_SECONDARY, "Prefab/Items/PFPickupWeaponSecondary", 50), (global::Pickup.PICKUP_TYPES.PICKUP_WEAPON_TERTIARY, "Prefab/Items/PFPickupWeaponTertiary", 50) })
				m.mPickUpInfos.Add(new ItemManager.PickUpInfo { mPickupType = p.Item1, mPickUpName = p.Item2, mEnabled = true, mRollValue = p.Item3, mRollChance = 100, mNumPool = 1 });
		});
		BuildHUD(scene, ui);
		BuildJet(scene);

		GameObject spawn = Go("PlayerSpawn", scene);
		spawn.transform.position = new Vector3(-80, 0, GameDirector.PLAYER_Z);
		GameObject gd = Go("GameDirector", scene);
		GameInstance instance = Add<GameInstance>(gd);
		// The director and its game instance share one object, and the director is also given the
		// UI camera.
		Director = Add<GameDirector>(gd, d => { d.mGameInstance = instance; d.mPlayerSpawnPoint = spawn.transform; d.mNGUICamera = ui; });
		scene.SetActive(true);
	}

	void BuildHUD(GameObject scene, Camera ui)
	{
		GameObject hud = Go("HUDManager", scene);
		// The HUD is placed on the UI camera's layer so that only that camera draws it.
		hud.layer = ui.gameObject.layer;
		GameObject introGo = Go("CinematicIntro", hud);
		Intro = Add<CinematicIntro>(introGo, c =>
		{
			c.mBarTop = Add<UITiledSprite>(Go("BarTop", introGo));
			c.mBarBottom = Add<UITiledSprite>(Go("BarBottom", introGo));
			c.mStageName = Add<UILabel>(Go("StageName", introGo));
			c.mBarFadeTime = 0.5f; c.mNameFadeTime = 1f; c.mBarTopStart = 80; c.mBarBottomStart = -80;
		});
		GameObject menuRoot = Go("MenuRoot", hud);
		NMenu root = Add<NMenu>(menuRoot, m => m.mMenuName = "HUDRoot");
		foreach (string name in new[] { "NMenuPause", "NMenuEndGame", "NMenuEndCampaign" })
		{
			NMenu child = Add<NMenu>(Go(name, menuRoot), m => m.mMenuName = name);
			root.mChildMenus.Add(child);
			// The end-game menu is kept so tests can check that it opens when a stage ends.
			if (name == "NMenuEndGame") EndGame = child;
		}
		GameObject touch = Go("TouchTarget", hud);
		touch.layer = hud.layer;
		HUDTouchTarget touchTarget = Add<HUDTouchTarget>(touch, t => { t.mUISpriteCircle = Add<UISprite>(Go("Circle", touch)); t.mUISpriteArrows = Add<UISprite>(Go("Arrows", touch)); });
		GameObject popup = Go("AchievementPopup", hud);
		Add<Animation>(popup);
		NAchievementPopup achievements = Add<NAchievementPopup>(popup, p => p.mNameLabel = Add<UILabel>(Go("Name", popup)));
		HUD = Add<HUDManager>(hud, h =>
		{
			h.mCinematicIntro = Intro;
			h.mMenuRoot = root;
			h.mHUDTouchTarget = touchTarget;
			h.mAchievementPopup = achievements;
			h.mReticulePrefab = "Prefab/HUD/PFReticule";
			h.mNumPoolReticules = 1;
			// every label, panel and slider the HUD shows, each an object of its own
			foreach (FieldInfo f in typeof(HUDManager).GetFields())
				if (f.FieldType == typeof(UILabel)) f.SetValue(h, Add<UILabel>(Go(f.Name, hud)));
				else if (f.FieldType == typeof(GameObject)) f.SetValue(h, Go(f.Name, hud));
				else if (f.FieldType == typeof(NUISliderAnimate)) { GameObject go = Go(f.Name, hud); f.SetValue(h, Add<NUISliderAnimate>(go, n => n.mSlider = Add<UISlider>(go))); }
			// The warning sprite is a UISprite field, a type the reflection loop does not fill, so
			// it is set here on its own nested object.
			h.mWarningSprite = Add<UISprite>(Go("WarningSprite", Go("Warning", hud)));
			// This relies on the reflection loop above having already filled mArmorParent, which
			// is a GameObject field. The armour and weapon arrays are filled up to whatever length
			// HUDManager gives them.
			for (int i = 0; i < h.mArmorBlocks.Length; i++) h.mArmorBlocks[i] = Add<UISprite>(Go("Armor" + i, h.mArmorParent));
			for (int i = 0; i < h.mWeaponInfos.Length; i++)
			{
				GameObject w = Go("Weapon" + i, hud);
				// Each weapon entry gets its own object and icon sprite; tests read the sprite
				// name, such as AmmoMGun.
				h.mWeaponInfos[i] = new HUDManager.HUDWeaponInfo { mGameObject = w, mIconSprite = Add<UISprite>(w) };
			}
		});
	}

	void BuildJet(GameObject scene)
	{
		GameObject jet = Go("PFJetPlayer", scene);
		GameObject mesh = Go("Mesh", jet);
		GameObject slot = Go("WeaponSlot", jet);
		// The jet's target has 2 hit points, and StageRunsFromIntroThroughStartingToPlay expects 6
		// armour once difficulty 1 adds its 4.
		Target(jet, "PlayerTarget", 2, 0, 8f);
		Add<JetAttackController>(jet, j =>
		{
			j.mVehicleMesh = mesh; j.mWeaponSlot = slot.transform; j.mShieldTransform = jet.transform;
			j.mJetTrailSmoke = Add<ParticleSystem>(Go("Trail", jet));
			j.mMinWorldWidth = -130; j.mMaxWorldWidth = 130; j.mMinWorldHeight = -80; j.mMaxWorldHeight = 90;
			j.mTiltAngleMax = 30; j.mDeathTimer = 1f;
			j.mDeathSpiralFallSpeedMax = new Vector3(20, -60, 0); j.mDeathSpiralFallAcceleration = new Vector3(10, -40, 0);
		});
	}
}

public class CampaignTests : GameTest
{
	static void Hold(Vector2 at)
	{
		// Sends one began touch for finger 0 at the given screen point; the tests send it at (800,
		// 320).
		Input.SetTouches(new Touch { fingerId = 0, position = at, phase = TouchPhase.Began, deltaTime = 1.0f / 30.0f });
	}

	static NStageDifficultyProfile StageResult()
	{
		// Reads the result saved for the current stage at the active difficulty.
		return NAppProfile.GetInstance().ActivePlayerProfile.GetCurrentStagePlayerProfile().GetActiveDifficultyProfile();
	}

	[Fact]
	public void StageRunsFromIntroThroughStartingToPlay()
	{
		StageScene s = new StageScene((StageScene.Alien, 1));
		Frames(1);
		Assert.Equal(GameDirector.GAMESTATE.GS_INTRO_PLAY, s.Director.GameState);
		Assert.Equal("Stage 1", s.Intro.mStageName.text);
		Assert.True(s.Intro.gameObject.activeSelf);
		while (s.Director.GameState == GameDirector.GAMESTATE.GS_INTRO_PLAY) Frames(1);
		Assert.Equal(GameDirector.GAMESTATE.GS_STARTING, s.Director.GameState);
		Assert.False(s.Intro.gameObject.activeSelf);
		Frames(30);
		Assert.Equal(GameDirector.GAMESTATE.GS_PLAYING, s.Director.GameState);
		Assert.False(s.HUD.mUIPauseButton.activeSelf);
		// the managers started with play; the item manager pooled its pickups
		foreach (string m in new[] { "AIDirector", "WaveManager", "PFItemManager", "HUDManager", "PFAudioManager" })
			Assert.True(GameObject.Find(m).GetComponent<NManager>().Initialized);
		// The energy entry's pool size of 1 gives exactly one pooled energy pickup.
		Assert.Equal(1, NPool.GetInstance().GetNumberOfPoolObjects(StageScene.Energy));
		Frames(60);
		// the jet has flown in: the HUD shows, and difficulty 1 gives 4 armour on top of the jet's 2
		Assert.True(s.HUD.mUIPauseButton.activeSelf && s.HUD.mArmorParent.activeSelf && s.HUD.mWeaponInfos[0].mGameObject.activeSelf);
		Assert.Equal(6, s.Director.Player.Armor());
		Assert.Equal("AmmoMGun", s.HUD.mWeaponInfos[0].mIconSprite.spriteName);
	}

	[Fact]
	public void PrimaryFireKillsScoresDropsAPickupAndTheLastWaveWins()
	{
		StageScene s = new StageScene((StageScene.Alien, 1));
		Frames(100);
		Hold(new Vector2(800, 320));
		// The loop stops as soon as the game leaves GS_PLAYING, allowing at most 400 frames for
		// the single alien to be shot.
		for (int i = 0; i < 400 && s.Director.GameState == GameDirector.GAMESTATE.GS_PLAYING; i++) Frames(1);
		GameInstance game = s.Director.mGameInstance;
		Assert.Equal(GameDirector.GAMESTATE.GS_ENDED, s.Director.GameState);
		Assert.True(s.Director.IsVictory);
		Assert.Equal(1, game.Kills);
		Assert.Equal(100, game.Score);
		Assert.Equal("100", s.HUD.mUILabelScore.text);
		// The 25 credits equal the value given to the small energy pickup.
		Assert.Equal(25, game.Credits);
		Assert.Equal("25", s.HUD.mUILabelCredits.text);
		Assert.True(s.EndGame.IsMenuOpened || s.EndGame.IsMenuOpening);
		// the stage is completed with the kill score and the difficulty 1 bonus, gold for every kill
		Assert.Equal(NStageDifficultyProfile.StageStatus.STAGE_STATUS_COMPLETED, StageResult().mStageStatus);
		// 10100 is the alien's 100 kill points plus a 10000 bonus.
		Assert.Equal(10100, StageResult().HighScore);
		Assert.Equal(NStageDifficultyProfile.StageRating.SR_Gold, StageResult().mRating);
	}

	[Fact]
	public void SecondaryAndTertiaryWeaponsSwitchKillAndAHitGoesBackToPrimary()
	{
		StageScene s = new StageScene((StageScene.Alien, 2));
		s.Equip(NInventoryManager.NITEM_VEHICLE_JET, NInventoryManager.NITEM_WEAPON_JET_MISSILE, NInventoryManager.NITEM_WEAPON_JET_LASER);
		Frames(100);
		PlayerController jet = s.Director.Player;
		GameInstance game = s.Director.mGameInstance;
		Assert.Equal(WeaponSystem.WeaponType.WEAPON_TYPE_PRIMARY, jet.ActiveWeapon.NWeaponType);
		s.HUD.OnWeaponButtonSecondary();
		Assert.Equal(WeaponSystem.WeaponType.WEAPON_TYPE_SECONDARY, jet.ActiveWeapon.NWeaponType);
		// Only the HUD entry of the selected weapon is visible.
		Assert.True(s.HUD.mWeaponInfos[1].mVisible && !s.HUD.mWeaponInfos[0].mVisible);
		for (int i = 0; i < 300 && game.Kills < 1; i++) Frames(1);
		Assert.Equal(1, game.Kills);
		Assert.True(game.mMissileDamage > 0);
		s.HUD.OnWeaponButtonTertiary();
		Assert.Equal(WeaponSystem.WeaponType.WEAPON_TYPE_TERTIARY, jet.ActiveWeapon.NWeaponType);
		Hold(new Vector2(800, 320));
		for (int i = 0; i < 300 && game.Kills < 2; i++) Frames(1);
		Assert.Equal(2, game.Kills);
		Assert.True(game.mLaserDamage > 0);
		// any hit costs one armour and the upgrade weapon
		jet.GetDamageableTarget().TakeDamage(0, 50, false, 1);
		Assert.Equal(5, jet.Armor());
		Assert.Equal(WeaponSystem.WeaponType.WEAPON_TYPE_PRIMARY, jet.ActiveWeapon.NWeaponType);
	}

	[Fact]
	public void AnEnemyWhoseLifetimeEndsUnshotIsNoKill()
	{
		StageScene s = new StageScene((StageScene.Alien, 1));
		// A one-second lifetime on the only wave lets the alien leave unshot; the loop waits until
		// it has spawned.
		GameObject.Find("WaveManager").GetComponent<WaveManager>().mWaves[0].liveTime = 1f;
		for (int i = 0; i < 400 && UnityEngine.Object.FindObjectsOfType(typeof(AIController)).Length == 0; i++) Frames(1);
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(AIController)));
		// Sixty frames after it appears the alien is gone, and it does not count as a kill.
		Frames(60);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(AIController)));
		Assert.Equal(0, s.Director.mGameInstance.Kills);
	}

	[Theory]
	[InlineData(Pickup.PICKUP_TYPES.PICKUP_MULTIPLIER, "2")]
	[InlineData(Pickup.PICKUP_TYPES.PICKUP_WEAPON_SECONDARY, "SECONDARY")]
	public void APickupTouchedFliesToTheHudAndApplies(Pickup.PICKUP_TYPES type, string result)
	{
		StageScene s = new StageScene((StageScene.Alien, 1));
		s.Equip(NInventoryManager.NITEM_VEHICLE_JET, NInventoryManager.NITEM_WEAPON_JET_MISSILE, NInventoryManager.NITEM_WEAPON_JET_LASER);
		Frames(150);
		// The pickup is created on the player, so it is touched at once; the loop allows up to 60
		// frames for it to fly off and deactivate.
		Pickup p = s.Items.CreatePickup(type, s.Director.Player.transform.position, 10);
		for (int i = 0; i < 60 && p.gameObject.activeSelf; i++) Frames(1);
		Assert.False(p.gameObject.activeSelf);
		// The weapon type name is cut after its 12-character "WEAPON_TYPE_" prefix, so
		// WEAPON_TYPE_SECONDARY leaves SECONDARY. The multiplier is read instead as "2" in its
		// label.
		Assert.Equal(result, type == Pickup.PICKUP_TYPES.PICKUP_MULTIPLIER ? s.HUD.mUILabelPointsMultiplier.text : s.Director.Player.ActiveWeapon.NWeaponType.ToString().Substring(12));
	}

	[Fact]
	public void ABossTakesCappedDamage()
	{
		StageScene s = new StageScene((StageScene.Boss, 1));
		Frames(100);
		Hold(new Vector2(800, 320));
		UnityEngine.Object[] bosses = new UnityEngine.Object[0];
		// Polls once per frame, up to 300 frames, until a boss exists, then takes the damageable
		// part it carries.
		for (int i = 0; i < 300 && bosses.Length == 0; i++) { Frames(1); bosses = UnityEngine.Object.FindObjectsOfType(typeof(AIBossController)); }
		DamagebleTarget part = ((AIBossController)bosses[0]).GetComponentInChildren<DamagebleTarget>();
		Assert.Equal("Big Boss", s.HUD.mBossHPLabel.text);
		Assert.True(s.Events.HasBossRoundStarted);
		Assert.Equal(0, s.Director.mGameInstance.mCheckpointID);
		// a pulse does 5, but a boss takes at most 5% of its 60
		for (int i = 0; i < 300 && part.HitPoints == 60; i++) Frames(1);
		// 5% of 60 is 3, so the first pulse leaves 57 hit points instead of 55.
		Assert.Equal(57, part.HitPoints);
		for (int i = 0; i < 600 && !s.Director.IsGameEnded; i++) Frames(1);
		Assert.Equal(1, s.Director.mGameInstance.mBossesKilled);
		// The score of 1000 is the boss's kill points alone, since no other enemy was in the
		// stage.
		Assert.Equal(1000, s.Director.mGameInstance.Score);
		Assert.True(s.Director.IsVictory);
	}

	[Fact]
	public void ThePlayersDeathEndsTheStageInDefeat()
	{
		StageScene s = new StageScene((StageScene.Gunner, 1));
		Frames(100);
		// No touch is sent in this test; the loop waits up to 1200 frames for the gunner's shots
		// to end the stage.
		for (int i = 0; i < 1200 && !s.Director.IsGameEnded; i++) Frames(1);
		Assert.Equal(GameDirector.GAMESTATE.GS_ENDED, s.Director.GameState);
		Assert.False(s.Director.IsVictory);
		Assert.True(s.Director.Player.IsControllerDestroyed());
		Assert.False(s.HUD.mArmorBlocks[0].gameObject.activeSelf);
		Assert.True(s.EndGame.IsMenuOpened || s.EndGame.IsMenuOpening);
		Assert.Equal(1, NAppProfile.GetInstance().ActivePlayerProfile.TotalDeaths);
		Assert.NotEqual(NStageDifficultyProfile.StageStatus.STAGE_STATUS_COMPLETED, StageResult().mStageStatus);
	}

	[Fact]
	public void TheHeliFromTheProfileFiresItsGunFlamesAndRocketsInTurn()
	{
		StageScene s = new StageScene((StageScene.Alien, 4));
		s.Equip(NInventoryManager.NITEM_VEHICLE_HELI, NInventoryManager.NITEM_WEAPON_HELI_MINIGUN, NInventoryManager.NITEM_WEAPON_HELI_ROCKET_LAUNCHER, NInventoryManager.NITEM_WEAPON_HELI_FLAME_THROWER);
		Frames(100);
		Assert.IsType<HeliController>(s.Director.Player);
		Assert.Equal("AmmoMiniGun", s.HUD.mWeaponInfos[0].mIconSprite.spriteName);
		Hold(new Vector2(800, 320));
		GameInstance game = s.Director.mGameInstance;
		// the gun's first kill switches to the flame thrower, the flame's first damage to the rockets
		for (int i = 0; i < 1200 && game.mRocketDamage == 0; i++)
		{
			// After the first kill, tertiary is pressed every frame until the flame thrower deals
			// damage. From then on secondary is pressed every frame, and the loop ends at the
			// first rocket damage.
			if (game.Kills > 0 && game.mFlamethrowerDamage == 0) s.HUD.OnWeaponButtonTertiary();
			if (game.mFlamethrowerDamage > 0) s.HUD.OnWeaponButtonSecondary();
			Frames(1);
		}
		Assert.True(game.Kills > 0 && game.mFlamethrowerDamage > 0 && game.mRocketDamage > 0);
		// The rockets were selected last, so the active weapon ends as the secondary one.
		Assert.Equal(WeaponSystem.WeaponType.WEAPON_TYPE_SECONDARY, s.Director.Player.ActiveWeapon.NWeaponType);
	}
}

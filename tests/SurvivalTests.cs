/*
 * Builds stage scenes in code and plays survival and training runs on them. Obj keeps every root
 * object inactive in sRoots until BuildStage has wired all references and turns them on. Prefab
 * registers each asset with StandInPlayer under its Resources path. BuildStage sets the requested
 * stage in the profile and wakes the GameDirector last. SurvivalTests steps 1/30 s frames until a
 * condition holds or a frame cap is reached, then checks waves, score, saved profile data and
 * training steps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static SurvivalScene;

/// <summary>
/// Builds the objects a stage scene holds: the director and its managers, the HUD and its widgets,
/// the player's jet and the prefabs they load through Resources.
/// </summary>
public static class SurvivalScene
{
	/// <summary>
	/// Holds the root objects that are waiting to be activated; BuildStage clears it at the start
	/// of each build.
	/// </summary>
	static readonly List<GameObject> sRoots = new List<GameObject>();

	public static GameObject Obj(string name, GameObject parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		else { go.SetActive(false); sRoots.Add(go); }
		return go;
	}

	public static T Add<T>(GameObject go, Action<T> set = null) where T : Component
	{
		// set runs straight after AddComponent, while the object is still inactive under a parked
		// root, so its fields are filled before the component wakes.
		T c = go.AddComponent<T>();
		if (set != null) set(c);
		return c;
	}

	public static T Widget<T>(GameObject parent, string name) where T : Component { return Add<T>(Obj(name, parent)); }

	/// <summary>An asset under path, active as prefabs are saved, built by the caller.</summary>
	public static void Prefab(string path, Action<GameObject> build)
	{
		// The object takes the last path segment as its name: "Prefab/HUD/PFReticule" gives
		// "PFReticule". With no slash, LastIndexOf returns -1 and the whole path is used.
		GameObject go = Obj(path.Substring(path.LastIndexOf('/') + 1));
		// Prefabs are activated here rather than by BuildStage, so they are taken out of the root
		// list.
		sRoots.Remove(go);
		build(go);
		StandInPlayer.RegisterResource(path, go);
		go.SetActive(true);
	}

	/// <summary>An enemy: an AIController (with the mover, if given) and one damageable part on the touch layer.</summary>
	public static void Enemy(string path, int hp, int points, int ram, AIMover.AIMoveInfo move = null, float drop = 0)
	{
		Prefab(path, go =>
		{
			// Without move info, the controller gets a null mover.
			AIMover mover = move == null ? null : Add<AIMover>(go, m => m.mMoveInfos.Add(move));
			Add<AIController>(go, c => { c.mAIMover = mover; c.mDeathTimer = 0.1f; c.mHealthDifficultyLevels = new int[3]; });
			GameObject part = Obj("Target", go);
			part.tag = "EnemyTarget";
			part.layer = LayerMask.NameToLayer("TouchTarget");
			Add<BoxCollider>(part, b => { b.isTrigger = true; b.size = new Vector3(10, 10, 10); });
			Add<DamagebleTarget>(part, d => { d.mInitialHitpoints = hp; d.mKillPoints = points; d.mCollisionDamage = ram; d.mDeathAnimPF = string.Empty; d.mDropItemChance = drop; d.mDropItemMaxValue = 1; });
		});
	}

	/// <summary>
	/// The scene of the given stage, woken as the loader leaves it: the profile asks for the stage,
	/// then the director and its managers wake. extra adds the stage's own objects.
	/// </summary>
	public static GameDirector BuildStage(NStageProfile.NStageIndex stage, int playerHP, Action extra)
	{
		// Drops roots left from an earlier build, so only this scene's objects are activated
		// below.
		sRoots.Clear();
		StandInPlayer.SetPlatform(RuntimePlatform.WindowsEditor);
		Prefab("Prefab/Global/PFNAppProfile", go => Add<NAppProfile>(go));
		Prefab("Prefab/Misc/PFAdsManager", go => Add<NAdManager>(go));
		Prefab("Prefab/Audio/PFAudioInstance", go => Add<AudioInstance>(go));
		// The pickup and blast paths all use the same bare NPoolGameObj shape.
		foreach (string p in new[] { "Items/PFPickupShockwave", "Items/PFPickupMultiplier", "Items/PFPickupWeaponTertiary", "Items/PFPickupWeaponSecondary", "Weapons/PFScreenBlast", "Items/PFPickupShield" })
			Prefab("Prefab/" + p, go => Add<NPoolGameObj>(go));
		foreach (string p in new[] { "Prefab/FX/PFPulseExplosion", "Prefab/FX/PFExplosion" })
			Prefab(p, go => { Add<tk2dAnimatedSprite>(go); Add<FXExplosion>(go); });
		Prefab("Prefab/HUD/PFReticule", go => Add<Reticule>(go));
		Prefab("Prefab/Weapons/PFPulse", go => { Add<BoxCollider>(go, b => { b.isTrigger = true; b.size = new Vector3(4, 4, 40); }); Add<PulseAI>(go); });
		Prefab("Prefab/Vehicles/Jet/Weapons/PFJetWeaponPulseCannon", go =>
		{
			GameObject barrel = Obj("Barrel", go);
			barrel.transform.localRotation = Quaternion.AngleAxis(180f, Vector3.up);
			Add<WeaponPulseCannon>(go, w =>
			{
				w.mAnimatedFlareLeft = Obj("FlareL", go); w.mAnimatedFlareRight = Obj("FlareR", go);
				w.mLaserBodyTransform = barrel.transform;
				w.mProjectilePrefab = "Prefab/Weapons/PFPulse"; w.mMaxProjectilePoolCount = 4;
				w.mFireTimer = 0.1f; w.mSpeed = 300; w.mLifeTime = 1f;
			});
		});
		Prefab("Prefab/Vehicles/Jet/PFJetPlayer", go =>
		{
			GameObject body = Obj("Body", go);
			body.tag = "PlayerTarget";
			Add<BoxCollider>(body, b => { b.isTrigger = true; b.size = new Vector3(10, 10, 10); });
			// playerHP is the jet's hitpoints; the survival tests pass 2 or 6 and the training
			// stage passes 2.
			Add<DamagebleTarget>(body, d => { d.mInitialHitpoints = playerHP; d.mCollisionDamage = 100; d.mDeathAnimPF = string.Empty; });
			Add<JetAttackController>(go, j =>
			{
				j.mVehicleMesh = Obj("Mesh", go);
				j.mWeaponSlot = Obj("WeaponSlot", go).transform;
				j.mShieldTransform = Obj("ShieldSlot", go).transform;
				j.mJetTrailSmoke = Add<ParticleSystem>(Obj("Smoke", go));
				j.mMinWorldWidth = -100; j.mMaxWorldWidth = 100; j.mMinWorldHeight = -60; j.mMaxWorldHeight = 60;
				j.mTiltAngleMax = 20; j.mDeathTimer = 0.5f;
			});
		});

		GameObject cam = Obj("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 0, -200);
		// This is the NGUILayer bit: the main camera culls it out and the UI camera draws only it.
		int ui = 1 << LayerMask.NameToLayer("NGUILayer");
		Add<Camera>(cam, c => { c.orthographic = true; c.orthographicSize = 80; c.cullingMask = ~ui; });
		// The UI camera draws the HUD a unit a pixel, the screen's middle at the origin.
		GameObject uiCam = Obj("UICamera");
		Camera uiCamera = Add<Camera>(uiCam, c => { c.orthographic = true; c.orthographicSize = 320; c.cullingMask = ui; });
		Add<UICamera>(uiCam);
		Add<NLevelData>(Obj("LevelData"), l => { l.LevelName = "Stage"; l.LevelWidthMin = -140; l.LevelWidthMax = 140; });
		Add<AudioManager>(Obj("PFAudioManager"));
		Add<NPool>(Obj("NPool"));
		Add<NControllerManager>(Obj("ControllerManager"));
		GameObject spawn = Obj("PlayerSpawn");
		// The jet spawns at x -60. Survival puts its spawn points at the same spot, which is why
		// its enemies meet the jet.
		spawn.transform.position = new Vector3(-60, 0, GameDirector.PLAYER_Z);
		BuildHUD();
		// extra runs while the roots are still parked, so the stage's own objects wake together
		// with the rest.
		extra();

		GameInstance instance = Add<GameInstance>(Obj("GameInstance"));
		// All roots wake here, in the order they were created, after every reference has been
		// assigned.
		foreach (GameObject go in sRoots.ToArray()) go.SetActive(true);
		// As the loader does before the stage wakes: the stage asked for becomes the current one.
		NAppProfile.InitializeNAppProfile(true);
		NAppProfile.GetInstance().SetNextStageNameDifficulty(stage, 1);
		// The difficulty of 1 set here is the slot the survival test later reads back with
		// GetStageDifficulty(1).
		NAppProfile.GetInstance().LevelLoadCallbackToClearNextStageInfo();
		GameObject gd = Obj("GameDirector");
		GameDirector director = Add<GameDirector>(gd, d => { d.mGameInstance = instance; d.mPlayerSpawnPoint = spawn.transform; d.mNGUICamera = uiCamera; d.mGameStartTime = 0.1f; });
		// The director is activated on its own after the loop, so it wakes last, with its game
		// instance, spawn point and UI camera already assigned.
		gd.SetActive(true);
		return director;
	}

	static void BuildHUD()
	{
		GameObject hud = Obj("HUDManager");
		Add<HUDManager>(hud, h =>
		{
			h.mReticulePrefab = "Prefab/HUD/PFReticule";
			h.mNumPoolReticules = 2;
			h.mUILabelScore = Widget<UILabel>(hud, "Score");
			h.mUILabelCredits = Widget<UILabel>(hud, "Credits");
			h.mUILabelFPS = Widget<UILabel>(hud, "FPS");
			h.mBossHPLabel = Widget<UILabel>(hud, "BossLabel");
			h.mCheckpointLabel = Widget<UILabel>(hud, "Checkpoint");
			h.mUISliderBossHP = Widget<NUISliderAnimate>(hud, "BossHP");
			h.mUIPauseButton = Obj("Pause", hud); h.mUIEJIcon = Obj("EJIcon", hud); h.mBossHPPanel = Obj("BossPanel", hud);
			h.mSliderParent = Obj("ShieldSlider", hud); h.mArmorParent = Obj("Armor", hud); h.mUIShockwaveButton = Obj("Shockwave", hud);
			h.mReticulePanel = Obj("Reticules", hud);
			h.mMultiplierGO = Obj("Multiplier", hud);
			h.mUILabelPointsMultiplier = Widget<UILabel>(h.mMultiplierGO, "MultiplierLabel");
			h.mWarningSprite = Widget<UISprite>(Obj("Warning", hud), "WarningSprite");
			for (int i = 0; i < 3; i++)
			{
				GameObject w = Obj("Weapon" + i, hud);
				// mWeaponInfos and mArmorBlocks are indexed directly, so they must already be
				// sized by HUDManager; only their slots are filled here.
				h.mWeaponInfos[i] = new HUDManager.HUDWeaponInfo { mGameObject = w, mIconSprite = Widget<UISprite>(w, "Icon") };
			}
			for (int i = 0; i < h.mArmorBlocks.Length; i++) h.mArmorBlocks[i] = Widget<UISprite>(h.mArmorParent, "Block" + i);
			GameObject intro = Obj("Intro", hud);
			h.mCinematicIntro = Add<CinematicIntro>(intro, c =>
			{
				c.mBarTop = Widget<UITiledSprite>(intro, "Top"); c.mBarBottom = Widget<UITiledSprite>(intro, "Bottom");
				c.mStageName = Widget<UILabel>(intro, "Name");
				c.mBarFadeTime = 0.1f; c.mNameFadeTime = 0.1f;
			});
			GameObject popup = Obj("Popup", hud);
			Add<Animation>(popup);
			h.mAchievementPopup = Add<NAchievementPopup>(popup, p => p.mNameLabel = Widget<UILabel>(popup, "Name"));
			GameObject root = Obj("MenuRoot", hud);
			// The menu root holds a single child, NMenuEndGame, which the survival test expects to
			// be opening when the game ends.
			h.mMenuRoot = Add<NMenu>(root, m => m.mChildMenus.Add(Add<NMenu>(Obj("NMenuEndGame", root), e => e.mMenuName = "NMenuEndGame")));
			GameObject target = Obj("TouchTarget", hud);
			// Placing the touch target on NGUILayer puts it under the UI camera's culling mask.
			target.layer = LayerMask.NameToLayer("NGUILayer");
			h.mHUDTouchTarget = Add<HUDTouchTarget>(target, t => { t.mUISpriteCircle = Widget<UISprite>(target, "Circle"); t.mUISpriteArrows = Widget<UISprite>(target, "Arrows"); });
			// The steering pads at the left, the fire and weapon buttons beside them.
			GameObject pad = Obj("DPad", hud), buttons = Obj("UpDown", hud);
			pad.transform.position = new Vector3(-380, -220, 0);
			buttons.transform.position = new Vector3(-380, 100, 0);
			h.mDPad = Add<DPadLogic>(pad, d => { d.mInner = Obj("Knob", pad); d.mMaxRadius = 60; });
			h.mButtonInput = Add<ButtonInputLogic>(buttons, b =>
			{
				b.mInner = Obj("Knob", buttons); b.mMaxRadius = 60;
				b.mInnerUp = Widget<UISprite>(buttons, "Up"); b.mInnerDown = Widget<UISprite>(buttons, "Down");
			});
			// Fire and the three weapon buttons all message the HUD object: OnFireButton, then
			// OnWeaponButtonPrimary, OnWeaponButtonSecondary and OnWeaponButtonTertiary.
			Add<NButtonMessage>(Obj("Fire", hud), f => { f.mTarget = hud; f.mPressFunction = "OnFireButton"; });
			foreach (string w in new[] { "Primary", "Secondary", "Tertiary" })
				Add<UIButtonMessage>(Obj("WeaponButton" + w, hud), b => { b.target = hud; b.functionName = "OnWeaponButton" + w; });
		});
	}
}

public class SurvivalTests : GameTest
{
	const string Light = "Prefab/Aliens/PFLight", Later = "Prefab/Aliens/PFLater", Medium = "Prefab/Aliens/PFMedium";

	static SurvivalManager.EnemyType Kind(string prefab, int minRound)
	{
		// Every kind spawns 2 to 4 enemies at rates from 0.2 to 0.4; kinds differ only in prefab
		// and in the first round they may appear.
		return new SurvivalManager.EnemyType { mPrefab = prefab, mMinRound = minRound, mMinSpawnCount = 2, mMaxSpawnCount = 4, mMinSpawnRate = 0.2f, mMaxSpawnRate = 0.4f, mStartMoveSpeed = 1 };
	}

	/// <summary>The survival stage: enemies come out where the jet flies, so each one rams it.</summary>
	static GameDirector SurvivalStage(int playerHP, float roundTime)
	{
		return BuildStage(NStageProfile.NStageIndex.NSTAGE6, playerHP, () =>
		{
			// All three enemy kinds have 10 hitpoints, 50 kill points and 1 collision damage.
			foreach (string p in new[] { Light, Later, Medium }) Enemy(p, 10, 50, 1);
			GameObject go = Obj("SurvivalManager");
			Add<SurvivalManager>(go, s =>
			{
				s.mStartingRound = 1; s.mRoundTime = roundTime; s.mStartWaitTime = 0.5f;
				s.mLightEnemies.Add(Kind(Light, 1));
				// Later is only allowed from round 3, which
				// LaterRoundsBringInTheEnemiesTheyWaitFor checks by its pool count.
				s.mLightEnemies.Add(Kind(Later, 3));
				s.mMediumEnemies.Add(Kind(Medium, 1));
				// All six spawn points sit on the jet's spawn at x -60 and PLAYER_Z, so spawned
				// enemies come out on the jet.
				for (int i = 0; i < 6; i++) s.mSpawnPoints.Add(Add<NSpawnPoint>(Obj("Spawn" + i, go), p => p.transform.position = new Vector3(-60, 0, GameDirector.PLAYER_Z)));
			});
		});
	}

	static void PlayUntil(Func<bool> done)
	{
		// The cap is 1200 frames of 1/30 s, which is 40 s of game time. The loop stops early once
		// done holds, and the caller's asserts catch a run that hit the cap.
		for (int i = 0; i < 1200 && !done(); i++) StandInPlayer.Frame(1 / 30f);
	}

	[Fact]
	public void SurvivalSendsWavesUntilThePlayerDiesAndRecordsTimeAndScore()
	{
		GameDirector gd = SurvivalStage(2, 30f);
		PlayUntil(() => gd.IsGameEnded);

		GameInstance run = gd.mGameInstance;
		Assert.True(gd.IsGameEnded);
		Assert.False(gd.IsVictory);
		Assert.True(gd.Player.IsControllerDestroyed());
		Assert.True(gd.NSurvivalManager.NumWaves > 2);
		Assert.True(gd.NSurvivalManager.TotalDeadEnemies > 0);
		// Each rammed enemy scores its 50 points at survival's forced difficulty 3.
		Assert.Equal(3, run.Difficulty);
		// Score is kills times 50 points times difficulty 3; for example, 4 kills give 600.
		Assert.Equal(run.Kills * 50 * 3, run.Score);
		Assert.True(run.FlightTime > 2f);
		Assert.True(gd.NHUD.GetRootChildMenu("NMenuEndGame").IsMenuOpening);

		// Read back from the saved prefs, as the next run would.
		NPlayerProfile saved = new NPlayerProfile(0);
		saved.LoadAll();
		Assert.Equal(run.Kills, saved.TotalKills);
		// Flight time reads back as an int: a run of 7.9 s is checked against 7.
		Assert.Equal((int)run.FlightTime, saved.FlightTime);
		NStageDifficultyProfile best = saved.GetStagePlayerProfile(NStageProfile.NStageIndex.NSTAGE6).GetStageDifficulty(1);
		Assert.Equal(run.Score, best.HighScore);
		Assert.Equal((int)run.FlightTime, best.mFlightTime);
		Assert.Equal(run.Kills, best.mKills);
		// A run that ends in death keeps its high score but does not mark the stage completed.
		Assert.NotEqual(NStageDifficultyProfile.StageStatus.STAGE_STATUS_COMPLETED, best.mStageStatus);
	}

	[Fact]
	public void LaterRoundsBringInTheEnemiesTheyWaitFor()
	{
		// One-second rounds and 6 hitpoints let the run pass through several rounds before the jet
		// dies.
		GameDirector gd = SurvivalStage(6, 1f);
		NPool pool = NPool.GetInstance();
		// At 1.8 s of flight only Light has been pooled; Later and Medium must still be absent.
		PlayUntil(() => gd.mGameInstance.FlightTime > 1.8f);
		Assert.True(pool.GetNumberOfPoolObjects(Light) > 0);
		Assert.Equal(0, pool.GetNumberOfPoolObjects(Later));
		Assert.Equal(0, pool.GetNumberOfPoolObjects(Medium));

		PlayUntil(() => gd.IsGameEnded);
		Assert.True(gd.mGameInstance.FlightTime > 6f);
		// Each count is taken per prefab path, so a non-zero count shows that kind was spawned at
		// least once.
		Assert.True(pool.GetNumberOfPoolObjects(Later) > 0);
		Assert.True(pool.GetNumberOfPoolObjects(Medium) > 0);
	}

	[Fact]
	public void ANewWaveComesWhenItsTimerRunsOutThoughEnoughEnemiesLive()
	{
		GameDirector gd = SurvivalStage(2, 30f);
		// Out of the jet's way, the enemies live on and stay above the round's minimum.
		foreach (NSpawnPoint p in gd.NSurvivalManager.mSpawnPoints) p.transform.position = new Vector3(60, 40, GameDirector.PLAYER_Z);
		PlayUntil(() => gd.mGameInstance.FlightTime > 7f);
		Assert.Equal(0, gd.NSurvivalManager.TotalDeadEnemies);
		Assert.Equal(SurvivalManager.MAX_ACTIVE_WAVES, gd.NSurvivalManager.NumWaves);
	}

	// ---- Training ----

	static void PickupPrefab(string path, Pickup.PICKUP_TYPES type)
	{
		Prefab(path, go => Add<Pickup>(go, p =>
		{
			// Both pickup kinds get a general value of 10 and a 6 by 6 trigger, with the sprite
			// and collider on the root object.
			p.mPickupType = type;
			p.mGeneralValue = 10;
			p.mSprite = Add<tk2dSprite>(go);
			p.mCollider = Add<BoxCollider>(go, b => { b.isTrigger = true; b.size = new Vector3(6, 6, 10); });
		}));
	}

	/// <summary>A training scene: the jet, an idle event director, orbs, enerjules, targets and the training panel.</summary>
	static TrainingDirector TrainingStage(out GameDirector director)
	{
		TrainingDirector training = null;
		director = BuildStage(NStageProfile.NStageIndex.NSTAGE1, 2, () =>
		{
			PickupPrefab("Prefab/Items/PFPickupTraining", Pickup.PICKUP_TYPES.PICKUP_TRAINING);
			PickupPrefab("Prefab/Items/PFPickupEnerjule", Pickup.PICKUP_TYPES.PICKUP_ENERGY_SMALL);
			// Screemers have no collision damage, move toward a location, and are given a drop
			// chance of 1 instead of Enemy's default of 0.
			Enemy("Prefab/Aliens/PFScreemer", 10, 10, 0, new AIMover.AIMoveInfo { moveType = AIMover.MoveType.MOVE_TO_LOCATION, moveMaxSpeed = 60, moveAcceleration = 200 }, 1);
			Add<EventDirector>(Obj("EventDirector"));
			Add<ItemManager>(Obj("PFItemManager"), m =>
			{
				m.mPickUpInfos.Add(new ItemManager.PickUpInfo { mPickupType = Pickup.PICKUP_TYPES.PICKUP_TRAINING, mPickUpName = "Prefab/Items/PFPickupTraining" });
				// The enerjule entry is the only one set enabled here, with a roll value of 1 and
				// a roll chance of 100.
				m.mPickUpInfos.Add(new ItemManager.PickUpInfo { mPickupType = Pickup.PICKUP_TYPES.PICKUP_ENERGY_SMALL, mPickUpName = "Prefab/Items/PFPickupEnerjule", mEnabled = true, mRollValue = 1, mRollChance = 100 });
			});
			GameObject go = Obj("TrainingDirector"), panel = Obj("TrainingPanel", go);
			Add<Animation>(panel);
			training = Add<TrainingDirector>(go, t =>
			{
				t.mTrainingUIGO = panel;
				t.mTextAnimator = Add<NTextAnimator>(Obj("Text", panel), a => a.mLabel = Widget<UILabel>(a.gameObject, "Label"));
				t.mTrainingLine = Obj("Line", panel);
				t.mNextButtonGO = Obj("Next", panel);
				// Next sends OnNextButton to the TrainingDirector's own object, which is how
				// TraineeFrame's OnClick advances a step.
				Add<UIButtonMessage>(t.mNextButtonGO, b => { b.target = go; b.functionName = "OnNextButton"; });
			});
		});
		return training;
	}

	/// <summary>
	/// One frame of a trainee: flies into the orbs, into the path of the enerjules, else lines up
	/// with a target and shoots; presses Next whenever it shows.
	/// </summary>
	static void TraineeFrame(GameDirector gd, TrainingDirector td, bool act)
	{
		PlayerController jet = gd.Player;
		if (act && jet != null)
		{
			// By default the trainee holds its height and returns to the spawn column at x -60.
			Vector3 at = jet.transform.position, to = new Vector3(-60, at.y, at.z);
			Pickup orb = null, ej = null;
			foreach (Pickup p in UnityEngine.Object.FindObjectsOfType(typeof(Pickup)))
				if (p.IsSpawned) { if (p.mPickupType == Pickup.PICKUP_TYPES.PICKUP_TRAINING) orb = p; else if (p.mCollider.enabled) ej = p; }
			AIController enemy = null;
			foreach (AIController ai in UnityEngine.Object.FindObjectsOfType(typeof(AIController)))
				if (ai.IsAIStateAlive() && (enemy == null || Mathf.Abs(ai.transform.position.y - at.y) < Mathf.Abs(enemy.transform.position.y - at.y))) enemy = ai;
			// The target is chosen in this order: an orb's full position, then an enerjule's
			// height, then the nearest enemy's height.
			if (orb != null) to = orb.transform.position;
			else if (ej != null) to.y = ej.transform.position.y;
			else if (enemy != null) to.y = enemy.transform.position.y;
			// Axis values are the distance divided by 5, clamped to plus or minus 1. A target 12.5
			// units below gives -1; one 2.5 units above gives 0.5.
			Input.SetAxis("Horizontal", Mathf.Clamp((to.x - at.x) / 5f, -1, 1));
			Input.SetAxis("Vertical", Mathf.Clamp((to.y - at.y) / 5f, -1, 1));
			// The trainee fires only when there is nothing to collect and an enemy is within 2
			// units of its height.
			Input.SetMouseButton(0, orb == null && ej == null && enemy != null && Mathf.Abs(to.y - at.y) < 2);
		}
		// Next is pressed whenever it shows, even when act is false, as long as the director is
		// spawned.
		if (td.IsSpawned && td.mNextButtonGO.activeInHierarchy) td.mNextButtonGO.SendMessage("OnClick");
		StandInPlayer.Frame(1 / 30f);
	}

	static int TrainUntil(GameDirector gd, TrainingDirector td, int step, bool act)
	{
		int frames = 0;
		// Stops at 6000 frames, at the given step, or when the game ends. The number of frames
		// used is returned so a test can bound how long a step took.
		for (; frames < 6000 && td.mTrainingIndex < step && !gd.IsGameEnded; frames++) TraineeFrame(gd, td, act);
		return frames;
	}

	[Fact]
	public void TrainingShowsEachStepWaitsForTheTraineeAndEndsTheStage()
	{
		GameDirector gd;
		TrainingDirector td = TrainingStage(out gd);
		List<string> shown = new List<string>();
		for (int i = 0; i < 6000 && !gd.IsGameEnded; i++)
		{
			int step = td.mTrainingIndex;
			// The text is read before the frame runs, so when that frame changes the step, the
			// step's full text is what gets recorded.
			string text = td.mTextAnimator.mLabel.text;
			TraineeFrame(gd, td, true);
			// Frames before training starts have a negative step and are skipped.
			if (step >= 0 && td.mTrainingIndex != step) shown.Add(text);
		}

		Assert.True(gd.IsVictory);
		// Eleven recorded texts mean that all eleven steps advanced before the stage was won.
		Assert.Equal(11, shown.Count);
		Assert.Equal("Welcome to the J.A.M. Training Simulation. Let's begin by learning how to control your Jet.", shown[0]);
		Assert.Equal("You can move it vertically by sliding your finger up or down behind the Jet. Try it now.", shown[2]);
		Assert.Equal("You have the Machine Gun currently equipped. Touch anywhere in front of the Jet to fire.", shown[4]);
		Assert.Equal("Destroy these enemies and collect 40 Enerjules.", shown[8]);
		Assert.Equal("That completes the Training Simulation. Please re-run the simulation for any new weapons that you equip.", shown[10]);
		// The four targets, and the enerjule targets shot down, were the trainee's kills.
		Assert.True(gd.mGameInstance.Kills >= 8);
		Assert.True(gd.mGameInstance.Credits >= 40);
	}

	[Fact]
	public void TrainingStepsWaitForWhatTheyAskAndNextSkipsTheWait()
	{
		GameDirector gd;
		TrainingDirector td = TrainingStage(out gd);
		UILabel label = td.mTextAnimator.mLabel;
		// Brings training to step 0 without moving the jet.
		TrainUntil(gd, td, 0, false);
		// The text types out a letter a frame; a second into the wait after it, Next shows and
		// moves on at once.
		Frames(9);
		// Nine frames at one letter per frame show the nine characters "Welcome t".
		Assert.Equal("Welcome t", label.text);
		Frames(100);
		Assert.Equal("Welcome to the J.A.M. Training Simulation. Let's begin by learning how to control your Jet.", label.text);
		Assert.False(td.mNextButtonGO.activeInHierarchy);
		Frames(30);
		Assert.True(td.mNextButtonGO.activeInHierarchy);
		Assert.Equal(0, td.mTrainingIndex);
		// SendMessage runs OnClick at once, so the step is already 1 without another frame.
		td.mNextButtonGO.SendMessage("OnClick");
		Assert.Equal(1, td.mTrainingIndex);

		// The orb step has no countdown and no Next button: only the two orbs move it on.
		TrainUntil(gd, td, 2, false);
		// 600 idle frames leave the orb step waiting, since it has no timer or Next button.
		Frames(600);
		Assert.Equal(2, td.mTrainingIndex);
		Assert.False(td.mNextButtonGO.activeInHierarchy);
		// Once the trainee acts, it flies into both orbs in under 600 frames.
		Assert.True(TrainUntil(gd, td, 3, true) < 600);
	}
}

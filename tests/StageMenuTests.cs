/*
 * Builds the menu, loading and stage scenes in code, inside callbacks registered by scene name. It
 * then drives those scenes with frames, clicks and taps to check stage select and unlock,
 * end-of-stage scoring, pause, restart, checkpoint and saved-game loading. Each time a scene
 * loads, its builder stores the objects the tests need into the instance fields, so those fields
 * point at the most recently built scene. The helpers OpenStageMenu, PlayStage, TapIntoStage and
 * EndStage fix the order of loading, tapping and ending that the tests rely on. Dispose puts back
 * the static flags the tests change.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Status = NStageDifficultyProfile.StageStatus;
using Stage = NStageProfile.NStageIndex;

// Jobs 6, 13 and 14: stage select and launch, the end of a stage, pause, restart and checkpoint.
public class StageMenuTests : GameTest
{
	/// <summary>
	/// Captured once, after the app profile initialises. Tests change it before loading a scene and
	/// read it afterwards, because the scenes work on this same object.
	/// </summary>
	NPlayerProfile mProfile;
	/// <summary>
	/// These four fields and mHud are set by BuildMenuScene or BuildStage on every load of those
	/// scenes. They are only meaningful after the matching scene has loaded, and a reload replaces
	/// them.
	/// </summary>
	NMenuStage mStageMenu;
	NMenuPlay mPlayMenu;
	NMenuPopup mPopup;
	HUDManager mHud;
	/// <summary>
	/// Wave IDs appended by the "Wave Event" listeners of the checkpoint and saved-game tests,
	/// which record only events whose state argument is 0. The checkpoint test clears it before
	/// re-entering the stage.
	/// </summary>
	readonly List<int> mWaves = new List<int>();

	/// <summary>
	/// Resources and scene builders must be registered before the profile initialises and before
	/// any Application.LoadLevel call; a lookup of an unregistered path finds nothing.
	/// </summary>
	public StageMenuTests()
	{
		// The app profile prefab is registered active and the ad manager inactive. The flag
		// decides whether the registered object, and so its clones, are active.
		Prefab<NAppProfile>("Prefab/Global/PFNAppProfile", true);
		Prefab<NAdManager>("Prefab/Misc/PFAdsManager", false);
		// Prefab returns the component, so the AudioSource goes onto the registered object itself,
		// after that object has been activated.
		Prefab<AudioInstance>("Prefab/Audio/PFAudioInstance", true).gameObject.AddComponent<AudioSource>();
		// Each pickup and blast path becomes an active prefab carrying NPoolGameObj, under the
		// "Prefab/" prefix the game looks up.
		foreach (string item in new[] { "Items/PFPickupShockwave", "Items/PFPickupMultiplier", "Items/PFPickupWeaponTertiary", "Items/PFPickupWeaponSecondary", "Weapons/PFScreenBlast", "Items/PFPickupShield" })
			Prefab<NPoolGameObj>("Prefab/" + item, true);
		// The start scene is registered with no builder, so this class creates no objects when it
		// loads.
		StandInPlayer.RegisterScene("P9_Start", null);
		StandInPlayer.RegisterScene("P9_NMenu", BuildMenuScene);
		StandInPlayer.RegisterScene(LevelLoadManager.LoadingLevelScene, BuildLoadingScene);
		// Every stage scene, from P9_Stage1 up to MAX_STAGES, shares the one BuildStage layout.
		for (int i = 1; i <= NStageProfile.MAX_STAGES; i++) StandInPlayer.RegisterScene("P9_Stage" + i, BuildStage);
		// The editor makes a first profile when there is none.
		StandInPlayer.SetPlatform(RuntimePlatform.WindowsEditor);
		NAppProfile.InitializeNAppProfile(true);
		// The platform is switched back before any scene loads, so only the profile initialisation
		// sees the editor platform.
		StandInPlayer.SetPlatform(RuntimePlatform.Android);
		mProfile = NAppProfile.GetInstance().ActivePlayerProfile;
	}

	public override void Dispose()
	{
		// A pause test can leave this static flag set. Resetting it, together with FREEMIUM_MODE
		// (which FullVersion clears), stops one test's state from leaking into the next.
		tk2dAnimatedSprite.g_paused = false;
		NAppProfile.FREEMIUM_MODE = true;
		base.Dispose();
	}

	// ---- scene building: the objects each scene holds, with the fields the scene sets ----

	static T Prefab<T>(string path, bool active) where T : Component
	{
		// The object is named after the last path segment, so "Prefab/Items/PFPickupShield" gives
		// "PFPickupShield".
		GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
		// The object stays inactive while the component is added and registered. Unity runs Awake
		// only on activation, so any Awake waits until the SetActive call below.
		go.SetActive(false);
		T c = go.AddComponent<T>();
		StandInPlayer.RegisterResource(path, go);
		go.SetActive(active);
		return c;
	}

	static GameObject Go(Component parent, string name = "x", bool active = true)
	{
		GameObject go = new GameObject(name);
		go.SetActive(active);
		// A null parent leaves the object at the scene root.
		if (parent != null) go.transform.parent = parent.transform;
		return go;
	}

	static T Make<T>(Component parent = null, string name = "x") where T : Component { return Go(parent, name).AddComponent<T>(); }
	static UILabel L(Component parent) { return Make<UILabel>(parent); }
	static UISprite S(Component parent) { return Make<UISprite>(parent); }
	/// <summary>
	/// Three sprites, matching the three award slots that boxes and infos expose.
	/// </summary>
	static UISprite[] S3(Component parent) { return new UISprite[] { S(parent), S(parent), S(parent) }; }
	static GameObject Animated(Component parent) { GameObject go = Go(parent); go.AddComponent<Animation>(); return go; }

	/// <summary>
	/// The UIButtonMessage sends functionName to target on OnClick, which is what Click delivers.
	/// The UIButton is added so that isEnabled can be read and set on the same object.
	/// </summary>
	static GameObject Button(Component parent, string name, Component target, string function)
	{
		UIButtonMessage b = Make<UIButtonMessage>(parent, name);
		b.gameObject.AddComponent<UIButton>();
		b.target = target.gameObject;
		b.functionName = function;
		return b.gameObject;
	}

	/// <summary>
	/// mMenuName is set to the name so lookups such as GetRootChildMenu and OpenMenu can find the
	/// menu. Adding it to the parent's mChildMenus builds the menu tree.
	/// </summary>
	static T Menu<T>(NMenu parent, string name) where T : NMenu
	{
		T m = Make<T>(parent, name);
		m.mMenuName = name;
		if (parent != null) parent.mChildMenus.Add(m);
		return m;
	}

	/// <summary>
	/// Builds the menu scene as a root menu, the play menu, the popup and the stage menu under it,
	/// and then a menu manager that is activated last.
	/// </summary>
	void BuildMenuScene()
	{
		Make<NLevelData>(null, "LevelData");
		NMenu root = Menu<NMenu>(null, "Root");
		NMenuPlay play = mPlayMenu = Menu<NMenuPlay>(root, "NMenuPlay");
		play.mHangarBGGo = Animated(play);
		play.mProfileBarGO = Animated(play);
		play.mLabelRank = L(play);
		play.mLabelEnerjules = L(play);
		play.mButtonStage = Go(play);
		play.mButtonHangar = Go(play);
		play.mButtonStore = Go(play);
		play.mButtonMainMenu = Go(play);
		play.mButtonStats = Go(play);

		// The popup's cancel button is named "Cancel" so that Find can reach it in the unlock
		// test. Its label is parented under the button's transform.
		mPopup = Menu<NMenuPopup>(play, "NMenuPopup");
		mPopup.gameObject.AddComponent<Animation>();
		mPopup.mLabelDescription = L(mPopup);
		mPopup.mCancelGO = Button(mPopup, "Cancel", mPopup, "OnButtonCancel");
		mPopup.mConfirmGO = Go(mPopup);
		mPopup.mLabelCancel = L(mPopup.mCancelGO.transform);
		mPopup.mLabelConfirm = L(mPopup.mConfirmGO.transform);

		NMenuStage stage = mStageMenu = Menu<NMenuStage>(play, "NMenuStage");
		stage.mNavPanel = Animated(stage);
		stage.mDragPanel = Make<UIDraggablePanel>(stage);
		// One box and one info are made per stage, in stage order. Index i therefore matches
		// NSTAGE1 + i, which is why tests use mStageBoxes[1] and mStageInfos[1] for stage 2.
		for (int i = 0; i < NStageProfile.MAX_STAGES; i++)
		{
			// The box itself is the button. It sends OnStageButton to the stage menu, which
			// selects the box's stage.
			NMenuStageBox box = Button(stage, "Box", stage, "OnStageButton").AddComponent<NMenuStageBox>();
			box.mStageIndex = Stage.NSTAGE1 + i;
			box.mBoxBG = S(box);
			box.mSpriteAwards = S3(box);
			stage.mStageBoxes.Add(box);

			NMenuStageInfo info = Animated(stage).AddComponent<NMenuStageInfo>();
			info.mStageIndex = Stage.NSTAGE1 + i;
			// The difficulty, launch and unlock buttons all target the stage menu, not the info
			// they sit under.
			info.mDifficultyGO = Button(info, "Difficulty", stage, "OnDifficultyButton");
			info.mLabelDifficulty = L(info);
			info.mLabelStatus = L(info);
			info.mLabelEnerjules = L(info);
			info.mLabelScore = L(info);
			info.mLabelMultiplier = L(info);
			info.mLabelKills = L(info);
			info.mDescription = L(info);
			info.mRatingAward = S(info);
			info.mLaunchButtonGO = Button(info, "Launch", stage, "OnLaunchButton");
			info.mUnlockButton = Button(info, "Unlock", stage, "OnStageUnlockButton").GetComponent<UIButton>();
			info.mUnlockButtonEJLabel = L(info.mUnlockButton);
			info.mUnlockButtonLabel = L(info.mUnlockButton);
			info.mEJIcon = S(info);
			info.mSpriteAwards = S3(info);
			stage.mStageInfos.Add(info);
		}

		// The manager is created inactive so that mMenuRoot and the popup are in place before its
		// activation wakes it.
		GameObject go = Go(null, "NMenuManager", false);
		NMenuManager manager = go.AddComponent<NMenuManager>();
		manager.mMenuRoot = root;
		manager.mAchievementPopup = Animated(manager).AddComponent<NAchievementPopup>();
		go.SetActive(true);
	}

	static void BuildLoadingScene()
	{
		// The root stays inactive until every LevelLoadManager field is assigned, then it is
		// activated at the end.
		GameObject root = Go(null, "LoadingUIRoot", false);
		LevelLoadManager llm = root.AddComponent<LevelLoadManager>();
		llm.mUIRoot = root;
		llm.mProgressSlider = Make<UISlider>(llm);
		llm.mStatusLabel = L(llm);
		llm.mTipLabel = L(llm);
		llm.mBG = Make<UISlicedSprite>(llm);
		llm.mLoadingTransform = Go(llm).transform;
		llm.mTutorial = Go(llm);
		llm.mLoadingTweenColor = Make<TweenColor>(llm);
		llm.mFadeTime = 0.5f;
		root.SetActive(true);
	}

	// A campaign stage: wave 10, then the boss wave 20 (the checkpoint) one second later.
	void BuildStage()
	{
		// Builds one stage scene: its level data, pool and audio, an event list of two waves, the
		// player jet, the HUD with its menus, and finally the game director.
		Make<NLevelData>(null, "LevelData");
		Make<NPool>();
		Make<AudioManager>(null, "PFAudioManager");
		EventDirector events = Make<EventDirector>(null, "EventDirector");
		events.mDebugSimpleWave = false;
		// Wave 10 waits one second before the next event. Wave 20 is the boss wave with a
		// 100-second wait. Only these two events exist, so any further wave 20 a test sees must be
		// a replay of the boss wave.
		events.mEvents.Add(new EventDirector.EventWaveInfo { mWaveID = 10, mNextWaveWaitTime = 1f });
		events.mEvents.Add(new EventDirector.EventWaveInfo { mWaveID = 20, mNextWaveWaitTime = 100f, mEventType = EventDirector.EventType.EWT_BOSS });

		// The jet stays inactive until its mesh, smoke and a two-hitpoint damage target are
		// attached.
		GameObject jet = Go(null, "PFJetPlayer", false);
		JetAttackController player = jet.AddComponent<JetAttackController>();
		player.mVehicleMesh = Go(player);
		player.mJetTrailSmoke = Make<ParticleSystem>(player);
		Make<DamagebleTarget>(player).mInitialHitpoints = 2;
		jet.SetActive(true);

		GameObject hudGo = Go(null, "HUDManager", false);
		// mHud is replaced on each stage load. The tests read the HUD of the latest stage through
		// it and through HudMenu.
		HUDManager hud = mHud = hudGo.AddComponent<HUDManager>();
		CinematicIntro intro = hud.mCinematicIntro = Go(hud, "Intro", false).AddComponent<CinematicIntro>();
		intro.mStageName = L(intro);
		intro.mBarTop = Make<UITiledSprite>(intro);
		intro.mBarBottom = Make<UITiledSprite>(intro);
		// The short fade times keep the cinematic intro brief before the pause button appears.
		intro.mBarFadeTime = intro.mNameFadeTime = 0.2f;
		hud.mReticulePrefab = "Prefab/HUD/PFReticule";
		// With zero pooled reticules, the reticule prefab path is never registered.
		hud.mNumPoolReticules = 0;
		hud.mReticulePanel = Go(hud);
		hud.mUILabelScore = L(hud);
		// TapIntoStage waits for this pause button to become active, as its sign that the intro is
		// over and the HUD is showing.
		hud.mUIPauseButton = Button(hud, "Pause", hud, "LaunchPauseMenu");
		hud.mUIEJIcon = Go(hud);
		hud.mUILabelCredits = L(hud);
		hud.mUILabelFPS = L(hud);
		hud.mBossHPPanel = Go(hud);
		hud.mUISliderBossHP = Go(hud, "x", false).AddComponent<NUISliderAnimate>();
		hud.mBossHPLabel = L(hud);
		hud.mSliderParent = Go(hud);
		hud.mArmorParent = Go(hud);
		hud.mMultiplierGO = Go(hud);
		hud.mUILabelPointsMultiplier = L(hud);
		hud.mUIShockwaveButton = Go(hud);
		hud.mWarningSprite = S(Go(hud).transform);
		hud.mCheckpointLabel = L(hud);
		// These loops fill the first three weapon slots and six armor slots of the arrays
		// HUDManager holds.
		for (int i = 0; i < 3; i++) hud.mWeaponInfos[i] = new HUDManager.HUDWeaponInfo { mGameObject = Go(hud), mIconSprite = S(hud) };
		for (int i = 0; i < 6; i++) hud.mArmorBlocks[i] = S(hud);
		hud.mAchievementPopup = Animated(hud).AddComponent<NAchievementPopup>();

		// The HUD's menus are registered under the names HudMenu looks up: NMenuPause,
		// RestartStageMenu, NMenuEndGame and NMenuEndCampaign.
		NMenu root = hud.mMenuRoot = Menu<NMenu>(null, "HUDRoot");
		NMenuPause pause = Menu<NMenuPause>(root, "NMenuPause");
		pause.mSoundSlider = Make<UISlider>(pause);
		pause.mInputLabel = L(pause);
		pause.mInputSlider = Make<UISlider>(pause);
		pause.mStageInfoLabel = L(pause);
		pause.mPauseItemsGO = Go(pause);
		pause.mDemoButton = Go(pause);
		pause.mBG = S(pause);
		// Only the restart button is kept in a field. The tests reach Resume and Abort through
		// Find, by the button names given here.
		pause.mRestartButton = Button(pause, "Restart", pause, "OnRestartButton");
		Button(pause, "Resume", pause, "OnResumeButton");
		Button(pause, "Abort", pause, "OnAbortMissionButton");

		NMenuRestart restart = Menu<NMenuRestart>(root, "RestartStageMenu");
		// Begin and Checkpoint are the two choices that the restart menu offers after a lost
		// stage.
		Button(restart, "Begin", restart, "OnBeginButton");
		Button(restart, "Checkpoint", restart, "OnCheckpointButton");

		NMenuEndGame end = Menu<NMenuEndGame>(root, "NMenuEndGame");
		end.mMissionStatusLabel = L(end);
		end.mKillsValueLabel = L(end);
		end.mPointsMultiplierValueLabel = L(end);
		end.mBonusLabel = L(end);
		end.mTotalScoreLabel = L(end);
		end.mTimeLabel = L(end);
		end.mTimeValueLabel = L(end);
		end.mDifficultyLabel = L(end);
		// The score, bonus, total and enerjule values are animated counters, and the tests read
		// their final text from mLabel.
		end.mScoreValueLabel = Counter(end);
		end.mBonusValueLabel = Counter(end);
		end.mTotalScoreNumAnimator = Counter(end);
		end.mEJCollectedValue = Counter(end);
		end.mEJBonusValue = Counter(end);
		end.mEJTotalValue = Counter(end);
		end.mReplayButtonButtonGO = Button(end, "Replay", end, "OnReplayButton");
		end.mHomeButtonGO = Button(end, "Home", end, "OnHomeButton");
		end.mGameControllerButton = Button(end, "Scores", end, "OnGameControllerButton").GetComponent<UIButton>();
		end.mAwardSprite = S(end);
		end.mBGSprite = S(end);

		NMenuEndCampaign campaign = Menu<NMenuEndCampaign>(root, "NMenuEndCampaign");
		campaign.mFullGO = Go(campaign);
		campaign.mDemoGO = Go(campaign);
		Button(campaign, "Close", campaign, "OnCloseButton");
		hudGo.SetActive(true);

		// The director is built last and kept inactive until its GameInstance and spawn point
		// exist, so it wakes after the HUD and the jet.
		GameObject gdGo = Go(null, "GameDirector", false);
		GameDirector gd = gdGo.AddComponent<GameDirector>();
		gd.mGameInstance = gdGo.AddComponent<GameInstance>();
		gd.mPlayerSpawnPoint = Go(gd).transform;
		gdGo.SetActive(true);
	}

	static NTextNumAnimator Counter(Component parent)
	{
		// The label sits on the counter's own object.
		NTextNumAnimator c = Make<NTextNumAnimator>(parent);
		c.mLabel = c.gameObject.AddComponent<UILabel>();
		return c;
	}

	// ---- driving ----

	static void Click(GameObject button) { button.SendMessage("OnClick"); }

	static GameObject Find(Component root, string name)
	{
		// Passing true includes inactive objects. The search covers the root itself and returns
		// the first name match, or null.
		foreach (Transform t in root.GetComponentsInChildren<Transform>(true)) if (t.name == name) return t.gameObject;
		return null;
	}

	static void Until(System.Func<bool> done)
	{
		// Runs one frame at a time for up to 400 frames, stopping as soon as done is true. The
		// assert fails the test if the condition never held.
		for (int i = 0; i < 400 && !done(); i++) Frames(1);
		Assert.True(done());
	}

	// Freemium builds hide the results' replay button; the full version shows it.
	static void FullVersion() { NAppProfile.FREEMIUM_MODE = false; }

	static void Tap()
	{
		// A single ended touch, followed by one frame, is the tap that moves the loading screen on
		// from "Tap to start".
		Input.SetTouches(new Touch { phase = TouchPhase.Ended });
		Frames(1);
	}

	// The menu scene with the play menu open on its stage tab, as after the title's Play button.
	void OpenStageMenu()
	{
		Application.LoadLevel("P9_NMenu");
		Frames(3);
		// Does what the title's Play button does. The five frames let the play menu open its stage
		// tab.
		NAppProfile.GetInstance().UserSelectsTitlePlay();
		Frames(5);
		Assert.True(mStageMenu.IsMenuOpened);
	}

	// Launches a stage the way the stage menu does, taps through the loading screen and waits
	// until the jet has flown in and the HUD shows.
	GameDirector PlayStage(Stage stage, int difficulty)
	{
		// Setting the active difficulty and unlocking it first means the launch is neither refused
		// nor run at a stale difficulty.
		mProfile.GetStagePlayerProfile(stage).ActiveDifficulty = difficulty;
		mProfile.UnlockStage(stage, difficulty);
		NAppProfile.GetInstance().SetNextStageNameDifficulty(stage, difficulty);
		NAppProfile.GetInstance().LoadNextStage();
		return TapIntoStage();
	}

	GameDirector TapIntoStage()
	{
		// Four frames let the loading scene settle before the tap. Waiting on the pause button
		// then covers the intro, which can last a varying number of frames.
		Frames(4);
		Tap();
		GameDirector gd = GameDirector.GetInstance();
		Until(() => mHud.mUIPauseButton.activeSelf);
		Assert.True(gd.IsGamePlaying);
		return gd;
	}

	void EndStage(GameDirector gd, bool victory)
	{
		// The three frames let the end-of-level menus open before the tests inspect them.
		gd.RequestToEndLevel(victory);
		Frames(3);
	}

	NMenu HudMenu(string name) { return mHud.GetRootChildMenu(name); }

	// ---- job 6: stage select and launch ----

	[Fact]
	public void StageMenuShowsTheRecordsAndLaunchesTheChosenDifficultyThroughTheLoadingScreen()
	{
		// Gives Normal (difficulty 1) a completed silver record and unlocks Hard. Stage 2 stays
		// locked, so its box shows red while stage 1's shows yellow.
		NStagePlayerProfile stage1 = mProfile.GetStagePlayerProfile(Stage.NSTAGE1);
		NStageDifficultyProfile normal = stage1.GetStageDifficulty(1);
		normal.mStageStatus = Status.STAGE_STATUS_COMPLETED;
		normal.mRating = NStageDifficultyProfile.StageRating.SR_Silver;
		normal.HighScore = 12345;
		normal.mPercentKills = 80;
		normal.mEnergyCollected = 640;
		normal.mMaxPointsMultiplier = 7;
		mProfile.UnlockStage(Stage.NSTAGE1, 2);
		OpenStageMenu();

		NMenuStageInfo info = mStageMenu.mStageInfos[0];
		Assert.Equal("Normal", info.mLabelDifficulty.text);
		Assert.Equal("Status:\n    Completed", info.mLabelStatus.text);
		Assert.Equal("Highscore:\n    12345", info.mLabelScore.text);
		Assert.Equal("Kills:\n    80%", info.mLabelKills.text);
		Assert.Equal("Enerjules:\n    640", info.mLabelEnerjules.text);
		Assert.Equal("Max Multiplier:\n    7x", info.mLabelMultiplier.text);
		Assert.Equal("SilverStar", info.mRatingAward.spriteName);
		Assert.Equal(new[] { "SilverStar", "WhiteStar", "WhiteStar" }, System.Array.ConvertAll(info.mSpriteAwards, s => s.spriteName));
		Assert.Equal(Color.yellow, mStageMenu.mStageBoxes[0].mBoxBG.color);
		Assert.Equal(Color.red, mStageMenu.mStageBoxes[1].mBoxBG.color);
		Assert.Equal("SilverStar", mStageMenu.mStageBoxes[0].mSpriteAwards[0].spriteName);

		// Hard is open, shows its own (empty) record; Insane is locked; the cycle wraps to Normal.
		Click(info.mDifficultyGO);
		Assert.Equal("Hard", info.mLabelDifficulty.text);
		Assert.Equal("Status:\n    Incomplete", info.mLabelStatus.text);
		Assert.Equal("Highscore:\n    0", info.mLabelScore.text);
		Click(info.mDifficultyGO);
		Assert.Equal("Status:\n    Locked", info.mLabelStatus.text);
		Assert.False(info.mLaunchButtonGO.activeSelf);
		Click(info.mDifficultyGO);
		Click(info.mDifficultyGO);
		Assert.Equal("Hard", info.mLabelDifficulty.text);
		Assert.True(info.mLaunchButtonGO.activeSelf);

		Click(info.mLaunchButtonGO);
		// After the launch the profile is saved. Storage key 0 holds STG{n}_AD, stage 1's active
		// difficulty, which is 2 for Hard.
		Frames(17);
		NProfileTable saved = new NProfileTable();
		saved.Deserialize(PlayerPrefs.GetString(NPlayerProfile.GetStorageKey(0), ""));
		Assert.Equal(2, saved.GetInt("STG" + (int)Stage.NSTAGE1 + "_AD", 0));

		// The loading screen loads the stage beside it and waits for the stage and a tap.
		LevelLoadManager llm = LevelLoadManager.GetInstance();
		Assert.Equal("P9_Stage1", llm.LevelName);
		Frames(10);
		Assert.Equal("Tap to start", llm.mStatusLabel.text);
		Assert.True(GameDirector.GetInstance().IsLoadCompleted());
		// After the tap the loading manager is gone, and the app profile and game instance both
		// carry difficulty 2.
		GameDirector gd = TapIntoStage();
		Assert.Null(LevelLoadManager.GetInstance());
		Assert.Equal(Stage.NSTAGE1, NAppProfile.GetInstance().CurrentStageIndex);
		Assert.Equal(2, NAppProfile.GetInstance().CurrentStageDifficulty);
		Assert.Equal(2, gd.mGameInstance.Difficulty);
	}

	[Theory]
	[InlineData(19999, false)]
	[InlineData(20000, true)]
	public void ALockedStageIsUnlockedForItsEnerjulesOrRefusedWithNomoney(int enerjules, bool unlocked)
	{
		mProfile.AddEJUnused(enerjules);
		OpenStageMenu();
		Click(mStageMenu.mStageBoxes[1].gameObject);
		NMenuStageInfo info = mStageMenu.mStageInfos[1];
		Assert.Equal(Stage.NSTAGE2, mProfile.vActiveStageIndex);
		Assert.Equal("Status:\n    Locked", info.mLabelStatus.text);
		Assert.Equal("20000", info.mUnlockButtonEJLabel.text);
		Assert.EndsWith("20000 EJ.", info.mDescription.text);
		Assert.False(info.mLaunchButtonGO.activeSelf);
		// A launch asked for anyway is refused while the stage is locked.
		mStageMenu.OnLaunchButton();
		Frames(20);
		Assert.Equal("P9_NMenu", Application.loadedLevelName);

		Click(info.mUnlockButton.gameObject);
		Frames(3);
		NStagePlayerProfile stage2 = mProfile.GetStagePlayerProfile(Stage.NSTAGE2);
		Assert.Equal(unlocked, !stage2.IsStageLocked(NStageDifficultyProfile.NStageDifficulty.NSTAGE_DIFFICULTY_INSANE));
		// A successful unlock moves the whole 20000 from unused to used, and the play menu's
		// enerjule label follows the new unused total. A refusal leaves both totals unchanged and
		// opens the popup.
		Assert.Equal(unlocked ? 0 : enerjules, mProfile.PlayerEJUnused);
		Assert.Equal(unlocked ? 20000 : 0, mProfile.PlayerEJUsed);
		Assert.Equal(mProfile.PlayerEJUnused.ToString(), mPlayMenu.mLabelEnerjules.text);
		Assert.Equal(!unlocked, mPopup.IsMenuOpened);
		Assert.Equal(unlocked, info.mLaunchButtonGO.activeSelf);
		Assert.Equal(unlocked ? "Status:\n    Incomplete" : "Status:\n    Locked", info.mLabelStatus.text);
		if (unlocked) return;
		Assert.Equal(NAppProfile.GetInstance().Localize.GetText("nomoney"), mPopup.mLabelDescription.text);
		// Its Ok goes back to the stage tab.
		Click(Find(mPopup, "Cancel"));
		Frames(3);
		Assert.True(mStageMenu.IsMenuOpened);
	}

	[Fact]
	public void TheSurvivalStageShowsItsBestTimeAndKills()
	{
		NStageDifficultyProfile record = mProfile.GetStagePlayerProfile(Stage.NSTAGE6).GetStageDifficulty(1);
		// 3605 seconds is one hour and five seconds. The zero minutes are left out, giving "1h
		// 5s".
		record.mFlightTime = 3605;
		record.mKills = 42;
		mProfile.UnlockStage(Stage.NSTAGE6, 1);
		OpenStageMenu();
		Click(mStageMenu.mStageBoxes[5].gameObject);
		NMenuStageInfo info = mStageMenu.mStageInfos[5];
		Assert.Equal("Insane", info.mLabelDifficulty.text);
		Assert.Equal("Time:\n    1h 5s", info.mLabelStatus.text);
		Assert.Equal("Kills:\n    42", info.mLabelKills.text);
		// The survival stage shows Insane with the difficulty button disabled and all rating
		// awards hidden.
		Assert.False(info.mDifficultyGO.GetComponent<UIButton>().isEnabled);
		Assert.False(info.mRatingAward.gameObject.activeSelf);
		Assert.False(mStageMenu.mStageBoxes[5].mSpriteAwards[0].gameObject.activeSelf);
	}

	// ---- job 13: end of stage ----

	[Theory]
	[InlineData(true, "Mission Completed", "BronzeStar", 10500, 500)]
	[InlineData(false, "Mission Failed", "WhiteStar", 500, 400)]
	public void TheEndOfAStageCountsScoreEnerjulesAndBonusIntoTheProfile(bool victory, string mission, string award, int total, int enerjules)
	{
		// Two objectives active, as the objectives menu leaves them.
		NObjectivesProfile objectives = mProfile.ObjectivesProfile;
		// Two objectives are moved from pending to active, so the stage's collection of 400
		// enerjules is counted into oj_coll_ej1.
		objectives.SetPendingActiveObjectives(2);
		foreach (NObjectivesProfile.NObjectivesInfo o in objectives.GetObjectivesList(NObjectivesProfile.NObjectiveState.NOBJ_PENDING_ACTIVE, 2)) objectives.SetActive(o);
		GameDirector gd = PlayStage(Stage.NSTAGE1, 1);
		gd.mGameInstance.AddScore(500);
		gd.mGameInstance.AddKill(3);
		gd.mGameInstance.AddEJGameCollected(400);
		EndStage(gd, victory);

		NMenuEndGame end = (NMenuEndGame)HudMenu("NMenuEndGame");
		Assert.True(end.IsMenuOpened);
		Assert.Equal(mission, end.mMissionStatusLabel.text);
		Assert.Equal("Normal Difficulty", end.mDifficultyLabel.text);
		Assert.Equal(award, end.mAwardSprite.spriteName);
		Assert.False(end.mReplayButtonButtonGO.activeSelf);	// freemium build: home only
		// The panel's in-animation starts the counters, one after another.
		end.gameObject.SendMessage("EndGameAnimationInFinished");
		// Two hundred frames are enough for the counters to reach their final values.
		Frames(200);
		Assert.Equal(total.ToString(), end.mTotalScoreNumAnimator.mLabel.text);
		Assert.Equal(enerjules.ToString(), end.mEJTotalValue.mLabel.text);

		NStageDifficultyProfile record = mProfile.GetStagePlayerProfile(Stage.NSTAGE1).GetStageDifficulty(1);
		Assert.Equal(total, record.HighScore);
		Assert.Equal(enerjules, record.mEnergyCollected);
		Assert.Equal(3, record.mKills);
		Assert.Equal(victory ? Status.STAGE_STATUS_COMPLETED : Status.STAGE_STATUS_UNLOCKED, record.mStageStatus);
		Assert.Equal(enerjules, mProfile.PlayerEJUnused);
		Assert.Equal(3, mProfile.TotalKills);
		Assert.Equal(victory ? 1 : 0, mProfile.MissionsCompleted);
		// The objective counts only the 400 collected, not the win bonus, so it reads 400 in both
		// cases.
		Assert.Equal(400, objectives.GetObjectiveByID("oj_coll_ej1").mValue);
		// A win opens the stage's harder difficulties and the next stage.
		Assert.Equal(!victory, mProfile.GetStagePlayerProfile(Stage.NSTAGE1).IsStageLocked(NStageDifficultyProfile.NStageDifficulty.NSTAGE_DIFFICULTY_INSANE));
		Assert.Equal(!victory, mProfile.GetStagePlayerProfile(Stage.NSTAGE2).IsStageLocked(NStageDifficultyProfile.NStageDifficulty.NSTAGE_DIFFICULTY_NORMAL));

		// A fresh profile loaded from slot 0 shows that the results were written to storage, not
		// just kept in memory.
		NPlayerProfile reloaded = new NPlayerProfile(0);
		reloaded.LoadAll();
		Assert.Equal(total, reloaded.GetStagePlayerProfile(Stage.NSTAGE1).GetStageDifficulty(1).HighScore);
		Assert.Equal(enerjules, reloaded.PlayerEJUnused);
	}

	[Fact]
	public void ReplayKeepsTheBestRecordAndHomeGoesToTheMenu()
	{
		// The full version shows the Replay button that this test clicks.
		FullVersion();
		GameDirector gd = PlayStage(Stage.NSTAGE1, 1);
		gd.mGameInstance.AddScore(700);
		EndStage(gd, true);
		// After a win, Replay goes straight to the loading screen and counts one restart.
		Click(Find(HudMenu("NMenuEndGame"), "Replay"));
		Frames(40);
		Assert.Equal("P9_Stage1", LevelLoadManager.GetInstance().LevelName);
		Assert.Equal(1, NAppProfile.GetInstance().mNumRestartLevels);

		gd = TapIntoStage();
		Assert.Equal(Stage.NSTAGE1, NAppProfile.GetInstance().CurrentStageIndex);
		gd.mGameInstance.AddScore(100);
		EndStage(gd, true);
		// The first run scored 700 + 10000 = 10700 and the second 100 + 10000 = 10100. The higher
		// record is kept.
		Assert.Equal(10700, mProfile.GetStagePlayerProfile(Stage.NSTAGE1).GetStageDifficulty(1).HighScore);

		Click(Find(HudMenu("NMenuEndGame"), "Home"));
		Frames(45);
		// Home returns to the main menu index with the loading manager gone and the play menu
		// open.
		Assert.Equal(Stage.NSTAGE_MAINMENU, NAppProfile.GetInstance().CurrentStageIndex);
		Assert.Null(LevelLoadManager.GetInstance());
		Assert.True(mPlayMenu.IsMenuOpened);
	}

	[Fact]
	public void TheCampaignEndMessageShowsOnceWhenEveryCampaignStageIsComplete()
	{
		FullVersion();
		// Stages 1 to 4 are marked complete on Normal, so winning stage 5 completes the campaign.
		for (Stage s = Stage.NSTAGE1; s <= Stage.NSTAGE4; s++)
			mProfile.GetStagePlayerProfile(s).GetStageDifficulty(1).mStageStatus = Status.STAGE_STATUS_COMPLETED;
		GameDirector gd = PlayStage(Stage.NSTAGE5, 1);
		EndStage(gd, true);
		NMenuEndCampaign campaign = (NMenuEndCampaign)HudMenu("NMenuEndCampaign");
		Assert.True(campaign.IsMenuOpened);
		Assert.True(campaign.mFullGO.activeSelf);
		Assert.False(campaign.mDemoGO.activeSelf);
		// This flag records that the message has been shown, which is why the later win opens the
		// results instead.
		Assert.True(mProfile.EndCampaignMessageDisplayed);
		Assert.False(HudMenu("NMenuEndGame").IsMenuOpened);

		Click(Find(campaign, "Close"));
		Frames(3);
		// Closing the campaign message leads on to the usual results menu.
		Assert.True(HudMenu("NMenuEndGame").IsMenuOpened);

		// The next win goes straight to the results.
		Click(Find(HudMenu("NMenuEndGame"), "Replay"));
		Frames(40);
		gd = TapIntoStage();
		EndStage(gd, true);
		Assert.True(HudMenu("NMenuEndGame").IsMenuOpened);
		Assert.False(HudMenu("NMenuEndCampaign").IsMenuOpened);
	}

	// ---- job 14: pause, restart, checkpoint ----

	[Fact]
	public void PauseStopsTheGameTimeAndResumeStartsIt()
	{
		GameDirector gd = PlayStage(Stage.NSTAGE1, 1);
		// Thirty frames of play give FlightTime a nonzero value before the pause.
		Frames(30);
		Click(mHud.mUIPauseButton);
		Frames(3);
		NMenuPause pause = (NMenuPause)HudMenu("NMenuPause");
		Assert.True(gd.IsPaused);
		Assert.True(pause.IsMenuOpened);
		Assert.Equal("Stage 1: Normal", pause.mStageInfoLabel.text);
		Assert.False(mHud.mUIPauseButton.activeSelf);
		float time = gd.mGameInstance.FlightTime;
		Frames(30);
		// While paused, thirty frames leave FlightTime exactly unchanged.
		Assert.Equal(time, gd.mGameInstance.FlightTime);

		Click(Find(pause, "Resume"));
		Frames(30);
		Assert.True(gd.IsGamePlaying);
		Assert.False(pause.IsMenuOpened);
		Assert.True(mHud.mUIPauseButton.activeSelf);
		// After resuming, the same thirty frames must advance FlightTime by more than 0.9 seconds.
		Assert.True(gd.mGameInstance.FlightTime > time + 0.9f);

		// The device's back key pauses too.
		Input.SetKey(KeyCode.Escape, true);
		Frames(3);
		Input.SetKey(KeyCode.Escape, false);
		Assert.True(gd.IsPaused);
	}

	[Theory]
	[InlineData("Restart", Stage.NSTAGE1)]
	[InlineData("Abort", Stage.NSTAGE_MAINMENU)]
	public void ThePauseMenuRestartsTheStageOrAbortsToTheMenu(string button, Stage next)
	{
		PlayStage(Stage.NSTAGE1, 1);
		Click(mHud.mUIPauseButton);
		Frames(3);
		Click(Find(HudMenu("NMenuPause"), button));
		Frames(60);
		Assert.Equal(next, NAppProfile.GetInstance().CurrentStageIndex);
		// Restart stays in a stage scene with a game director and no menu manager. Abort ends up
		// the other way round.
		Assert.Equal(next == Stage.NSTAGE1, GameDirector.GetInstance() != null);
		Assert.Equal(next != Stage.NSTAGE1, NMenuManager.GetInstance() != null);
	}

	[Theory]
	[InlineData("Checkpoint", 20)]
	[InlineData("Begin", 10)]
	public void ALostStageRestartsFromTheCheckpointOrTheBeginning(string button, int firstWave)
	{
		FullVersion();
		// The listener is added before the stage loads so that wave 10 is not missed.
		Messenger<int, int>.AddListener("Wave Event", (id, state) => { if (state == 0) mWaves.Add(id); });
		GameDirector gd = PlayStage(Stage.NSTAGE1, 1);
		Until(() => mWaves.Count == 2);
		Assert.Equal(new[] { 10, 20 }, mWaves);
		// Reaching the boss wave sets checkpoint 1 and shows the checkpoint label.
		Assert.Equal(1, gd.mGameInstance.mCheckpointID);
		Assert.True(mHud.mCheckpointLabel.gameObject.activeSelf);

		EndStage(gd, false);
		// After a loss, Replay opens the restart menu instead of reloading at once, unlike after a
		// win.
		Click(Find(HudMenu("NMenuEndGame"), "Replay"));
		Frames(3);
		Assert.True(HudMenu("RestartStageMenu").IsMenuOpened);
		Click(Find(HudMenu("RestartStageMenu"), button));
		Frames(40);
		// Clearing the list ensures that only the waves of the restarted stage are checked.
		mWaves.Clear();
		gd = TapIntoStage();
		Assert.Equal(button == "Checkpoint", gd.StartedFromCheckpoint);
		Until(() => mWaves.Count > 0);
		Assert.Equal(firstWave, mWaves[0]);
	}

	[Fact]
	public void ASavedGameLoadsItsStageAndBringsBackTheSavedState()
	{
		Messenger<int, int>.AddListener("Wave Event", (id, state) => { if (state == 0) mWaves.Add(id); });
		mProfile.UnlockStage(Stage.NSTAGE2, 1);
		// The saved game loads stage 2 through the loading scene, just as a launch does.
		NAppProfile.GetInstance().LoadSavedGame(new NSaveGameProfile(Stage.NSTAGE2, 1));
		GameDirector gd = TapIntoStage();
		Assert.Equal(Stage.NSTAGE2, NAppProfile.GetInstance().CurrentStageIndex);
		Until(() => mWaves.Count == 1);
		NProfileTable save = new NProfileTable();
		// The save is taken after wave 10 and before wave 20. The loaded state therefore runs wave
		// 20 again, giving 10, 20, 20.
		gd.SaveGame(save, "SG_");

		Until(() => mWaves.Count == 2);
		Assert.True(gd.LoadGame(save, "SG_"));
		Assert.True(gd.IsGamePlaying);
		Until(() => mWaves.Count == 3);
		Assert.Equal(new[] { 10, 20, 20 }, mWaves);
	}
}

using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 10 and 18: the stats, record, achievements and objectives menus showing the profile; and
/// the Play Games layer signing in, tying the profile, uploading and showing its boards.
/// </summary>
public class ProgressSocialTests : GameTest
{
	/// <summary>
	/// Set by MenuScene on each build and read by the tests afterwards.
	/// </summary>
	NMenuStats mStats;
	NMenuAchievements mAchievements;
	NMenuRecord mRecord;
	NAchievementPopup mPopup;

	public ProgressSocialTests() { ResetServices(); }

	// The sign-in stand-ins keep the service's state in private statics, as a running process does.
	static void ResetServices()
	{
		foreach (Type t in new[] { typeof(GPGManager), typeof(PlayGameServices), typeof(GameCenterBinding), typeof(GameCenterManager) })
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				// Read-only statics are emptied through their parameterless Clear. Any other
				// static is set to its type's default: a zeroed value type, or null.
				MethodInfo clear = f.FieldType.GetMethod("Clear", Type.EmptyTypes);
				if (f.IsInitOnly) clear.Invoke(f.GetValue(null), null);
				else f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			}
	}

	// A new run of the player: engine, singletons and services fresh, the same prefs file.
	static void NewRun()
	{
		// Compared with the NewRun in ProfileTests, this one also clears the menu manager, the
		// services and the event table, because a menu scene is built again afterwards.
		StandInPlayer.Reset();
		ResetServices();
		SetStatic(typeof(NAppProfile), "OnlyInstance", null);
		SetStatic(typeof(NPlatform), "NPlatformInstance", null);
		SetStatic(typeof(NInventoryManager), "ThisInstance", null);
		SetStatic(typeof(NMenuManager), "ThisInstance", null);
		SetStatic(typeof(NStageProfile), "mStageProfiles", null);
		MessengerInternal.eventTable.Clear();
	}

	static GameObject Go(string name, GameObject parent)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	static T Add<T>(GameObject parent, string name) where T : Component { return Go(name, parent).AddComponent<T>(); }

	/// <summary>
	/// The object stays inactive while build adds and wires components, so their Awake waits for
	/// activation. Passing active=false registers the prefab inactive, as is done for the ads
	/// manager.
	/// </summary>
	static void Prefab(string path, Action<GameObject> build, bool active = true)
	{
		GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
		go.SetActive(false);
		build(go);
		StandInPlayer.RegisterResource(path, go);
		go.SetActive(active);
	}

	static T Menu<T>(GameObject parent, NMenu owner, string name) where T : NMenu
	{
		GameObject go = Go(name, parent);
		go.AddComponent<Animation>();
		T menu = go.AddComponent<T>();
		menu.mMenuName = name;
		// The new menu is both parented under the given object and listed in its owner's
		// mChildMenus.
		owner.mChildMenus.Add(menu);
		return menu;
	}

	// The menu scene: NMenuManager (its Awake starts the app profile) with the stats menu and its
	// record and achievements panels, and the achievement popup.
	void MenuScene()
	{
		// The prefabs are registered before the scene activates, because NMenuManager's Awake
		// starts the app profile, as the note above says.
		Prefab("Prefab/Global/PFNAppProfile", go => go.AddComponent<NAppProfile>());
		Prefab("Prefab/Misc/PFAdsManager", go => go.AddComponent<NAdManager>(), false);
		Prefab("Prefab/NMenu/Stats/PFAchievementsBox", go =>
		{
			NMenuAchievementBox box = go.AddComponent<NMenuAchievementBox>();
			box.mBackground = Add<UISprite>(go, "BG");
			box.mSpritePic = Add<UISprite>(go, "Pic");
			box.mLabelName = Add<UILabel>(go, "Name");
			box.mLabelDesc = Add<UILabel>(go, "Desc");
			box.mLabelPoints = Add<UILabel>(go, "Points");
			go.AddComponent<UIDragPanelContents>();
		});
		Prefab("Prefab/Audio/PFAudioInstance", go => go.AddComponent<AudioInstance>());
		GameObject scene = new GameObject("Menus");
		// The whole tree is built under an inactive root and activated at once below, so every
		// component's fields are in place when its Awake runs.
		scene.SetActive(false);
		Go("PFAudioManager", scene).AddComponent<AudioManager>();
		Go("LevelData", scene).AddComponent<NLevelData>();
		NMenu root = Go("MenuRoot", scene).AddComponent<NMenu>();
		root.mMenuName = "MenuRoot";
		mStats = Menu<NMenuStats>(root.gameObject, root, "NMenuStats");
		GameObject stats = mStats.gameObject;
		mStats.mRecordLabel = Add<UILabel>(stats, "Title");
		mStats.mLeaderboardsLabel = Add<UILabel>(stats, "LeaderboardsLabel");
		mStats.mAchievementsLabel = Add<UILabel>(stats, "AchievementsLabel");
		mStats.mButtonPanelAnimation = Add<Animation>(stats, "Buttons");
		mStats.mGooglePlayControllerGO1 = Go("Controller1", stats);
		mStats.mGooglePlayControllerGO2 = Go("Controller2", stats);
		mRecord = Menu<NMenuRecord>(stats, mStats, "NMenuRecord");
		mRecord.mMenuButtonBG = Add<UISprite>(stats, "RecordButtonBG");
		// Thirteen entries, indices 0 to 12; the record test reads several of them, the last being
		// 12.
		mRecord.mRecordEntries = new NMenuRecordEntry[13];
		for (int i = 0; i < 13; i++)
		{
			NMenuRecordEntry e = mRecord.mRecordEntries[i] = Add<NMenuRecordEntry>(mRecord.gameObject, "Entry" + i);
			e.mLabel = Add<UILabel>(e.gameObject, "Label");
			e.mValue = Add<UILabel>(e.gameObject, "Value");
		}
		mAchievements = Menu<NMenuAchievements>(stats, mStats, "NMenuAchievements");
		mAchievements.mMenuButtonBG = Add<UISprite>(stats, "AchievementsButtonBG");
		mAchievements.mDragPanel = Add<UIDraggablePanel>(mAchievements.gameObject, "Panel");
		mAchievements.mGrid = Add<UIGrid>(mAchievements.mDragPanel.gameObject, "Grid");
		GameObject popup = Go("AchievementPopup", scene);
		popup.AddComponent<Animation>();
		mPopup = popup.AddComponent<NAchievementPopup>();
		mPopup.mNameLabel = Add<UILabel>(popup, "Name");
		// The manager is added last and gets its root and popup before the tree is activated.
		NMenuManager manager = Go("NMenuManager", scene).AddComponent<NMenuManager>();
		manager.mMenuRoot = root;
		manager.mAchievementPopup = mPopup;
		scene.SetActive(true);
		// Two frames let the scene's start-up run before the test continues.
		Frames(2);
	}

	void OpenStats()
	{
		NMenuManager.GetInstance().OpenMenu("NMenuStats", true);
		Frames(2);
	}

	// The first run, in the editor and signed in nowhere: the first profile earns an achievement
	// and scores on stage 1; both wait for upload.
	void PlayOffline()
	{
		StandInPlayer.SetPlatform(RuntimePlatform.WindowsEditor);
		MenuScene();
		NPlayerProfile p = NAppProfile.GetInstance().ActivePlayerProfile;
		// Passing FreighterKillMark in one call earns "freighterHater". Because nothing is signed
		// in, the later tests show it is still waiting for upload after a save.
		p.AchievementsProfile.UpdateFreigherKills(NAchievementsProfile.FreighterKillMark);
		NStagePlayerProfile stage = p.GetStagePlayerProfile(NStageProfile.NStageIndex.NSTAGE1);
		stage.AddScore(5000);
		// With no sign-in, the 5000 stays queued for upload. SavedScoreToUpload later reads it as
		// 5000 in demo mode and as 0 after a signed-in start.
		stage.UploadNextScore();
		NAppProfile.GetInstance().SaveAll(true);
	}

	static int SavedScoreToUpload()
	{
		// Saves first so the stored string matches memory, then reads slot 0's table straight from
		// PlayerPrefs. The key is "STG" plus stage 1's enum value plus "_UP", and -1 means the key
		// is absent.
		NAppProfile.GetInstance().SaveAll(true);
		NProfileTable table = new NProfileTable();
		table.Deserialize(PlayerPrefs.GetString(NPlayerProfile.GetStorageKey(0), ""));
		return table.GetInt("STG" + (int)NStageProfile.NStageIndex.NSTAGE1 + "_UP", -1);
	}

	[Fact]
	public void PlayerSignsInTiesTheProfileUploadsAndShowsBoards()
	{
		PlayOffline();
		NewRun();
		MenuScene();
		NPlayerProfile p = NAppProfile.GetInstance().ActivePlayerProfile;
		// After the second start the profile is tied to the OS user name, and the achievement and
		// score left pending offline read as cleared.
		Assert.Equal(Environment.UserName, p.PlayerID);
		Assert.False(p.AchievementsProfile.GetAchievementByID("freighterHater").mRequiresUpload);
		Assert.Equal(0, SavedScoreToUpload());

		OpenStats();
		Assert.Equal("Leaderboards", mStats.mLeaderboardsLabel.text);
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			mStats.OnLeaderboardsButton();
			mStats.OnAchievementsButton();
		}
		finally { Console.SetOut(console); }
		Assert.Contains("PlayGameServices: show leaderboards", log.ToString());
		Assert.Contains("PlayGameServices: show achievements", log.ToString());
		// When signed in, the achievements button shows the service's list instead of opening the
		// in-game panel.
		Assert.False(mAchievements.IsMenuOpening || mAchievements.IsMenuOpened);
	}

	[Fact]
	public void StatsRecordAndAchievementsShowTheProfileAndAnAchievementEarnedInPlay()
	{
		StandInPlayer.SetPlatform(RuntimePlatform.WindowsEditor);
		MenuScene();
		NPlayerProfile p = NAppProfile.GetInstance().ActivePlayerProfile;
		p.AddFlightTime(3725);
		p.AddTotalKills(321);
		p.AddEJGameCollected(2500);
		p.AddShockwaveKills(12);
		p.GetStagePlayerProfile(NStageProfile.NStageIndex.NSTAGE1).AddScore(4000);
		p.GetStagePlayerProfile(NStageProfile.NStageIndex.NSTAGE2).AddScore(2500);
		// One kill short of the mark earns nothing, so the popup label stays empty; null counts as
		// empty here.
		p.AchievementsProfile.UpdateFreigherKills(NAchievementsProfile.FreighterKillMark - 1);
		Assert.Equal("", mPopup.mNameLabel.text ?? "");
		p.AchievementsProfile.UpdateFreigherKills(1);
		// The popup is checked only after frames have run.
		Frames(10);
		Assert.Equal("Freighter Hater", mPopup.mNameLabel.text);
		Assert.True(mPopup.gameObject.activeSelf);

		OpenStats();
		Assert.Equal("J.A.M. Record", mStats.mLeaderboardsLabel.text);
		string[] shown = Array.ConvertAll(mRecord.mRecordEntries, e => e.mLabel.text + " " + e.mValue.text);
		// 6500 is 4000 + 2500, the two stage scores.
		Assert.Equal("Total points: 6500", shown[0]);
		// 3725 seconds is 3600 + 120 + 5, shown as 1h 2m 5s.
		Assert.Equal("Flight Time: 1h 2m 5s", shown[1]);
		Assert.Equal("Enerjules Collected: 2500", shown[2]);
		Assert.Equal("Kills: 321", shown[4]);
		Assert.Equal("Total Shockwave Kills: 12", shown[12]);

		mStats.OnAchievementsButton();
		Frames(2);
		Assert.True(mAchievements.IsMenuOpened);
		// Opening achievements closes the record panel and changes the title in mRecordLabel to
		// "Achievements".
		Assert.False(mRecord.IsMenuOpening || mRecord.IsMenuOpened);
		Assert.Equal("Achievements", mStats.mRecordLabel.text);
		Assert.Equal(p.AchievementsProfile.NumberOfAchievements, mAchievements.mAchievementBoxes.Count);
		NMenuAchievementBox earned = mAchievements.mAchievementBoxes.Find(b => b.mLabelName.text == "Freighter Hater");
		NMenuAchievementBox other = mAchievements.mAchievementBoxes.Find(b => b.mLabelName.text == "Pew Pew");
		// One box is created per achievement. The earned one is drawn fully opaque, while an
		// unearned one has its background alpha below half.
		Assert.Equal("30", earned.mLabelPoints.text);
		Assert.Equal(1.0f, earned.mBackground.color.a);
		Assert.True(other.mBackground.color.a < 0.5f);
	}

	[Fact]
	public void AStageStartedWithTwoModulesEarnsDeckedOut()
	{
		StandInPlayer.SetPlatform(RuntimePlatform.WindowsEditor);
		MenuScene();
		NPlayerProfile p = NAppProfile.GetInstance().ActivePlayerProfile;
		NInventoryVehicleProfile jet = p.ActiveVehicleProfile;
		string[] modules = { NInventoryManager.NITEM_MODULE_SHIELD, NInventoryManager.NITEM_MODULE_SHOCKWAVE };
		for (int i = 0; i < modules.Length; i++)
		{
			Assert.False(p.AchievementsProfile.GetAchievementByID("deckedOut").mAchieved);
			NInventoryModuleProfile module = (NInventoryModuleProfile)NInventoryManager.GetInstance().CreateInventoryItemProfile(modules[i]);
			p.AddItemToInventory(module);
			// Modules go into slots 1 and then 3 (1 + 2 * i). OnPlayStage with one module equipped
			// leaves deckedOut unearned; with the second equipped it is earned.
			jet.EquipModuleAt(1 + 2 * i, module);
			p.AchievementsProfile.OnPlayStage(p);
		}
		Assert.True(p.AchievementsProfile.GetAchievementByID("deckedOut").mAchieved);
	}

	[Fact]
	public void DemoStaysSignedOutKeepsUploadsWaitingAndShowsItsOwnPanels()
	{
		PlayOffline();
		NewRun();
		// Setting DEMO_MODE between the runs keeps the second start signed out: PlayerID is empty,
		// the achievement is still pending, and 5000 is still queued.
		NAppProfile.DEMO_MODE = true;
		MenuScene();
		NPlayerProfile p = NAppProfile.GetInstance().ActivePlayerProfile;
		Assert.Equal("", p.PlayerID);
		Assert.True(p.AchievementsProfile.GetAchievementByID("freighterHater").mRequiresUpload);
		Assert.Equal(5000, SavedScoreToUpload());

		OpenStats();
		Assert.Equal("J.A.M. Record", mStats.mLeaderboardsLabel.text);
		// Signed out, the stats menu opens the record panel, and its two buttons switch between
		// the local record and achievements panels.
		Assert.True(mRecord.IsMenuOpened);
		mStats.OnAchievementsButton();
		Frames(2);
		Assert.True(mAchievements.IsMenuOpened);
		mStats.OnLeaderboardsButton();
		Frames(2);
		Assert.True(mRecord.IsMenuOpened);
		Assert.Equal("J.A.M. Record", mStats.mRecordLabel.text);
	}

	// The stage's HUD holds the pause menu and the objectives menu the pause menu leads to.
	static NMenuObjectives AddPauseAndObjectives(StageScene s)
	{
		NMenu root = s.HUD.mMenuRoot;
		NMenuPause pause = Go("NMenuPause", root.gameObject).AddComponent<NMenuPause>();
		pause.mMenuName = "NMenuPause";
		pause.mSoundSlider = Add<UISlider>(pause.gameObject, "Sound");
		pause.mInputSlider = Add<UISlider>(pause.gameObject, "Input");
		pause.mInputLabel = Add<UILabel>(pause.gameObject, "InputLabel");
		pause.mStageInfoLabel = Add<UILabel>(pause.gameObject, "StageInfo");
		pause.mBG = Add<UISprite>(pause.gameObject, "BG");
		pause.mPauseItemsGO = Go("Items", pause.gameObject);
		pause.mDemoButton = Go("Demo", pause.gameObject);
		pause.mRestartButton = Go("Restart", pause.gameObject);
		// The pause menu is placed first among the root's children.
		root.mChildMenus.Insert(0, pause);
		NMenuObjectives objectives = Menu<NMenuObjectives>(root.gameObject, root, "NMenuObjectives");
		objectives.mRank = Add<UILabel>(objectives.gameObject, "Rank");
		// mStars and mObjectiveBoxes already have their lengths, so these loops fill the existing
		// arrays.
		for (int i = 0; i < objectives.mStars.Length; i++) objectives.mStars[i] = Add<UISprite>(objectives.gameObject, "Star" + i);
		for (int i = 0; i < objectives.mObjectiveBoxes.Length; i++)
		{
			GameObject go = Go("Box" + i, objectives.gameObject);
			go.AddComponent<Animation>();
			NMenuObjectiveBox box = objectives.mObjectiveBoxes[i] = go.AddComponent<NMenuObjectiveBox>();
			box.mDescriptionText = Add<UILabel>(go, "Desc");
			box.mProgressText = Add<UILabel>(go, "Progress");
			box.mSlider = Add<UISlider>(go, "Slider");
			box.mParentMenu = objectives;
		}
		// Both menus start closed, so only the HUD calls below open them.
		pause.NClose();
		objectives.NClose();
		return objectives;
	}

	// Plays until the pause menu opens, and goes on to the objectives from it.
	static NMenuObjectives PauseForObjectives(StageScene s)
	{
		NMenuObjectives objectives = AddPauseAndObjectives(s);
		Frames(100);
		s.HUD.LaunchPauseMenu();
		Frames(3);
		s.HUD.OnObjectivesOpenButton();
		Frames(3);
		Assert.True(objectives.IsMenuOpened);
		// The director stays paused while the objectives menu is open.
		Assert.True(s.Director.IsPaused);
		return objectives;
	}

	static string Stars(NMenuObjectives menu)
	{
		// A hidden star adds nothing, a gold one adds "*", and any other sprite adds "o"; for
		// example "**o" means two gold stars and one unfilled.
		return string.Concat(Array.ConvertAll(menu.mStars, st => !st.gameObject.activeSelf ? "" : st.spriteName == "GoldStar" ? "*" : "o"));
	}

	[Fact]
	public void ObjectivesCompletedInAStageGiveStarsThatRaiseTheRank()
	{
		StageScene s = new StageScene((StageScene.Alien, 1));
		NPlayerProfile p = NAppProfile.GetInstance().ActivePlayerProfile;
		// as saved after earlier stages: three objectives active, the enerjules one nearly done
		NProfileTable saved = new NProfileTable();
		foreach (string id in new[] { "oj_coll_ej1", "oj_nohit1", "oj_noshock1" })
			saved.SetInt("NOBJT__cmp_" + id, (int)NObjectivesProfile.NObjectiveState.NOBJ_ACTIVE);
		// The keys follow the layout LoadAll reads: "NOBJT__cmp_" plus the id holds the state, and
		// "NOBJT_" plus the id holds the progress. 4990 leaves 10 to go of the 5000 goal.
		saved.SetInt("NOBJT_oj_coll_ej1", 4990);
		p.ObjectivesProfile.LoadAll(saved);

		NMenuObjectives menu = PauseForObjectives(s);
		Assert.Equal("Cadet", menu.mRank.text);
		Assert.Equal("ooo", Stars(menu));
		Assert.Equal("Collect 5000 Enerjules.", menu.mObjectiveBoxes[0].mDescriptionText.text);
		Assert.Equal("4990/5000", menu.mObjectiveBoxes[0].mProgressText.text);
		s.HUD.OnObjectivesCloseButton();
		Frames(3);
		s.HUD.LaunchPauseMenu();
		// A touch at (800, 320) is set before play resumes. The loop runs at most 400 frames,
		// stops once the game ends, and the stage must end in victory.
		Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(800, 320), phase = TouchPhase.Began, deltaTime = 1.0f / 30.0f });
		for (int i = 0; i < 400 && !s.Director.IsGameEnded; i++) Frames(1);
		Assert.True(s.Director.IsVictory);
		// The three objectives finished in play are counted as pending completion, not yet as
		// completed.
		Assert.Equal(3, p.ObjectivesProfile.NumPendingCompleted);

		// the next time the stage is played, the pause menu's objectives show the stars and the rank
		Application.LoadLevel("P9_Stage1");
		Frames(1);
		menu = PauseForObjectives(s);
		Assert.Equal("Cadet", menu.mRank.text);
		Assert.Equal("***", Stars(menu));
		// Progress keeps counting past the goal: the 4990 saved plus 25 collected in play gives
		// 5015.
		Assert.Equal("5015/5000", menu.mObjectiveBoxes[0].mProgressText.text);
		s.HUD.OnObjectivesCloseButton();
		Frames(3);
		// Closing and reopening turns the three pending objectives into completions. That raises
		// the rank from Cadet to Airman (PlayerRank 1), and the stars read "ooo" again.
		s.HUD.OnObjectivesOpenButton();
		Frames(3);
		Assert.Equal("Airman", menu.mRank.text);
		Assert.Equal(1, p.PlayerRank);
		Assert.Equal("ooo", Stars(menu));
		Assert.Equal(3, p.ObjectivesProfile.NumCompleted);

		// a band with one objective left, of two done: one before, one pending from the last stage
		s.HUD.OnObjectivesCloseButton();
		Frames(3);
		// PlayerRank goes back to 0 and a fresh table is loaded with one objective completed, one
		// pending and one active.
		p.PlayerRank = 0;
		saved = new NProfileTable();
		saved.SetInt("NOBJT__cmp_oj_coll_ej1", (int)NObjectivesProfile.NObjectiveState.NOBJ_COMPLETED);
		saved.SetInt("NOBJT__cmp_oj_nohit1", (int)NObjectivesProfile.NObjectiveState.NOBJ_PENDING_COMPLETED);
		saved.SetInt("NOBJT__cmp_oj_noshock1", (int)NObjectivesProfile.NObjectiveState.NOBJ_ACTIVE);
		p.ObjectivesProfile.LoadAll(saved);
		s.HUD.OnObjectivesOpenButton();
		Frames(3);
		Assert.Equal("Cadet", menu.mRank.text);
		// Under Cadet, the completed and the pending objective both show gold and the active one
		// does not, giving "**o".
		Assert.Equal("**o", Stars(menu));
	}
}

/*
 * Drives the loading and menu scenes through whole flows: loading to the title, creating,
 * switching and deleting player profiles, the title and play menus, and the options. The
 * constructor registers prefabs the game loads by path, along with scene builders. When the game
 * loads P9_LoadingScreen or P9_NMenu, BuildLoadingScene or BuildMenuScene creates the objects and
 * fills the fields the tests read. Buttons are recorded in mButtons under "menu/button" keys, so
 * Click can send OnClick by name and then run 20 frames. Tests begin with AskFor or LoadMenu,
 * because the scene fields stay null until the game loads a scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 1 (loading screen to the title), 2 (player profiles), 4 (title and play menus) and
/// 5 (options), with the loading and menu scenes built as they hold their objects.
/// </summary>
public class MenuTests : GameTest
{
	LevelLoadManager mLoader;
	NMenuManager mManager;
	NMenuTitle mTitle;
	NMenuPlay mPlay;
	NMenuOptions mOptions;
	NMenuInfo mInfo;
	NMenuProfileSelect mSelect;
	NMenuPopup mDeletePopup;
	NMenuPopupOK mMismatchPopup;
	readonly Dictionary<string, GameObject> mButtons = new Dictionary<string, GameObject>();

	public MenuTests()
	{
		// Clears the static player on PlayGameServices before and after each test, so a value left
		// by one test does not reach the next.
		SetStatic(typeof(PlayGameServices), "sPlayer", null);
		// Engine assets the game loads by path.
		Prefab("Prefab/Global/PFNAppProfile", go => go.AddComponent<NAppProfile>());
		Prefab("Prefab/Misc/PFAdsManager", go => go.AddComponent<NAdManager>());
		// A clicked slot sends OnProfileSelect to itself, and its Delete child sends
		// OnProfileDelete to the slot.
		Prefab("Prefab/NMenu/ProfileSelect/PFNMenuProfileSlot", go =>
		{
			NMenuProfileSlot slot = go.AddComponent<NMenuProfileSlot>();
			slot.mBGSprite = go.AddComponent<UISprite>();
			slot.mLabelSlotName = Child(go.transform, "Name").AddComponent<UILabel>();
			slot.mLabelSlotTime = Child(go.transform, "Time").AddComponent<UILabel>();
			Message(go, go, "OnProfileSelect");
			slot.mButtonDelete = Button(go.transform, "Delete", go, "OnProfileDelete").AddComponent<UIButton>();
		});
		StandInPlayer.RegisterScene("P9_LoadingScreen", BuildLoadingScene);
		StandInPlayer.RegisterScene("P9_NMenu", BuildMenuScene);
		// The stage scenes are registered with null, since the tests only check their names.
		StandInPlayer.RegisterScene("P9_Stage1", null);
		StandInPlayer.RegisterScene("P9_Stage4", null);
	}

	public override void Dispose()
	{
		SetStatic(typeof(PlayGameServices), "sPlayer", null);
		base.Dispose();
	}

	#region scene objects

	static void Prefab(string path, Action<GameObject> build)
	{
		// Names the object after the last path segment, as the info tests' helper does.
		GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
		// Built while inactive, so Unity holds back the components' Awake until every field is
		// wired; then it is registered and activated.
		go.SetActive(false);
		build(go);
		StandInPlayer.RegisterResource(path, go);
		go.SetActive(true);
	}

	static GameObject Child(Transform parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go;
	}

	static void Message(GameObject go, GameObject target, string functionName)
	{
		UIButtonMessage m = go.AddComponent<UIButtonMessage>();
		m.target = target;
		m.functionName = functionName;
	}

	// A button: its label under it, and a message to its menu on click.
	GameObject Button(Transform parent, string name, GameObject target, string functionName)
	{
		GameObject go = Child(parent, name);
		Child(go.transform, "Label").AddComponent<UILabel>();
		Message(go, target, functionName);
		// Keyed by target name and button name, e.g. "NMenuTitle/Play"; a later button with the
		// same key replaces the earlier one.
		mButtons[target.name + "/" + name] = go;
		return go;
	}

	static UILabel Label(GameObject button)
	{
		// Relies on Button creating the label as the first child.
		return button.transform.GetChild(0).GetComponent<UILabel>();
	}

	static void Anim(GameObject go, params string[] clips)
	{
		Animation a = go.AddComponent<Animation>();
		// Every clip lasts 0.2 s, which bounds how long a menu takes to open or close.
		foreach (string c in clips) a.AddClip(new AnimationClip { length = 0.2f }, c);
	}

	static T Menu<T>(NMenu parent, string name, params string[] clips) where T : NMenu
	{
		// With no parent the menu sits at the scene root; with one it is a transform child and is
		// also listed in the parent's mChildMenus.
		GameObject go = Child(parent != null ? parent.transform : null, name);
		// Menus given no clip names get no Animation component.
		if (clips.Length > 0) Anim(go, clips);
		T menu = go.AddComponent<T>();
		menu.mMenuName = name;
		if (parent != null) parent.mChildMenus.Add(menu);
		return menu;
	}

	static UISlider Slider(Transform parent, string name, GameObject receiver, string functionName)
	{
		UISlider s = Child(parent, name).AddComponent<UISlider>();
		s.eventReceiver = receiver;
		s.functionName = functionName;
		return s;
	}

	/// <summary>
	/// Runs when the game loads P9_LoadingScreen. Wires the loading manager to a UI root,
	/// background, a loading group holding the status label, colour tween and progress slider, a
	/// tip label and a tutorial object.
	/// </summary>
	void BuildLoadingScene()
	{
		GameObject root = new GameObject("UIRoot");
		root.AddComponent<UIRoot>();
		mLoader = Child(root.transform, "LevelLoadManager").AddComponent<LevelLoadManager>();
		mLoader.mUIRoot = root;
		// One second of fade.
		mLoader.mFadeTime = 1f;
		mLoader.mBG = Child(root.transform, "BG").AddComponent<UISlicedSprite>();
		mLoader.mLoadingTransform = Child(root.transform, "Loading").transform;
		mLoader.mStatusLabel = Child(mLoader.mLoadingTransform, "Status").AddComponent<UILabel>();
		mLoader.mLoadingTweenColor = mLoader.mStatusLabel.gameObject.AddComponent<TweenColor>();
		mLoader.mProgressSlider = Child(mLoader.mLoadingTransform, "Progress").AddComponent<UISlider>();
		mLoader.mTipLabel = Child(root.transform, "Tip").AddComponent<UILabel>();
		mLoader.mTutorial = Child(root.transform, "Tutorial");
	}

	void BuildMenuScene()
	{
		new GameObject("LevelData").AddComponent<NLevelData>();
		GameObject managerGO = new GameObject("NMenuManager");
		// The manager object stays inactive until the end of the method, so the components under
		// it wake only once the whole menu tree and popup are wired.
		managerGO.SetActive(false);
		mManager = managerGO.AddComponent<NMenuManager>();
		NMenu root = Menu<NMenu>(null, "NMenuRoot");
		root.transform.parent = managerGO.transform;
		mManager.mMenuRoot = root;
		GameObject popup = Child(managerGO.transform, "AchievementPopup");
		Anim(popup);
		mManager.mAchievementPopup = popup.AddComponent<NAchievementPopup>();
		mManager.mAchievementPopup.mNameLabel = Child(popup.transform, "Name").AddComponent<UILabel>();

		mTitle = Menu<NMenuTitle>(root, "NMenuTitle", "NMenuTitleIn", "NMenuTitleOut");
		foreach (string b in new[] { "Play", "Hangar", "Options", "Info" })
			Button(mTitle.transform, b, mTitle.gameObject, "On" + b + "Button");

		mPlay = Menu<NMenuPlay>(root, "NMenuPlay");
		mPlay.mProfileBarGO = Child(mPlay.transform, "ProfileBar");
		// The profile bar and the hangar background animate apart from the play menu itself, which
		// has no clips.
		Anim(mPlay.mProfileBarGO, "NMenuProfileBarIn", "NMenuProfileBarOut");
		mPlay.mHangarBGGo = Child(mPlay.transform, "HangarBG");
		Anim(mPlay.mHangarBGGo, "NMenuHangarBGIn", "NMenuHangarBGOut");
		mPlay.mLabelRank = Child(mPlay.mProfileBarGO.transform, "Rank").AddComponent<UILabel>();
		mPlay.mLabelEnerjules = Child(mPlay.mProfileBarGO.transform, "Enerjules").AddComponent<UILabel>();
		mPlay.mButtonStage = Button(mPlay.transform, "Stage", mPlay.gameObject, "OnStageButton");
		mPlay.mButtonHangar = Button(mPlay.transform, "Hangar", mPlay.gameObject, "OnHangarButton");
		mPlay.mButtonStore = Button(mPlay.transform, "Store", mPlay.gameObject, "OnStoreButton");
		mPlay.mButtonStats = Button(mPlay.transform, "Stats", mPlay.gameObject, "OnStatsButton");
		mPlay.mButtonMainMenu = Button(mPlay.transform, "MainMenu", mPlay.gameObject, "OnMainMenuButton");
		// The tabs' own contents are other jobs; here they only open and close.
		foreach (string tab in new[] { "NMenuStage", "NMenuNewHangar", "NMenuStore", "NMenuStats" })
			Menu<NMenu>(mPlay, tab);

		mOptions = Menu<NMenuOptions>(root, "NMenuOptions", "OptionsPanelAnimationIn", "OptionsPanelAnimationOut");
		GameObject og = mOptions.gameObject;
		// Both sliders and the checkbox report to the options menu, which handles each by function
		// name.
		mOptions.mSoundSlider = Slider(og.transform, "Sound", og, "OnSoundSliderChange");
		mOptions.mInputSensitivityGO = Child(og.transform, "InputSensitivity");
		mOptions.mInputSensitivitySlider = Slider(mOptions.mInputSensitivityGO.transform, "Slider", og, "OnInputSliderChange");
		mOptions.mHQCheckbox = Child(og.transform, "HQ").AddComponent<UICheckbox>();
		mOptions.mHQCheckbox.eventReceiver = og;
		mOptions.mHQCheckbox.functionName = "OnHQGraphics";
		foreach (string b in new[] { "Back", "ResetProfile", "SwitchProfile" })
			Button(og.transform, b, og, "On" + b + "Button");

		// Info reuses the options clip names. Only news and credits get colliders and backgrounds,
		// and its three pages are empty menus.
		mInfo = Menu<NMenuInfo>(root, "NMenuInfo", "OptionsPanelAnimationIn", "OptionsPanelAnimationOut");
		mInfo.mNewsGO = Child(mInfo.transform, "News");
		mInfo.mGamesGO = Child(mInfo.transform, "Games");
		mInfo.mCreditsGO = Child(mInfo.transform, "Credits");
		mInfo.mNewsGO.AddComponent<BoxCollider>();
		mInfo.mCreditsGO.AddComponent<BoxCollider>();
		mInfo.mNewsBG = Child(mInfo.mNewsGO.transform, "BG").AddComponent<UISprite>();
		mInfo.mCreditsBG = Child(mInfo.mCreditsGO.transform, "BG").AddComponent<UISprite>();
		Button(mInfo.transform, "Close", mInfo.gameObject, "OnCloseButton");
		foreach (string page in new[] { "NMenuInfoNews", "NMenuInfoGames", "NMenuInfoCredits" })
			Menu<NMenu>(mInfo, page);

		mSelect = Menu<NMenuProfileSelect>(root, "NMenuProfileSelect", "OptionsPanelAnimationIn", "OptionsPanelAnimationOut");
		mSelect.mPanelAlpha = mSelect.gameObject.AddComponent<UIPanel>();
		mSelect.mGrid = Child(mSelect.transform, "Grid").AddComponent<UIGrid>();
		// Both popups are child menus of the profile-select menu.
		mDeletePopup = Menu<NMenuPopup>(mSelect, "NMenuProfileDeletePopup", "NMenuPopupIn", "NMenuPopupOut");
		mDeletePopup.mLabelDescription = Child(mDeletePopup.transform, "Description").AddComponent<UILabel>();
		mDeletePopup.mCancelGO = Button(mDeletePopup.transform, "Cancel", mDeletePopup.gameObject, "OnButtonCancel");
		mDeletePopup.mConfirmGO = Button(mDeletePopup.transform, "Confirm", mDeletePopup.gameObject, "OnButtonConfirm");
		// The button labels come from Label, which reads the first child Button made.
		mDeletePopup.mLabelCancel = Label(mDeletePopup.mCancelGO);
		mDeletePopup.mLabelConfirm = Label(mDeletePopup.mConfirmGO);
		mMismatchPopup = Menu<NMenuPopupOK>(mSelect, "NMenuProfileMismatchPopup", "NMenuPopupIn", "NMenuPopupOut");
		mMismatchPopup.mLabelDescription = Child(mMismatchPopup.transform, "Description").AddComponent<UILabel>();
		mMismatchPopup.mLabelOK = Label(Button(mMismatchPopup.transform, "OK", mMismatchPopup.gameObject, "OnButtonOK"));

		managerGO.SetActive(true);
	}

	#endregion

	#region driving

	// The game as the start leaves it: profile loaded, the next scene asked for through the loading scene.
	static void AskFor(NStageProfile.NStageIndex stage, int difficulty)
	{
		// Initializes the app profile, then asks for the stage through the loading scene, as the
		// game does at start.
		NAppProfile.InitializeNAppProfile(true);
		NAppProfile.GetInstance().SetNextStageNameDifficulty(stage, difficulty);
		NAppProfile.GetInstance().LoadNextStage();
	}

	static void LoadMenu()
	{
		AskFor(NStageProfile.NStageIndex.NSTAGE_MAINMENU, 1);
		// The first test shows the title open after 14 frames, so 20 leaves room to spare.
		Frames(20);
	}

	void Click(string button)
	{
		// Sends OnClick as a touch would reach the button, then runs 20 frames so the menu
		// transitions finish.
		mButtons[button].SendMessage("OnClick");
		Frames(20);
	}

	NMenuProfileSlot[] Slots()
	{
		// The tests index the array as slots 1 to 3 in the grid's child order.
		return mSelect.mGrid.GetComponentsInChildren<NMenuProfileSlot>();
	}

	static string State(NMenu m)
	{
		// The first true flag wins, checked in the order opening, opened, closing, closed; "None"
		// if none holds.
		return m.IsMenuOpening ? "Opening" : m.IsMenuOpened ? "Opened" : m.IsMenuClosing ? "Closing" : m.IsMenuClosed ? "Closed" : "None";
	}

	static void PressBack()
	{
		// Escape is held for exactly one frame, then released, and 20 frames let the transition
		// finish.
		Input.SetKey(KeyCode.Escape, true);
		Frames(1);
		Input.SetKey(KeyCode.Escape, false);
		Frames(20);
	}

	static string Prefs(string key)
	{
		// Returns null when the key was never set.
		return PlayerPrefs.GetString(key, null);
	}

	#endregion

	[Fact]
	public void TheLoadingScreenLoadsTheMenuSceneAndTheTitleOpens()
	{
		AskFor(NStageProfile.NStageIndex.NSTAGE_MAINMENU, 1);
		Frames(2);
		// Two frames in, the loading screen has begun loading the menu scene, with zero progress
		// and the tip hidden.
		Assert.Equal("Loading", mLoader.mStatusLabel.text);
		Assert.Equal(0f, mLoader.mProgressSlider.sliderValue);
		Assert.False(mLoader.mTipLabel.gameObject.activeSelf);
		Assert.Equal("P9_NMenu", Application.loadedLevelName);
		Assert.Equal(NStageProfile.NStageIndex.NSTAGE_MAINMENU, NAppProfile.GetInstance().CurrentStageIndex);

		Frames(1);
		Assert.Equal(1f, mLoader.mProgressSlider.sliderValue);
		// Once progress reaches 1, the loading manager is destroyed; Unity's overloaded == makes a
		// destroyed object compare equal to null.
		Assert.True(mLoader == null);
		Assert.True(mManager.mMenuRoot.IsMenuOpened);
		Frames(1);
		// The title starts opening one frame after the root menu opens.
		Assert.True(mTitle.IsMenuOpening);
		Assert.True(mTitle.animation.IsPlaying("NMenuTitleIn"));
		Frames(10);
		Assert.True(mTitle.IsMenuOpened);
		Assert.False(mPlay.gameObject.activeSelf);
	}

	[Fact]
	public void PlayWithNoProfileMakesANewProfileAndGoesOnToThePlayMenu()
	{
		LoadMenu();
		Click("NMenuTitle/Play");
		Assert.True(mSelect.IsMenuOpened);
		Assert.False(mTitle.gameObject.activeSelf);
		Assert.Equal(new[] { "Slot 1: Empty", "Slot 2: Empty", "Slot 3: Empty" }, Array.ConvertAll(Slots(), s => s.mLabelSlotName.text));
		// Empty slots show no delete button.
		Assert.All(Slots(), s => Assert.False(s.mButtonDelete.gameObject.activeSelf));

		// Clicking an empty slot makes a profile for the signed-in social user, stores it under
		// slot 0 and opens the play menu on its stage tab.
		Slots()[0].SendMessage("OnClick");
		Frames(20);
		NPlayerProfile profile = NAppProfile.GetInstance().ActivePlayerProfile;
		Assert.Equal(0, profile.SlotIndex);
		Assert.Equal(NAppProfile.GetInstance().ActiveSocial.UserName, profile.PlayerName);
		Assert.Equal(NAppProfile.GetInstance().ActiveSocial.UserID, profile.PlayerID);
		Assert.Equal(0, PlayerPrefs.GetInt(NPlayerProfileManager.KeyActiveProfileSlot, -1));
		Assert.NotEmpty(Prefs("JAMPlayerProfile0"));
		Assert.True(mPlay.IsMenuOpened);
		Assert.False(mSelect.gameObject.activeSelf);
		Assert.True(mPlay.GetChildMenu("NMenuStage").IsMenuOpened);
		Assert.Equal(profile.PlayerEJUnused.ToString(), mPlay.mLabelEnerjules.text);
	}

	[Fact]
	public void ASecondProfileIsListedAndDeletingAsksFirst()
	{
		LoadMenu();
		Click("NMenuTitle/Play");
		Slots()[0].SendMessage("OnClick");
		Frames(20);
		Click("NMenuPlay/MainMenu");
		Click("NMenuTitle/Options");
		Click("NMenuOptions/SwitchProfile");
		Assert.True(mSelect.IsMenuOpened);
		string name = NAppProfile.GetInstance().ActiveSocial.UserName;
		Assert.Equal("Slot 1: " + name, Slots()[0].mLabelSlotName.text);
		// Picked from options, so selecting returns to options rather than to the play menu.
		Slots()[1].SendMessage("OnClick");
		Frames(20);
		Assert.Equal(1, NAppProfile.GetInstance().ActivePlayerProfile.SlotIndex);
		Assert.True(mOptions.IsMenuOpened);

		Click("NMenuOptions/SwitchProfile");
		NMenuProfileSlot[] slots = Slots();
		Assert.Equal(new[] { "Slot 1: " + name, "Slot 2: " + name, "Slot 3: Empty" }, Array.ConvertAll(slots, s => s.mLabelSlotName.text));
		Assert.True(slots[0].mButtonDelete.gameObject.activeSelf);
		Assert.NotEqual(slots[0].mBGSprite.color, slots[1].mBGSprite.color);	// the current one is highlighted

		// Cancel keeps the profile; confirm erases it.
		foreach (string answer in new[] { "Cancel", "Confirm" })
		{
			slots[0].mButtonDelete.SendMessage("OnClick");
			Frames(20);
			Assert.True(mDeletePopup.IsMenuOpened);
			Assert.Equal(NAppProfile.GetInstance().Localize.GetText("profileDelete"), mDeletePopup.mLabelDescription.text);
			Click("NMenuProfileDeletePopup/" + answer);
			Assert.False(mDeletePopup.gameObject.activeSelf);
		}
		Assert.Equal("Slot 1: Empty", slots[0].mLabelSlotName.text);
		Assert.False(slots[0].mButtonDelete.gameObject.activeSelf);
		// A deleted profile is stored as an empty string, and the other slot and the active
		// profile stay as they were.
		Assert.Equal("", Prefs("JAMPlayerProfile0"));
		Assert.NotEmpty(Prefs("JAMPlayerProfile1"));
		Assert.Equal(1, NAppProfile.GetInstance().ActivePlayerProfile.SlotIndex);

		// Deleting the active profile leaves none active.
		slots[1].mButtonDelete.SendMessage("OnClick");
		Frames(20);
		Click("NMenuProfileDeletePopup/Confirm");
		Assert.Null(NAppProfile.GetInstance().ActivePlayerProfile);
		Assert.Equal("", Prefs("JAMPlayerProfile1"));
		// The default of 0 makes sure the -1 really came from storage.
		Assert.Equal(-1, PlayerPrefs.GetInt(NPlayerProfileManager.KeyActiveProfileSlot, 0));
	}

	[Fact]
	public void AProfileOfAnotherSignedInPlayerIsRefused()
	{
		// The last run left slot 0 active, tied to another player.
		NProfileTable saved = new NProfileTable();
		saved.SetString(NPlayerProfile.KeyPlayerName, "Ace");
		saved.SetString(NPlayerProfile.KeyPlayerID, "another player");
		PlayerPrefs.SetString(NPlayerProfile.GetStorageKey(0), saved.Serialize());
		PlayerPrefs.SetInt(NPlayerProfileManager.KeyActiveProfileSlot, 0);
		LoadMenu();
		NSocial social = NAppProfile.GetInstance().ActiveSocial;
		Assert.True(social.UserAuthenticated);
		// At load the mismatched profile is not made active.
		Assert.Null(NAppProfile.GetInstance().ActivePlayerProfile);

		Click("NMenuTitle/Play");
		Assert.Equal("Slot 1: Ace", Slots()[0].mLabelSlotName.text);
		Slots()[0].SendMessage("OnClick");
		Frames(20);
		Assert.True(mMismatchPopup.IsMenuOpened);
		Assert.Equal(NAppProfile.GetInstance().Localize.GetText("profileMisMatch"), mMismatchPopup.mLabelDescription.text);
		Assert.Null(NAppProfile.GetInstance().ActivePlayerProfile);
		Click("NMenuProfileMismatchPopup/OK");
		Assert.False(mMismatchPopup.gameObject.activeSelf);
		Assert.True(mSelect.IsMenuOpened);

		// A free slot makes a profile that belongs to the signed-in player.
		Slots()[1].SendMessage("OnClick");
		Frames(20);
		Assert.Equal(social.UserID, NAppProfile.GetInstance().ActivePlayerProfile.PlayerID);
		Assert.True(mPlay.IsMenuOpened);
	}

	[Fact]
	public void TitleButtonsOpenTheirMenusAndBackReturns()
	{
		LoadMenu();
		// Selects slot 0 directly, so Play and Hangar open the play menu instead of profile
		// select.
		NAppProfile.GetInstance().PlayerProfileManager.UserSeletsProfileSlot(0, null);
		// Each step lists the title button, the root menu it must open and the button that
		// returns; Hangar also opens the play menu.
		foreach (string[] step in new[]
		{
			new[] { "NMenuTitle/Options", "NMenuOptions", "NMenuOptions/Back" },
			new[] { "NMenuTitle/Info", "NMenuInfo", "NMenuInfo/Close" },
			new[] { "NMenuTitle/Play", "NMenuPlay", "NMenuPlay/MainMenu" },
			new[] { "NMenuTitle/Hangar", "NMenuPlay", "NMenuPlay/MainMenu" },
		})
		{
			Frames(20);
			Assert.True(mTitle.IsMenuOpened);
			Click(step[0]);
			Assert.True(mManager.GetRootChildMenu(step[1]).IsMenuOpened, step[0]);
			Assert.False(mTitle.gameObject.activeSelf);
			Click(step[2]);
		}
		Assert.True(mTitle.IsMenuOpened);
	}

	[Fact]
	public void PlayMenuTabsOpenOneAtATime()
	{
		LoadMenu();
		NAppProfile.GetInstance().PlayerProfileManager.UserSeletsProfileSlot(0, null);
		Frames(20);
		Click("NMenuTitle/Play");
		foreach (string tab in new[] { "Hangar", "Store", "Stats", "Stage" })
		{
			Click("NMenuPlay/" + tab);
			foreach (NMenu menu in mPlay.mChildMenus)
				Assert.Equal(menu.MenuName.Contains(tab), menu.IsMenuOpened);
			Assert.Equal(Color.yellow, Label(mButtons["NMenuPlay/" + tab]).color);
			Assert.Equal(Color.white, Label(mPlay.mButtonMainMenu).color);
		}
	}

	[Theory]
	[InlineData(NStageProfile.NStageIndex.NSTAGE1)]
	[InlineData(NStageProfile.NStageIndex.NSTAGE4)]
	public void TheLoadingScreenShowsTheTutorialForStage1AndATipForOtherStages(NStageProfile.NStageIndex stage)
	{
		AskFor(stage, 2);
		Frames(2);
		bool first = stage == NStageProfile.NStageIndex.NSTAGE1;
		// Stage 1 shows the tutorial and moves the loading group down to y -125; other stages show
		// a tip and keep it at 0.
		Assert.Equal(first, mLoader.mTutorial.activeSelf);
		Assert.Equal(!first, mLoader.mTipLabel.gameObject.activeSelf);
		Assert.Equal(first ? -125f : 0f, mLoader.mLoadingTransform.localPosition.y);
		// stage 4 draws only its two Chegg tips
		for (int i = 0; i < 20 && !first; i++)
		{
			// Checked 20 times, calling SetRandomTip between checks to sample the random choice.
			Assert.Contains("Chegg", mLoader.mTipLabel.text);
			mLoader.SendMessage("SetRandomTip");
		}
		Assert.Equal(stage, NAppProfile.GetInstance().CurrentStageIndex);
		Assert.Equal(2, NAppProfile.GetInstance().CurrentStageDifficulty);
		Assert.Equal(NStageProfile.TranslateStageIndexToName(stage), Application.loadedLevelName);
	}

	[Fact]
	public void AMenuClosesAndTheNextOpensAsTheirAnimationsFinish()
	{
		LoadMenu();
		// Records each distinct title/options state pair as frames pass.
		List<string> seen = new List<string> { State(mTitle) + "/" + State(mOptions) };
		mManager.OpenMenu("NMenuOptions", true);
		for (int i = 0; i < 20; i++)
		{
			Frames(1);
			string now = State(mTitle) + "/" + State(mOptions);
			if (now != seen[seen.Count - 1]) seen.Add(now);
			if (i == 0) Assert.True(mTitle.animation.IsPlaying("NMenuTitleOut"));
		}
		// The title closes fully before options starts opening.
		Assert.Equal(new[] { "Opened/Closed", "Closing/Closed", "Closed/Opening", "Closed/Opened" }, seen);
		Assert.False(mTitle.gameObject.activeSelf);
	}

	[Fact]
	public void TheBackKeyReturnsToTheTitleAndQuitsFromIt()
	{
		LoadMenu();
		Click("NMenuTitle/Info");
		PressBack();
		Assert.True(mTitle.IsMenuOpened);
		Assert.False(mInfo.gameObject.activeSelf);
		Assert.False(StandInPlayer.QuitRequested);
		// Back at the title, the back key asks the player to quit.
		PressBack();
		Assert.True(StandInPlayer.QuitRequested);
	}

	[Fact]
	public void OptionsChangeTheProfileAndAreSavedOnClose()
	{
		LoadMenu();
		Click("NMenuTitle/Options");
		NAppProfile app = NAppProfile.GetInstance();
		Assert.Equal(app.SoundVolume, mOptions.mSoundSlider.sliderValue);
		Assert.Equal(app.InputTouchSensitivity, mOptions.mInputSensitivitySlider.sliderValue);
		Assert.True(mOptions.mHQCheckbox.isChecked);

		// Changes on the controls reach the app profile at once, without closing the menu.
		mOptions.mSoundSlider.sliderValue = 0.25f;
		mOptions.mInputSensitivitySlider.sliderValue = 0.9f;
		mOptions.mHQCheckbox.SendMessage("OnClick");
		Assert.Equal(0.25f, app.SoundVolume);
		Assert.Equal(0.9f, app.InputTouchSensitivity);
		Assert.False(app.HQGraphics);
		// Turning HQ off drops the target frame rate to 30; reset restores 60.
		Assert.Equal(30, Application.targetFrameRate);

		Click("NMenuOptions/Back");
		NProfileTable saved = new NProfileTable();
		// Back saves the options under JAMAppProfile.
		saved.Deserialize(Prefs("JAMAppProfile"));
		Assert.Equal(0.25f, saved.GetFloat(NAppProfile.KeySoundVolume, 0f));
		Assert.Equal(0.9f, saved.GetFloat(NAppProfile.KeyInputTouchSensitivity, 0f));
		Assert.False(saved.GetBool(NAppProfile.KeyHQGraphics, true));
	}

	[Fact]
	public void ResetProfileRestoresTheDefaultsAndErasesThePlayerProfile()
	{
		LoadMenu();
		NAppProfile app = NAppProfile.GetInstance();
		app.PlayerProfileManager.UserSeletsProfileSlot(0, null);
		// Tilt input is saved first, so the reset can be seen restoring touch.
		app.InputType = NAppProfile.STEERING_INPUT_TYPE.INPUT_TILT;
		app.SaveAll(true);
		Frames(20);
		Click("NMenuTitle/Options");
		mOptions.mSoundSlider.sliderValue = 0.1f;
		mOptions.mInputSensitivitySlider.sliderValue = 0.2f;
		mOptions.mHQCheckbox.SendMessage("OnClick");

		Click("NMenuOptions/ResetProfile");
		// The defaults are 0.6 for both sliders, touch input and HQ on; the controls show them
		// too.
		Assert.Equal(0.6f, app.SoundVolume);
		Assert.Equal(0.6f, app.InputTouchSensitivity);
		Assert.Equal(NAppProfile.STEERING_INPUT_TYPE.INPUT_TOUCH, app.InputType);
		Assert.True(app.HQGraphics);
		Assert.Equal(60, Application.targetFrameRate);
		Assert.Equal(0.6f, mOptions.mSoundSlider.sliderValue);
		Assert.Equal(0.6f, mOptions.mInputSensitivitySlider.sliderValue);
		Assert.True(mOptions.mHQCheckbox.isChecked);
		Assert.Null(app.ActivePlayerProfile);
		Assert.Equal("", Prefs("JAMPlayerProfile0"));

		Click("NMenuOptions/Back");
		NProfileTable saved = new NProfileTable();
		saved.Deserialize(Prefs("JAMAppProfile"));
		// The reset values are the ones saved on Back.
		Assert.Equal((int)NAppProfile.STEERING_INPUT_TYPE.INPUT_TOUCH, saved.GetInt(NAppProfile.KeyInputType, -1));
		Assert.Equal(0.6f, saved.GetFloat(NAppProfile.KeySoundVolume, 0f));
	}
}

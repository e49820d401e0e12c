/*
 * Builds the menu scene in code and drives two hangar menus through their buttons, checking the
 * player profile's enerjules, inventory and equipped items, and the label texts. MenuSceneTest
 * creates the app profile, the root, play and popup menus, the menu manager and a first player
 * profile; each menu gets its fields before Awake runs and is added to its parent's child list.
 * Each test class first builds its hangar and registers the row prefabs, then calls StartMenus and
 * opens the hangar. Clicks are sent with SendMessage and followed by a few frames so the menus can
 * finish opening or closing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Group = NInventoryManager.NInventoryGroupType;

/// <summary>
/// The menu scene as the hangar and store jobs need it: menu manager, root, play menu and its popup,
/// and a first player profile. Billing events are cleared of store kits left by earlier tests.
/// </summary>
public abstract class MenuSceneTest : GameTest
{
	/// <summary>
	/// The play menu is the parent of the hangars and the store; the popup is its child and shows
	/// the not-enough-enerjules message.
	/// </summary>
	protected NMenuPlay mPlay;
	protected NMenuPopup mPopup;

	/// <summary>
	/// Billing events are cleared first. The menu manager is built after the root and the
	/// achievement popup because its fields point at both. Slot 0 is picked last, so Player has an
	/// active profile to fund and inspect.
	/// </summary>
	protected MenuSceneTest()
	{
		ClearBilling();
		// The object stays inactive while it is registered under its resource path, so
		// NAppProfile's Awake runs only once that path can be found.
		GameObject app = new GameObject("PFNAppProfile");
		app.SetActive(false);
		app.AddComponent<NAppProfile>();
		StandInPlayer.RegisterResource("Prefab/Global/PFNAppProfile", app);
		app.SetActive(true);
		// The ad manager is left as an inactive prefab, so its component does not wake up.
		Prefab("Prefab/Misc/PFAdsManager").AddComponent<NAdManager>();

		NMenu root = Build<NMenu>("NMenuRoot", m => m.mMenuName = "NMenuRoot");
		// The play menu's buttons are bare GameObjects, and its enerjules label is what the tests
		// read after each purchase.
		mPlay = Menu<NMenuPlay>("NMenuPlay", root, p =>
		{
			p.mHangarBGGo = Make<Animation>("HangarBG").gameObject;
			p.mProfileBarGO = Make<Animation>("ProfileBar").gameObject;
			p.mLabelEnerjules = Make<UILabel>("Enerjules");
			p.mButtonStage = new GameObject("Stage");
			p.mButtonHangar = new GameObject("Hangar");
			p.mButtonStore = new GameObject("Store");
			p.mButtonMainMenu = new GameObject("MainMenu");
			p.mButtonStats = new GameObject("Stats");
		});
		mPopup = Menu<NMenuPopup>("NMenuPopup", mPlay, p =>
		{
			p.mLabelDescription = Make<UILabel>("Desc", p.gameObject);
			p.mLabelCancel = Make<UILabel>("Cancel", p.gameObject);
			p.mLabelConfirm = Make<UILabel>("Confirm", p.gameObject);
			p.mCancelGO = p.mLabelCancel.gameObject;
			p.mConfirmGO = p.mLabelConfirm.gameObject;
		});
		// The achievement popup needs an Animation object and a name label.
		NAchievementPopup achievements = Make<Animation>("Achievement").gameObject.AddComponent<NAchievementPopup>();
		achievements.mNameLabel = Make<UILabel>("Name", achievements.gameObject);
		Build<NMenuManager>("NMenuManager", m => { m.mMenuRoot = root; m.mAchievementPopup = achievements; });
		NAppProfile.GetInstance().PlayerProfileManager.UserSeletsProfileSlot(0, null);
	}

	/// <summary>Runs the scene once its menus are all built: the root opens, then the play menu.</summary>
	protected static void StartMenus()
	{
		// One frame lets the root open, then the play menu is opened and given two frames.
		Frames(1);
		NMenuManager.GetInstance().OpenMenu("NMenuPlay", true);
		Frames(2);
	}

	public override void Dispose()
	{
		// The touch test sets these UICamera statics, and they would carry over into the next test
		// if they were not reset.
		ClearBilling();
		UICamera.currentCamera = null;
		UICamera.currentTouch = null;
		UICamera.lastHit = new RaycastHit();
		base.Dispose();
	}

	/// <summary>
	/// Nulls every non-public static delegate field of GoogleIABManager, which removes billing
	/// handlers that store menus subscribed in earlier tests. It runs at both construction and
	/// Dispose.
	/// </summary>
	static void ClearBilling()
	{
		foreach (FieldInfo f in typeof(GoogleIABManager).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
	}

	protected static NPlayerProfile Player { get { return NAppProfile.GetInstance().ActivePlayerProfile; } }

	/// <summary>
	/// Unlike Build, the object is active from the start, so the component's Awake runs inside
	/// AddComponent.
	/// </summary>
	protected static T Make<T>(string name, GameObject parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	/// <summary>An inactive object registered as the prefab Resources.Load finds under path.</summary>
	protected static GameObject Prefab(string path)
	{
		// The object is inactive, so components added to it later as the row template do not run
		// Awake on the template itself.
		GameObject go = new GameObject(path);
		go.SetActive(false);
		StandInPlayer.RegisterResource(path, go);
		return go;
	}

	/// <summary>A button whose click sends fn to target (an NGUI UIButtonMessage).</summary>
	protected static UIButton Button(string name, GameObject parent, GameObject target, string fn)
	{
		// The UIButtonMessage calls fn on target when the button is clicked. The item prefabs use
		// the row itself as the target.
		UIButton button = Make<UIButton>(name, parent);
		UIButtonMessage message = button.gameObject.AddComponent<UIButtonMessage>();
		message.target = target;
		message.functionName = fn;
		return button;
	}

	/// <summary>
	/// SendMessage reaches every component on the object that has an OnClick, for example a row's
	/// own handler or a button's UIButtonMessage.
	/// </summary>
	protected static void Click(Component c) { c.gameObject.SendMessage("OnClick"); }

	/// <summary>
	/// The name is used both as the object name and as mMenuName, which OpenChildMenu and OpenMenu
	/// look up. The Animation is added before set runs. The menu joins its parent's mChildMenus
	/// only after Build has activated it.
	/// </summary>
	protected static T Menu<T>(string name, NMenu parent, Action<T> set = null) where T : NMenu
	{
		T menu = Build<T>(name, m =>
		{
			m.mMenuName = name;
			m.gameObject.AddComponent<Animation>();
			if (set != null) set(m);
		});
		parent.mChildMenus.Add(menu);
		return menu;
	}

	/// <summary>
	/// hangar may be null; the new hangar's panels are built with none.
	/// </summary>
	protected static NMenuInventoryPanel Panel(string name, NMenu parent, Group group, NMenuHangar hangar)
	{
		return Menu<NMenuInventoryPanel>(name, parent, p =>
		{
			p.mItemGroupType = group;
			p.mGrid = Make<UIGrid>("Grid", p.gameObject);
			p.mDragPanel = p.gameObject.AddComponent<UIDraggablePanel>();
			p.mMenuHangar = hangar;
		});
	}

	/// <summary>The hangar's jet on its stand: a vehicle menu named after the vehicle.</summary>
	protected static NVehicleInstanceManager Jet(NMenu hangar)
	{
		// The jet controller is built before its menu. The single Body renderer is what JetTexture
		// reads the skin from.
		JetAttackController jet = Build<JetAttackController>("PFJetPlayer", j =>
		{
			j.mVehicleName = NInventoryManager.NITEM_VEHICLE_JET;
			j.mVehicleMesh = new GameObject("Mesh");
			j.mJetMeshRendererList.Add(Make<MeshRenderer>("Body", j.gameObject));
		});
		return Menu<NVehicleInstanceManager>(NInventoryManager.NITEM_VEHICLE_JET, hangar, m =>
		{
			m.mVehicleController = jet;
			m.mVehicleParentTransform = Make<Animation>("VehicleParent").transform;
		});
	}

	/// <summary>The store tab: its product grid, the wait popup, and the product row prefab.</summary>
	protected NMenuStore BuildStore()
	{
		// The purchase popup is a child of the store, and its close button sends
		// OnPurchaseCloseButton to the store. The row prefab is registered at the path the store
		// loads its product rows from.
		NMenuStore store = Menu<NMenuStore>("NMenuStore", mPlay, s =>
		{
			s.mLabelDescription = Make<UILabel>("Desc", s.gameObject);
			s.mGrid = Make<UIGrid>("Grid", s.gameObject);
		});
		Menu<NMenuPurchase>("NMenuPurchase", store, p =>
		{
			p.mDescription = Make<UILabel>("Desc", p.gameObject);
			p.mAnimatedSprite = Make<UISprite>("Spinner", p.gameObject);
			p.mCloseButton = Button("Close", p.gameObject, store.gameObject, "OnPurchaseCloseButton");
		});
		GameObject row = Prefab("Prefab/NMenu/Store/PFShopItem");
		NMenuShopItem item = row.AddComponent<NMenuShopItem>();
		item.mLabelName = Make<UILabel>("Name", row);
		item.mLabelDesc = Make<UILabel>("Desc", row);
		item.mBuyButton = Make<UIButton>("Buy", row);
		item.mLabelBuy = Make<UILabel>("Price", item.mBuyButton.gameObject);
		item.mBuyButtonMessage = item.mBuyButton.gameObject.AddComponent<UIButtonMessage>();
		return store;
	}

	/// <summary>
	/// Registers an empty texture under path, so a test can compare the loaded skin by reference
	/// with Assert.Same.
	/// </summary>
	protected static Texture Skin(string path)
	{
		Texture texture = new Texture();
		StandInPlayer.RegisterResource(path, texture);
		return texture;
	}

	/// <summary>
	/// The cast assumes the manager's player controller is the jet built by Jet.
	/// </summary>
	protected static Texture JetTexture(NVehicleManager manager)
	{
		return ((JetAttackController)manager.GetPlayerController()).mJetMeshRendererList[0].material.mainTexture;
	}

	/// <summary>
	/// Inactive children are included so hidden rows are counted too; callers filter them by InUse.
	/// </summary>
	protected static IEnumerable<T> Items<T>(NMenuInventoryPanel panel) where T : Component
	{
		return panel.mGrid.GetComponentsInChildren<T>(true);
	}
}

public class HangarTests : MenuSceneTest
{
	NMenuHangar mHangar;
	NVehicleInstanceManager mJet;

	/// <summary>
	/// The enerjules are added before anything is built. The row prefab is registered before
	/// StartMenus, so it is in place by the time the hangar opens and fills its panels.
	/// </summary>
	void OpenHangar(int enerjules)
	{
		Player.AddEJUnused(enerjules);
		NMenuHangar h = mHangar = Menu<NMenuHangar>("NMenuHangar", mPlay);
		h.mNullTransform = new GameObject("Null").transform;
		h.mInventoryPanelVehicles = Panel("Vehicles", h, Group.NINVENTORY_GROUP_VEHICLE, h);
		h.mInventoryPanelWeapons = Panel("Weapons", h, Group.NINVENTORY_GROUP_WEAPON, h);
		h.mInventoryPanelModules = Panel("Modules", h, Group.NINVENTORY_GROUP_MODULE, h);
		h.mInventoryPanelPaint = Panel("Paint", h, Group.NINVENTORY_GROUP_SKIN, h);
		// Six boxes: one each for the vehicle, the weapon and the paint, and three for modules.
		h.mEquippedPanel = Menu<NMenuEquippedPanel>("Equipped", h, e =>
		{
			e.mMenuHangar = h;
			e.mVehicleItemBox = Box(e, Group.NINVENTORY_GROUP_VEHICLE);
			e.mWeaponItemBox = Box(e, Group.NINVENTORY_GROUP_WEAPON);
			e.mModuleItemBox1 = Box(e, Group.NINVENTORY_GROUP_MODULE);
			e.mModuleItemBox2 = Box(e, Group.NINVENTORY_GROUP_MODULE);
			e.mModuleItemBox3 = Box(e, Group.NINVENTORY_GROUP_MODULE);
			e.mPaintItemBox = Box(e, Group.NINVENTORY_GROUP_SKIN);
		});
		h.mInfoPanel = Menu<NMenuInfoPanel>("Info", h, i =>
		{
			GameObject go = i.gameObject;
			i.mMenuHangar = h;
			i.mButtonUpgrade = Button("Upgrade", go, h.gameObject, "OnInfoPanelUpgradeButtonClick");
			i.mButtonPreview = Button("Preview", go, h.gameObject, "OnInfoPanelPreviewButtonClick");
			i.mLabelUpgrade = Make<UILabel>("UpgradeLabel", go);
			i.mLabelUpgradePrice = Make<UILabel>("UpgradePrice", go);
			i.mUpgradeEJIcon = new GameObject("EJ");
			i.mGridGO = new GameObject("Bars");
			i.mPanelLevel = new GameObject("Level");
			i.mLabelLevel = Make<UILabel>("LevelLabel", go);
			i.mNameLabel = Make<UILabel>("Name", go);
			i.mInfoDescLabel = Make<UILabel>("Desc", go);
			i.mInfoDesc = i.mInfoDescLabel.gameObject;
			i.mBackgroundGO = new GameObject("BG");
			// Ten level bars; the tests expect three and five of them to be active, so there must
			// be at least five.
			for (int b = 0; b < 10; b++) i.mSpriteLevelBars.Add(Make<UISprite>("Bar" + b, i.mGridGO));
		});
		mJet = Jet(h);
		// Only the jet has a vehicle manager in this hangar.
		h.mVehicleManagers = new List<NVehicleManager> { mJet };
		h.mRotator = Make<NMenuVehicleTouchRotator>("Rotator");

		GameObject item = Prefab("Prefab/NMenu/Hangar/PFHangarInventoryItem");
		NMenuInventoryItem it = item.AddComponent<NMenuInventoryItem>();
		it.mLabelName = Make<UILabel>("Name", item);
		it.mSpriteIcon = Make<UISprite>("Icon", item);
		it.mBackground = Make<UISprite>("BG", item);
		// The buy and equip buttons send their message to the row itself.
		it.mBuyButton = Button("Buy", item, item, "OnBuyButtonClick");
		it.mBuyButtonLabel = Make<UILabel>("Label", it.mBuyButton.gameObject);
		it.mBuyButtonPrice = Make<UILabel>("Price", it.mBuyButton.gameObject);
		it.mBuyButtonEJIcon = new GameObject("EJ");
		it.mEquipButton = Button("Equip", item, item, "OnEquipButtonClick");
		it.mEquipButtonLabel = Make<UILabel>("Label", it.mEquipButton.gameObject);

		// The play menu is started before the hangar child is opened, and two frames let the
		// hangar finish opening.
		StartMenus();
		mPlay.OpenChildMenu("NMenuHangar", true);
		Frames(2);
	}

	/// <summary>
	/// The group is part of the name so the boxes can be told apart.
	/// </summary>
	static NMenuItemBox Box(NMenu panel, Group group)
	{
		NMenuItemBox box = Make<NMenuItemBox>("Box" + group, panel.gameObject);
		box.mGroupType = group;
		box.mBG = Make<UISprite>("BG", box.gameObject);
		box.mIcon = Make<UISprite>("Icon", box.gameObject);
		box.mLabel = Make<UILabel>("Label", box.gameObject);
		return box;
	}

	NMenuInventoryItem Item(NMenuInventoryPanel panel, string menuName)
	{
		// Single throws if no in-use row, or more than one, carries the name, so a duplicate or
		// missing row fails the test.
		return Items<NMenuInventoryItem>(panel).Single(i => i.InUse && i.mLabelName.text == menuName);
	}

	static string[] Names(NMenuInventoryPanel panel)
	{
		// Names come in grid child order, which the assertions on the order rely on.
		return Items<NMenuInventoryItem>(panel).Where(i => i.InUse).Select(i => i.mLabelName.text).ToArray();
	}

	[Fact]
	public void HangarListsTheInventoryAndBuysEquipsAndUpgradesForEnerjules()
	{
		// The laser and the shockwave are owned before the hangar opens, so their rows are listed
		// as owned and can be equipped.
		Player.AddItemToInventory(NInventoryManager.GetInstance().CreateInventoryItemProfile(NInventoryManager.NITEM_WEAPON_JET_LASER));
		Player.AddItemToInventory(NInventoryManager.GetInstance().CreateInventoryItemProfile(NInventoryManager.NITEM_MODULE_SHOCKWAVE));
		OpenHangar(20000);
		mHangar.OnWeaponsClick();
		Frames(2);

		Assert.Equal(new[] { "Merc-450", "HellCat" }, Names(mHangar.mInventoryPanelVehicles));
		Assert.Equal(new[] { "Dual Guns", "Homing Missiles", "Laser" }, Names(mHangar.mInventoryPanelWeapons));
		Assert.Equal(new[] { "Energy Shield", "Attractor", "Shockwave" }, Names(mHangar.mInventoryPanelModules));
		// The number of paint rows is checked against the active vehicle's equippable skins rather
		// than a fixed list.
		Assert.Equal(Player.ActiveVehicleProfile.VehicleInfo.GetEquippableSkins().Count, Names(mHangar.mInventoryPanelPaint).Length);
		Assert.Equal("JetIcon", mHangar.mEquippedPanel.mVehicleItemBox.mIcon.spriteName);
		Assert.Equal("MachineGunIcon", mHangar.mEquippedPanel.mWeaponItemBox.mIcon.spriteName);

		// buy: the price leaves the enerjules, and the bought weapon goes on the jet
		NMenuInventoryItem missile = Item(mHangar.mInventoryPanelWeapons, "Homing Missiles");
		Assert.Equal("4000", missile.mBuyButtonPrice.text);
		// The first click selects the row; the second click buys it. Worked: 20000 − 4000 = 16000
		// unused, with 4000 recorded as used.
		Click(missile);
		Click(missile.mBuyButton);
		NInventoryVehicleProfile jet = Player.ActiveVehicleProfile;
		Assert.Equal(16000, Player.PlayerEJUnused);
		Assert.Equal(4000, Player.PlayerEJUsed);
		Assert.Same(Player.GetItemFromInventory(NInventoryManager.NITEM_WEAPON_JET_MISSILE), jet.GetEquippedWeaponAt(2));
		Assert.Equal("Equipped", missile.mEquipButtonLabel.text);
		Assert.Equal("MissileIcon", mHangar.mEquippedPanel.mWeaponItemBox.mIcon.spriteName);
		Assert.Equal("16000", mPlay.mLabelEnerjules.text);

		// upgrade through the info panel: level and price rise, the cost is charged
		Frames(2);
		Assert.Equal("Level 1/5", mHangar.mInfoPanel.mLabelLevel.text);
		Assert.Equal("5000", mHangar.mInfoPanel.mLabelUpgradePrice.text);
		Click(mHangar.mInfoPanel.mButtonUpgrade);
		Assert.Equal(2, jet.GetEquippedWeaponAt(2).CurrentValue);
		Assert.Equal(11000, Player.PlayerEJUnused);
		Assert.Equal("Level 2/5", mHangar.mInfoPanel.mLabelLevel.text);
		Assert.Equal("8000", mHangar.mInfoPanel.mLabelUpgradePrice.text);

		// equip an owned weapon: it takes the next free slot
		NMenuInventoryItem laser = Item(mHangar.mInventoryPanelWeapons, "Laser");
		// Equipping an owned item costs nothing, and the laser takes slot 3 because the missile
		// already holds slot 2.
		Assert.Equal("Equip", laser.mEquipButtonLabel.text);
		Click(laser.mEquipButton);
		Assert.Equal(NInventoryManager.NITEM_WEAPON_JET_LASER, jet.GetEquippedWeaponAt(3).ItemInfo.UniqueName);
		Assert.Equal("Equipped", laser.mEquipButtonLabel.text);
		Assert.Equal(11000, Player.PlayerEJUnused);

		// the info panel shows a bar a level: three for the shockwave, then five again for the missiles
		mHangar.OnModulesClick();
		Click(Item(mHangar.mInventoryPanelModules, "Shockwave"));
		Frames(2);
		Assert.Equal(3, mHangar.mInfoPanel.mSpriteLevelBars.Count(b => b.gameObject.activeSelf));
		mHangar.OnWeaponsClick();
		Click(missile);
		Frames(2);
		Assert.Equal(5, mHangar.mInfoPanel.mSpriteLevelBars.Count(b => b.gameObject.activeSelf));
	}

	/// <summary>
	/// With 1000 enerjules the shield buy is refused. The popup shows the no-money text and offers
	/// the store, and the equipped panel closes while the popup is up.
	/// </summary>
	[Fact]
	public void HangarRefusesAPurchaseWithoutEnoughEnerjules()
	{
		OpenHangar(1000);
		mHangar.OnModulesClick();
		Frames(2);
		NMenuInventoryItem shield = Item(mHangar.mInventoryPanelModules, "Energy Shield");
		Click(shield);
		Click(shield.mBuyButton);
		Frames(2);

		Assert.Equal(1000, Player.PlayerEJUnused);
		Assert.Null(Player.GetItemFromInventory(NInventoryManager.NITEM_MODULE_SHIELD));
		Assert.True(mPopup.IsMenuOpened);
		Assert.Equal(NAppProfile.GetInstance().Localize.GetText("nomoney"), mPopup.mLabelDescription.text);
		Assert.Equal("Open\nStore", mPopup.mLabelConfirm.text);
		Assert.True(mHangar.mEquippedPanel.IsMenuClosed);

		// "Ok" brings the hangar back with the item still shown for sale
		mPopup.OnButtonCancel();
		Frames(2);
		Assert.True(mHangar.mEquippedPanel.IsMenuOpened);
		Assert.True(mHangar.mInfoPanel.IsMenuOpened);
		Assert.Equal("Buy", shield.mBuyButtonLabel.text);
	}

	[Fact]
	public void HangarPreviewsAPaintAndClearsIt()
	{
		// Both skins are registered before the hangar opens, so the jet loads the standard texture
		// when it is built.
		Texture standard = Skin("Skins/Jet/Jet_diffuse");
		Texture gold = Skin("Skins/Jet/Jet_diffuse_gold");
		OpenHangar(0);
		Assert.Same(standard, JetTexture(mJet));

		// an empty slot of the equipped panel opens its group's panel
		Click(mHangar.mEquippedPanel.mModuleItemBox1);
		Frames(2);
		Assert.True(mHangar.mInventoryPanelModules.IsMenuOpened);
		mHangar.OnPaintClick();
		Frames(2);

		Click(Item(mHangar.mInventoryPanelPaint, "GoldPlated"));
		Frames(2);
		Assert.True(mHangar.mInfoPanel.mButtonPreview.gameObject.activeSelf);
		// The preview changes only the shown jet's texture and ActiveSkinInfo; the profile keeps
		// the standard skin equipped.
		Click(mHangar.mInfoPanel.mButtonPreview);
		Assert.Same(gold, JetTexture(mJet));
		Assert.Equal("JetSkin_Gold", mJet.ActiveSkinInfo.UniqueName);
		Assert.Equal(NInventoryManager.NITEM_SKIN_JET_STANDARD, Player.ActiveVehicleProfile.EquippedSkin.ItemInfo.UniqueName);

		// Switching to the vehicles tab ends the preview and puts the standard skin back.
		mHangar.OnVehiclesClick();
		Assert.Same(standard, JetTexture(mJet));
		Assert.Equal(NInventoryManager.NITEM_SKIN_JET_STANDARD, mJet.ActiveSkinInfo.UniqueName);
	}

	/// <summary>
	/// Over three frames the stand's own spin raises forward.x. A drag of +1 in x turns the jet the
	/// other way, and after release it keeps turning in that direction.
	/// </summary>
	[Fact]
	public void TouchDragTurnsTheVehicleAndItKeepsTurningThatWay()
	{
		OpenHangar(0);
		Transform jet = mJet.mVehicleController.transform;
		Assert.Same(mJet, mHangar.mRotator.mActiveVehicleManager);
		float before = jet.forward.x;
		Frames(3);
		Assert.True(jet.forward.x > before);	// the stand's own slow spin

		// Sets the UICamera state NGUI would hold during a touch: a camera 10 units back, and a
		// touch at (480, 320) that moves to (481, 320) before the drag. Dispose resets these.
		Camera cam = Make<Camera>("UICamera");
		cam.transform.position = new Vector3(0, 0, -10);
		UICamera.currentCamera = cam;
		UICamera.lastHit = new RaycastHit();
		UICamera.currentTouch = new MouseOrTouch { pos = new Vector2(480, 320) };
		GameObject rotator = mHangar.mRotator.gameObject;
		rotator.SendMessage("OnPress", true);
		UICamera.currentTouch.pos = new Vector2(481, 320);
		before = jet.forward.x;
		rotator.SendMessage("OnDrag", new Vector2(1, 0));
		Assert.True(jet.forward.x < before);
		rotator.SendMessage("OnPress", false);

		before = jet.forward.x;
		Frames(3);
		Assert.True(jet.forward.x < before);
	}
}

/// <summary>
/// Same scene with the new hangar: the equip panel holds the four inventory panels, and rows carry
/// their own buy, upgrade and equip buttons.
/// </summary>
public class NewHangarTests : MenuSceneTest
{
	NMenuNewHangar mHangar;
	NMenuNewEquipPanel mEquip;
	NVehicleInstanceManager mJet;

	/// <summary>
	/// Owned items are added before the hangar is built. The hangar is opened through the play
	/// menu's hangar button handler, not OpenChildMenu.
	/// </summary>
	void OpenHangar(int enerjules, params string[] owned)
	{
		Player.AddEJUnused(enerjules);
		foreach (string name in owned) Player.AddItemToInventory(NInventoryManager.GetInstance().CreateInventoryItemProfile(name));
		NMenuNewHangar h = mHangar = Menu<NMenuNewHangar>("NMenuNewHangar", mPlay);
		h.mNullTransform = new GameObject("Null").transform;
		NMenuNewEquipPanel e = h.mEquipPanel = mEquip = Menu<NMenuNewEquipPanel>("NMenuNewEquipPanel", h, m => m.mMenuHangar = h);
		// These panels get no NMenuHangar; the new equip panel owns them.
		e.mVehiclesInventoryPanel = Panel("Vehicles", e, Group.NINVENTORY_GROUP_VEHICLE, null);
		e.mWeaponsInventoryPanel = Panel("Weapons", e, Group.NINVENTORY_GROUP_WEAPON, null);
		e.mModulesInventoryPanel = Panel("Modules", e, Group.NINVENTORY_GROUP_MODULE, null);
		e.mPaintInventoryPanel = Panel("Paint", e, Group.NINVENTORY_GROUP_SKIN, null);
		h.mInfoPanel = Menu<NMenuNewInfoPanel>("NMenuNewInfoPanel", h, i =>
		{
			i.mMenuHangar = h;
			i.mLabelDesc = Make<UILabel>("Desc", i.gameObject);
			i.mButtonPreview = Make<UIButton>("Preview", i.gameObject);
			i.mBackground = Make<UISprite>("BG", i.gameObject);
		});
		mJet = Jet(h);
		// The heli gets its own vehicle manager, named after its item, so a bought HellCat has a
		// menu to show.
		NVehicleInstanceManager heli = Menu<NVehicleInstanceManager>(NInventoryManager.NITEM_VEHICLE_HELI, h, m =>
		{
			m.mVehicleController = Build<HeliController>("PFHeliPlayer", c => { c.mVehicleName = NInventoryManager.NITEM_VEHICLE_HELI; c.mVehicleMesh = new GameObject("Mesh"); });
			m.mVehicleParentTransform = Make<Animation>("VehicleParent").transform;
		});
		h.mVehicleManagers = new List<NVehicleManager> { mJet, heli };
		h.mRotator = Make<NMenuVehicleTouchRotator>("Rotator");

		GameObject item = Prefab("Prefab/NMenu/NewHangar/NewInventoryItem");
		NMenuNewInventoryItem it = item.AddComponent<NMenuNewInventoryItem>();
		it.mLabelName = Make<UILabel>("Name", item);
		it.mSpriteIcon = Make<UISprite>("Icon", item);
		it.mBackground = Make<UISprite>("BG", item);
		it.mBuyButton = Button("Buy", item, item, "OnBuyButtonClick");
		it.mBuyButtonPrice = Make<UILabel>("Price", it.mBuyButton.gameObject);
		it.mUpgradeButton = Button("Upgrade", item, item, "OnUpgradeButtonClick");
		it.mUpgradeButtonLabel = Make<UILabel>("Label", it.mUpgradeButton.gameObject);
		it.mUpgradeButtonPrice = Make<UILabel>("Price", it.mUpgradeButton.gameObject);
		it.mEquipButton = Button("Equip", item, item, "OnEquipButtonClick");
		// The locked object is a child of the row, and its label reads "Locked" or "Equipped".
		it.mLockedGO = new GameObject("Locked");
		it.mLockedGO.transform.parent = item.transform;
		it.mLabelLocked = Make<UILabel>("Label", it.mLockedGO);
		it.mLockedBG = Make<UISprite>("BG", it.mLockedGO);

		StartMenus();
		mPlay.OnHangarButton();
		Frames(2);
	}

	static NMenuNewInventoryItem Item(NMenuInventoryPanel panel, string menuName)
	{
		return Items<NMenuNewInventoryItem>(panel).Single(i => i.InUse && i.mLabelName.text == menuName);
	}

	[Fact]
	public void NewHangarBuysEquipsAndUpgradesForEnerjules()
	{
		OpenHangar(20000, NInventoryManager.NITEM_WEAPON_JET_LASER);
		Assert.True(mEquip.IsMenuOpened);
		Assert.Equal(new[] { "Merc-450", "HellCat" }, Items<NMenuNewInventoryItem>(mEquip.mVehiclesInventoryPanel).Where(i => i.InUse).Select(i => i.mLabelName.text));
		Assert.Equal("Merc-450", mEquip.ActiveInventoryItem.mLabelName.text);

		// buy: the price is taken, and the weapon goes on the jet at once
		mEquip.OnWeaponsButton();
		Frames(2);
		NMenuNewInventoryItem missile = Item(mEquip.mWeaponsInventoryPanel, "Homing Missiles");
		Assert.Equal("4000", missile.mBuyButtonPrice.text);
		// Worked: 20000 − 4000 = 16000. The missile goes into slot 2 and is also what the jet's
		// menu shows.
		Click(missile.mBuyButton);
		NInventoryVehicleProfile jet = Player.ActiveVehicleProfile;
		Assert.Equal(16000, Player.PlayerEJUnused);
		Assert.Equal(NInventoryManager.NITEM_WEAPON_JET_MISSILE, jet.GetEquippedWeaponAt(2).ItemInfo.UniqueName);
		Assert.Equal("Equipped", missile.mLabelLocked.text);
		Assert.Equal(NInventoryManager.NITEM_WEAPON_JET_MISSILE, mJet.ActiveWeaponInfo.UniqueName);
		Assert.Equal("16000", mPlay.mLabelEnerjules.text);

		// a second vehicle is bought and becomes the active one; the jet is shown again
		Player.AddEJUnused(1000000);
		mEquip.OnVehiclesButton();
		Frames(2);
		Click(Item(mEquip.mVehiclesInventoryPanel, "HellCat").mBuyButton);
		Assert.Equal(NInventoryManager.NITEM_VEHICLE_HELI, Player.ActiveVehicleProfile.ItemInfo.UniqueName);
		NMenuNewInventoryItem merc = Item(mEquip.mVehiclesInventoryPanel, "Merc-450");
		Click(merc);
		Frames(2);

		// an owned weapon goes on the vehicle shown, not on the active one
		mEquip.OnWeaponsButton();
		Frames(2);
		NMenuNewInventoryItem laser = Item(mEquip.mWeaponsInventoryPanel, "Laser");
		Assert.True(laser.mEquipButton.gameObject.activeSelf);
		// The laser lands in the jet's slot 3 even though the heli is the active vehicle.
		Click(laser.mEquipButton);
		Assert.Equal(NInventoryManager.NITEM_WEAPON_JET_LASER, jet.GetEquippedWeaponAt(3).ItemInfo.UniqueName);
		Assert.Equal("Equipped", laser.mLabelLocked.text);

		// the jet, owned but not active, is offered for equip and flown again
		mEquip.OnVehiclesButton();
		Frames(2);
		Assert.True(merc.mEquipButton.gameObject.activeSelf);
		Click(merc.mEquipButton);
		Assert.Same(jet, Player.ActiveVehicleProfile);
		Assert.Equal("Equipped", merc.mLabelLocked.text);

		// a module: bought, shown in the info panel, then upgraded a level
		mEquip.OnModulesButton();
		Frames(2);
		NMenuNewInventoryItem shield = Item(mEquip.mModulesInventoryPanel, "Energy Shield");
		// The buy is followed by a click on the row, so the info panel shows the shield
		// description. Worked: 1016000 − 13000 = 1003000 spent on the HellCat and the shield
		// together, then the 5000 upgrade leaves 8000.
		Click(shield.mBuyButton);
		Click(shield);
		Frames(2);
		Assert.Equal(13000, Player.PlayerEJUnused);
		Assert.Same(Player.GetItemFromInventory(NInventoryManager.NITEM_MODULE_SHIELD), jet.GetEquippedModuleAt(1));
		Assert.Equal(NAppProfile.GetInstance().Localize.GetText("shieldDesc"), mHangar.mInfoPanel.mLabelDesc.text);
		Assert.Equal("Upgrade 1/5", shield.mUpgradeButtonLabel.text);
		Assert.Equal("5000", shield.mUpgradeButtonPrice.text);
		Click(shield.mUpgradeButton);
		Assert.Equal(8000, Player.PlayerEJUnused);
		Assert.Equal(2, jet.GetEquippedModuleAt(1).CurrentValue);
		Assert.Equal("Upgrade 2/5", shield.mUpgradeButtonLabel.text);
		Assert.Equal("8000", shield.mUpgradeButtonPrice.text);
	}

	[Fact]
	public void NewHangarKeepsTheWeaponsOfAVehicleNotOwnedLockedWhenTheirPanelReopens()
	{
		// The HellCat is selected but not bought. Its weapons panel is opened, left and reopened,
		// and each row must still read "Locked".
		OpenHangar(6000);
		Click(Item(mEquip.mVehiclesInventoryPanel, "HellCat"));
		mEquip.OnWeaponsButton();
		Frames(2);
		mEquip.OnVehiclesButton();
		Frames(2);
		mEquip.OnWeaponsButton();
		Frames(2);

		NMenuNewInventoryItem[] rows = Items<NMenuNewInventoryItem>(mEquip.mWeaponsInventoryPanel).Where(i => i.InUse).ToArray();
		// Checking that rows is not empty keeps the loop from passing with nothing to check.
		Assert.NotEmpty(rows);
		foreach (NMenuNewInventoryItem row in rows)
		{
			Assert.Equal("Locked", row.mLabelLocked.text);
			Click(row.mBuyButton);
		}
		// None of the buy clicks spends enerjules or adds an item.
		Assert.Equal(6000, Player.PlayerEJUnused);
		Assert.All(rows, r => Assert.Null(Player.GetItemFromInventory(r.ItemInfo.UniqueName)));
	}

	/// <summary>
	/// The missile is not owned, so its buy button is tried; the shield is owned, so its upgrade
	/// button is tried. Both are refused with 1000 enerjules.
	/// </summary>
	[Theory]
	[InlineData("Weapons", "Homing Missiles")]
	[InlineData("Modules", "Energy Shield")]
	public void NewHangarRefusesBuyOrUpgradeWithoutEnoughEnerjulesAndOffersTheStore(string tab, string itemName)
	{
		// The store is built before the hangar, so it is already a child of the play menu when the
		// menus start.
		NMenuStore store = BuildStore();
		OpenHangar(1000, NInventoryManager.NITEM_MODULE_SHIELD);
		// The message calls OnWeaponsButton or OnModulesButton on the equip panel.
		mEquip.SendMessage("On" + tab + "Button");
		Frames(2);
		NMenuNewInventoryItem item = Item(tab == "Weapons" ? mEquip.mWeaponsInventoryPanel : mEquip.mModulesInventoryPanel, itemName);
		Click(item.ItemProfile == null ? item.mBuyButton : item.mUpgradeButton);
		Frames(2);

		Assert.Equal(1000, Player.PlayerEJUnused);
		// The missing missile covers the buy case, and the shield still at level 1 covers the
		// upgrade case.
		Assert.Null(Player.GetItemFromInventory(NInventoryManager.NITEM_WEAPON_JET_MISSILE));
		Assert.Equal(1, Player.GetItemFromInventory(NInventoryManager.NITEM_MODULE_SHIELD).CurrentValue);
		Assert.True(mPopup.IsMenuOpened);
		Assert.Equal(NAppProfile.GetInstance().Localize.GetText("nomoney"), mPopup.mLabelDescription.text);

		// Confirming opens the store and closes the hangar.
		mPopup.OnButtonConfirm();
		Frames(3);
		Assert.True(store.IsMenuOpened);
		Assert.True(mHangar.IsMenuClosed);
	}
}

/*
 * Builds and holds the game's item catalog. A lazily created shared instance fills four name-keyed
 * dictionaries (vehicles, weapons, modules, skins) in its constructor, taking store texts from
 * NAppProfile's localizer and picking purchase and upgrade prices according to
 * NAppProfile.FREEMIUM_MODE. Vehicles hold only the unique names of the weapons, modules and skins
 * they can equip, so callers resolve those names back through GetWeapon, GetModule and GetSkin.
 * Lookups return null for unknown names, and CreateInventoryItemProfile wraps a found item in the
 * profile type for its group. GetExistingVehicle turns a vehicle entry into a scene
 * PlayerController, reusing an active object or instantiating the prefab.
 */
using UnityEngine;
using System.Collections.Generic;

public class NInventoryManager
{
	/// <summary>
	/// Tags each item info with its catalog; each info subclass passes its own value to the base
	/// constructor, and GetItemInfo switches on it to pick which dictionary to search.
	/// </summary>
	public enum NInventoryGroupType
	{
		NINVENTORY_GROUP_VEHICLE,
		NINVENTORY_GROUP_WEAPON,
		NINVENTORY_GROUP_MODULE,
		NINVENTORY_GROUP_SKIN
	}

	/// <summary>
	/// Backing field for GetInstance; it stays null until the first call, which then builds the
	/// whole catalog.
	/// </summary>
	private static NInventoryManager ThisInstance = null;
	
	/// <summary>
	/// Catalogs keyed by each item's UniqueName. SetupInfo writes through the indexer, so a
	/// repeated name there replaces the earlier entry, while the public Add methods keep the first
	/// entry.
	/// </summary>
	private Dictionary<string, NInventoryVehicleInfo> mVehicles;
	private Dictionary<string, NInventoryWeaponInfo> mWeapons;
	private Dictionary<string, NInventoryModuleInfo> mModules;
	private Dictionary<string, NInventorySkinInfo> mSkins;
	
	/// <summary>
	/// Module keys; vehicles store these same strings, and the same value must be passed to
	/// GetModule or CreateInventoryItemProfile to find the entry.
	/// </summary>
	public static string NITEM_MODULE_SHIELD = "Mod_Sheild";
	public static string NITEM_MODULE_ATTRACTOR = "Mod_Attractor";
	public static string NITEM_MODULE_SHOCKWAVE = "Mod_Shockwave";
	
	/// <summary>
	/// Jet vehicle key and the keys of its gear; GetExistingVehicle also compares against the
	/// vehicle key to choose the scene object name.
	/// </summary>
	public static string NITEM_VEHICLE_JET = "Vehicle_Jet";
	public static string NITEM_WEAPON_JET_MISSILE = "WeaponJet_Missile";
	public static string NITEM_WEAPON_JET_MACHINEGUN = "WeaponJet_MachineGun";
	public static string NITEM_WEAPON_JET_LASER = "WeaponJet_Laser";
	public static string NITEM_SKIN_JET_STANDARD = "JetSkin_Standard";
	
	/// <summary>
	/// Heli counterparts; SetupInfo marks all three heli weapons as full-version only.
	/// </summary>
	public static string NITEM_VEHICLE_HELI = "Vehicle_Heli";
	public static string NITEM_WEAPON_HELI_MINIGUN = "WeaponHeli_MiniGun";
	public static string NITEM_WEAPON_HELI_ROCKET_LAUNCHER = "WeaponHeli_RocketLauncher";
	public static string NITEM_WEAPON_HELI_FLAME_THROWER = "WeaponHeli_FlameThrower";
	public static string NITEM_SKIN_HELI_STANDARD = "HeliSkin_Standard";
	
	/// <summary>
	/// Creates the shared instance on the first call. The constructor runs SetupInfo, so that call
	/// builds the whole catalog and needs NAppProfile to be ready, because SetupInfo reads its
	/// Localize instance.
	/// </summary>
	public static NInventoryManager GetInstance ()
	{
		if (ThisInstance == null) {
			ThisInstance = new NInventoryManager ();
		}
		
		return ThisInstance;
	}
	
	/// <summary>
	/// The constructor is public, so a caller can build a separate catalog beside the shared one;
	/// each instance runs the full SetupInfo.
	/// </summary>
	public NInventoryManager ()
	{
		mVehicles = new Dictionary<string, NInventoryVehicleInfo> ();
		mWeapons = new Dictionary<string, NInventoryWeaponInfo> ();
		mModules = new Dictionary<string, NInventoryModuleInfo> ();
		mSkins = new Dictionary<string, NInventorySkinInfo> ();
		
		// Must come after the four dictionaries are created, because SetupInfo writes into them
		// directly.
		SetupInfo ();
	}
	
	/// <summary>
	/// Fills the catalog in a fixed order: modules, jet weapons, the jet (linked to those weapons
	/// and to all three modules), jet skins, heli weapons, the heli, then heli skins. Prices are
	/// local integers that start at full-version values and are overwritten in freemium blocks
	/// before any item is built. A price change therefore has to go into the block for the mode it
	/// should apply to.
	/// </summary>
	private void SetupInfo ()
	{
		// Fetched once and reused for every module, weapon and vehicle description; skins take
		// their text from literal strings instead.
		NLocalize localize = NAppProfile.GetInstance().Localize;
		
		// cost settings
		int startingModuleCost = 2000;
		// Full-mode module prices: the shield costs startingModuleCost to buy and these four
		// values for upgrade levels 1 to 4; the attractor uses the PvM set below.
		int upgradeCostModule0 = 3000;
		int upgradeCostModule1 = 5000;
		int upgradeCostModule2 = 8000;
		int upgradeCostModule3 = 12000;
		
		int weaponCostPvM = 2000;
		int upgradeCostPvM0 = 3000;
		int upgradeCostPvM1 = 5000;
		int upgradeCostPvM2 = 7000;
		int upgradeCostPvM3 = 10000;
		
		int upgradeCostShockwave = 500;	// cost of each upgrade
		
		// FREE vs. FULL version cost changes
		if (NAppProfile.FREEMIUM_MODE == true) {
			// Freemium replaces every module price. For example, the shield then costs 3000 to buy
			// and 5000, 8000, 10000 and 15000 for levels 1 to 4, instead of 2000 and 3000, 5000,
			// 8000 and 12000.
			startingModuleCost = 3000;
			upgradeCostModule0 = 5000;
			upgradeCostModule1 = 8000;
			upgradeCostModule2 = 10000;
			upgradeCostModule3 = 15000;
		
			weaponCostPvM = 4000;
			upgradeCostPvM0 = 5000;
			upgradeCostPvM1 = 7000;
			upgradeCostPvM2 = 10000;
			upgradeCostPvM3 = 15000;
			
			upgradeCostShockwave = 1000;
		}
		
		// Modules
		NInventoryModuleInfo shieldModInfo = new NInventoryModuleInfo (NITEM_MODULE_SHIELD, 
		                                            "Energy Shield", 
		                                            1, 
		                                            5, 
		                                            "Prefab/Vehicles/Items/PFEnergyShield", 
		                                            startingModuleCost, 
		                                            false);

		// The shield has starting value 1 and max 5, so its cost array has five slots. Only levels
		// 1 to 4 are priced here, and level 5 keeps the zero set by the constructor.
		shieldModInfo.mStoreDescription = localize.GetText("shieldDesc");
		shieldModInfo.mIconName = "ShieldIcon";
		shieldModInfo.SetUpgradeCost (1, upgradeCostModule0);
		shieldModInfo.SetUpgradeCost (2, upgradeCostModule1);
		shieldModInfo.SetUpgradeCost (3, upgradeCostModule2);
		shieldModInfo.SetUpgradeCost (4, upgradeCostModule3);
		// Stored by reference, so the vehicle lists below need only the UniqueName to reach this
		// entry.
		mModules [shieldModInfo.UniqueName] = shieldModInfo;
		
		NInventoryModuleInfo attractorModInfo = new NInventoryModuleInfo (NITEM_MODULE_ATTRACTOR, 
		                                              "Attractor", 
		                                              1, 
		                                              5, 
		                                              "Prefab/Vehicles/Items/PFAttractor", 
		                                              weaponCostPvM, 
		                                              false);

		// The attractor is priced from the PvM values, not the module values: in full mode it
		// costs 2000 to buy, then 3000, 5000, 7000 and 10000 for levels 1 to 4.
		attractorModInfo.mStoreDescription = localize.GetText("attractorDesc");
		attractorModInfo.mIconName = "AttractorIcon";
		attractorModInfo.SetUpgradeCost (1, upgradeCostPvM0);
		attractorModInfo.SetUpgradeCost (2, upgradeCostPvM1);
		attractorModInfo.SetUpgradeCost (3, upgradeCostPvM2);
		attractorModInfo.SetUpgradeCost (4, upgradeCostPvM3);
		mModules [attractorModInfo.UniqueName] = attractorModInfo;
			
		// Starting value 0, max 3 and purchase price 0. All three slots get upgradeCostShockwave,
		// so each of levels 1 to 3 costs 500 in full mode or 1000 in freemium.
		NInventoryModuleInfo shockwaveModInfo = new NInventoryModuleInfo (NITEM_MODULE_SHOCKWAVE, 
		                                              "Shockwave", 
		                                              0, 
		                                              3, 
		                                              "Prefab/Vehicles/Items/PFShockwave", 
		                                              0, 
		                                              false);

		shockwaveModInfo.mStoreDescription = localize.GetText("shockwaveDesc");
		shockwaveModInfo.mIconName = "ShockwaveIcon";
		shockwaveModInfo.SetUpgradeCost (1, upgradeCostShockwave);
		shockwaveModInfo.SetUpgradeCost (2, upgradeCostShockwave);
		shockwaveModInfo.SetUpgradeCost (3, upgradeCostShockwave);
		mModules [shockwaveModInfo.UniqueName] = shockwaveModInfo;
		
		// Weapons
		int machineGunCostStart = 2000;
		// Jet weapon prices: each ...Cost value is the purchase price, and the Start, Mid1, Mid2
		// and Final values feed upgrade levels 1 to 4.
		int machineGunCostMid1 = 4000;
		int machineGunCostMid2 = 8000;
		int machineGunCostFinal = 12000;
		
		int missileCost = 3000;
		int missileCostStart = 5000;
		int missileCostMid1 = 8000;
		int missileCostMid2 = 12000;
		int missileCostFinal = 15000;
		
		int laserCost = 8000;
		int laserCostStart = 10000;
		int laserCostMid1 = 12000;
		int laserCostMid2 = 18000;
		int laserCostFinal = 25000;
		
		// FREEMIUM/FULL version cost changes
		if (NAppProfile.FREEMIUM_MODE == true) {
			// Freemium overrides only some values. The machine gun keeps 2000 and 4000 for levels
			// 1 and 2, and the missile keeps 5000 and 8000. The laser changes at every level; for
			// example, level 4 goes from 25000 to 50000.
			machineGunCostMid2 = 10000;
			machineGunCostFinal = 14000;
			
			missileCost = 4000;
			missileCostMid2 = 14000;
			missileCostFinal = 20000;
			
			laserCost = 10000;
			laserCostStart = 20000;
			laserCostMid1 = 30000;
			laserCostMid2 = 40000;
			laserCostFinal = 50000;
		}
		
		// Purchase price 0. This is also the jet's first AddWeapon call, which makes it the jet's
		// DefaultWeaponName.
		NInventoryWeaponInfo machineGunWeaponInfo = new NInventoryWeaponInfo(NITEM_WEAPON_JET_MACHINEGUN, 
		                                                                     "Dual Guns", 
		                                                                     1, 
		                                                                     5, 
		                                                                     "Prefab/Vehicles/Jet/Weapons/PFJetWeaponPulseCannon", 
		                                                                     0, 
		                                                                     false);
		machineGunWeaponInfo.mStoreDescription = localize.GetText("gunDesc");
		machineGunWeaponInfo.mIconName = "MachineGunIcon";
		
		machineGunWeaponInfo.SetUpgradeCost(1, machineGunCostStart);
		machineGunWeaponInfo.SetUpgradeCost(2, machineGunCostMid1);
		machineGunWeaponInfo.SetUpgradeCost(3, machineGunCostMid2);
		machineGunWeaponInfo.SetUpgradeCost(4, machineGunCostFinal);
		mWeapons[machineGunWeaponInfo.UniqueName] = machineGunWeaponInfo;
		
		NInventoryWeaponInfo missileWeaponInfo = new NInventoryWeaponInfo(NITEM_WEAPON_JET_MISSILE, 
		                                                                     "Homing Missiles", 
		                                                                     1, 
		                                                                     5, 
		                                                                     "Prefab/Vehicles/Jet/Weapons/PFJetWeaponAutoMissile", 
		                                                                     missileCost, 
		                                                                     false);
		missileWeaponInfo.mStoreDescription = localize.GetText("missileDesc");
		missileWeaponInfo.mIconName = "MissileIcon";
		missileWeaponInfo.SetUpgradeCost(1, missileCostStart);
		missileWeaponInfo.SetUpgradeCost(2, missileCostMid1);
		missileWeaponInfo.SetUpgradeCost(3, missileCostMid2);
		missileWeaponInfo.SetUpgradeCost(4, missileCostFinal);
		mWeapons[missileWeaponInfo.UniqueName] = missileWeaponInfo;
		
		NInventoryWeaponInfo laserWeaponInfo = new NInventoryWeaponInfo(NITEM_WEAPON_JET_LASER, 
		                                                                     "Laser", 
		                                                                     1, 
		                                                                     5, 
		                                                                     "Prefab/Vehicles/Jet/Weapons/PFJetWeaponLaser", 
		                                                                     laserCost, 
		                                                                     false);
		laserWeaponInfo.mStoreDescription = localize.GetText("laserDesc");
		laserWeaponInfo.mIconName = "LaserIcon";
		laserWeaponInfo.SetUpgradeCost(1, laserCostStart);
		laserWeaponInfo.SetUpgradeCost(2, laserCostMid1);
		laserWeaponInfo.SetUpgradeCost(3, laserCostMid2);
		laserWeaponInfo.SetUpgradeCost(4, laserCostFinal);
		// The laser is the only jet weapon flagged FullVersionOnly.
		laserWeaponInfo.FullVersionOnly = true;
		mWeapons[laserWeaponInfo.UniqueName] = laserWeaponInfo;
	
		// Jet
		NInventoryVehicleInfo jetVehicleInfo = new NInventoryVehicleInfo (NITEM_VEHICLE_JET, 
		                                              "Merc-450", 
		                                              "Prefab/Vehicles/Jet/PFJetPlayer", 
		                                              0, 
		                                              false,
		                                              3);

		jetVehicleInfo.mStoreDescription = localize.GetText("mercDesc");
		jetVehicleInfo.mIconName = "JetIcon";
		// The jet is registered before its weapon and module links are added. This works because
		// the dictionary holds the same object that the AddWeapon and AddModule calls below
		// change.
		mVehicles[jetVehicleInfo.UniqueName] = jetVehicleInfo;
		
		// Order matters: DefaultWeaponName returns the first weapon added, so the machine gun must
		// stay first.
		jetVehicleInfo.AddWeapon (machineGunWeaponInfo.UniqueName);
		jetVehicleInfo.AddWeapon (missileWeaponInfo.UniqueName);
		jetVehicleInfo.AddWeapon (laserWeaponInfo.UniqueName);
		jetVehicleInfo.AddModule (shieldModInfo.UniqueName);
		jetVehicleInfo.AddModule (attractorModInfo.UniqueName);
		jetVehicleInfo.AddModule (shockwaveModInfo.UniqueName);
		
		// Jet Skins
		int skinCostCommon = 5000;
		// Skin price tiers. Uncommon and rare hold the same amounts (10000 in full mode, 30000 in
		// freemium), and each AddJetSkin call picks one of the three variables.
		int skinCostUncommon = 10000;
		int skinCostRare = 10000;
		
		// FREEMIUM/FULL version cost changes
		if (NAppProfile.FREEMIUM_MODE == true) {
			skinCostCommon = 20000;
			skinCostUncommon = 30000;
			skinCostRare = 30000;
		}
		
		// The standard skin must be the first AddJetSkin call, because the jet's DefaultSkinName
		// returns the first skin added. It is free and passes string.Empty as resName, so its
		// paths get no suffix.
		AddJetSkin(NITEM_SKIN_JET_STANDARD, "Merc", string.Empty, 0, false, "Standard Merc-450 paint. Rust-proof and scratch resistant.", jetVehicleInfo, missileWeaponInfo.UniqueName, machineGunWeaponInfo.UniqueName, laserWeaponInfo.UniqueName);
		// Example: resName "_blacktiger" gives the body texture
		// "Skins/Jet/Jet_diffuse_blacktiger", the icon "IconPaint_Jet_blacktiger" and weapon
		// textures such as "Skins/Jet/missile_pack_diffuse_blacktiger".
		AddJetSkin("JetSkin_BlackTiger", "Tiger Black", "_blacktiger", skinCostCommon, false, "Ferocious as the night.", jetVehicleInfo, missileWeaponInfo.UniqueName, machineGunWeaponInfo.UniqueName, laserWeaponInfo.UniqueName);
		AddJetSkin("JetSkin_BlueTiger", "Tiger Blue", "_bluetiger", skinCostCommon, false, "Cold and calculating.", jetVehicleInfo, missileWeaponInfo.UniqueName, machineGunWeaponInfo.UniqueName, laserWeaponInfo.UniqueName);
		AddJetSkin("JetSkin_Jungle", "Jungle Camo", "_camo01", skinCostCommon, false, string.Empty, jetVehicleInfo, missileWeaponInfo.UniqueName, machineGunWeaponInfo.UniqueName, laserWeaponInfo.UniqueName);
		AddJetSkin("JetSkin_ArmyI", "Army I", "_camo02", skinCostUncommon, false, string.Empty, jetVehicleInfo, missileWeaponInfo.UniqueName, machineGunWeaponInfo.UniqueName, laserWeaponInfo.UniqueName);
		AddJetSkin("JetSkin_ArmyII", "Army II", "_camo03", skinCostCommon, false, string.Empty, jetVehicleInfo, missileWeaponInfo.UniqueName, machineGunWeaponInfo.UniqueName, laserWeaponInfo.UniqueName);
		AddJetSkin("JetSkin_Navy", "Navy", "_camo04", skinCostCommon, false, string.Empty, jetVehicleInfo, missileWeaponInfo.UniqueName, machineGunWeaponInfo.UniqueName, laserWeaponInfo.UniqueName);
		AddJetSkin("JetSkin_Giraffe", "Giraffe", "_giraffe", skinCostUncommon, false, "Yes, a Girrafe.", jetVehicleInfo, missileWeaponInfo.UniqueName, machineGunWeaponInfo.UniqueName, laserWeaponInfo.UniqueName);
		AddJetSkin("JetSkin_Gold", "GoldPlated", "_gold", skinCostUncommon, false, "Big Pimp'n.", jetVehicleInfo, missileWeaponInfo.UniqueName, machineGunWeaponInfo.UniqueName, laserWeaponInfo.UniqueName);
		AddJetSkin("JetSkin_Heart", "XoXo", "_heart", skinCostUncommon, false, "If looks could kill.", jetVehicleInfo, missileWeaponInfo.UniqueName, machineGunWeaponInfo.UniqueName, laserWeaponInfo.UniqueName);
		AddJetSkin("JetSkin_RedTiger", "Tiger Red", "_redtiger", skinCostCommon, false, "Blood Paint.", jetVehicleInfo, missileWeaponInfo.UniqueName, machineGunWeaponInfo.UniqueName, laserWeaponInfo.UniqueName);
		AddJetSkin("JetSkin_Racer", "Racer", "_stripes", skinCostCommon, false, "Fast and the Furious.", jetVehicleInfo, missileWeaponInfo.UniqueName, machineGunWeaponInfo.UniqueName, laserWeaponInfo.UniqueName);
		AddJetSkin("JetSkin_TigerShark", "Tiger Shark", "_tigershark", skinCostUncommon, false, "Nature's Killng Machine.", jetVehicleInfo, missileWeaponInfo.UniqueName, machineGunWeaponInfo.UniqueName, laserWeaponInfo.UniqueName);
		AddJetSkin("JetSkin_USA", "USA", "_usa", skinCostRare, false, "American Hero", jetVehicleInfo, missileWeaponInfo.UniqueName, machineGunWeaponInfo.UniqueName, laserWeaponInfo.UniqueName);
		AddJetSkin("JetSkin_UK", "UK", "_uk", skinCostRare, false, "Royal Air Force", jetVehicleInfo, missileWeaponInfo.UniqueName, machineGunWeaponInfo.UniqueName, laserWeaponInfo.UniqueName);
		AddJetSkin("JetSkin_Russia", "Russia", "_russia", skinCostRare, false, "Russian Hero", jetVehicleInfo, missileWeaponInfo.UniqueName, machineGunWeaponInfo.UniqueName, laserWeaponInfo.UniqueName);
		AddJetSkin("JetSkin_NewZealand", "New Zealand", "_nz", skinCostRare, false, "Warrior of the Sky", jetVehicleInfo, missileWeaponInfo.UniqueName, machineGunWeaponInfo.UniqueName, laserWeaponInfo.UniqueName);
		AddJetSkin("JetSkin_Japan", "Japan", "_japan", skinCostRare, false, "Rising Sun", jetVehicleInfo, missileWeaponInfo.UniqueName, machineGunWeaponInfo.UniqueName, laserWeaponInfo.UniqueName);
		AddJetSkin("JetSkin_Germany", "Germany", "_germany", skinCostRare, false, string.Empty, jetVehicleInfo, missileWeaponInfo.UniqueName, machineGunWeaponInfo.UniqueName, laserWeaponInfo.UniqueName);
		AddJetSkin("JetSkin_China", "China", "_china", skinCostRare, false, string.Empty, jetVehicleInfo, missileWeaponInfo.UniqueName, machineGunWeaponInfo.UniqueName, laserWeaponInfo.UniqueName);
		AddJetSkin("JetSkin_Canada", "Canada", "_canada", skinCostRare, false, string.Empty, jetVehicleInfo, missileWeaponInfo.UniqueName, machineGunWeaponInfo.UniqueName, laserWeaponInfo.UniqueName);
		AddJetSkin("JetSkin_Australia", "Australia", "_aus", skinCostRare, false, string.Empty, jetVehicleInfo, missileWeaponInfo.UniqueName, machineGunWeaponInfo.UniqueName, laserWeaponInfo.UniqueName);
		
		// Heli
		int heliCost = 50000;
		
		// Heli weapon prices follow the same pattern as the jet's; heliCost is the helicopter's
		// own purchase price.
		int heliMinigunCostStart = 2000;
		int heliMinigunCostMid1 = 4000;
		int heliMinigunCostMid2 = 8000;
		int heliMinigunCostFinal = 12000;
		
		int heliRocketLauncherCost = 3000;
		int heliRocketLauncherCostStart = 5000;
		int heliRocketLauncherCostMid1 = 8000;
		int heliRocketLauncherCostMid2 = 12000;
		int heliRocketLauncherCostFinal = 15000;
		
		int heliFlameThrowerCost = 10000;
		int heliFlameThrowerCostStart = 10000;
		int heliFlameThrowerCostMid1 = 12000;
		int heliFlameThrowerCostMid2 = 18000;
		int heliFlameThrowerCostFinal = 25000;
		
		// FREEMIUM/FULL version cost changes
		if (NAppProfile.FREEMIUM_MODE == true) {
			// Freemium raises the heli from 50000 to 1000000 and reprices its weapons, though the
			// minigun keeps 2000 for level 1.
			heliCost = 1000000;
			
			heliMinigunCostMid1 = 5000;
			heliMinigunCostMid2 = 10000;
			heliMinigunCostFinal = 14000;
			
			heliRocketLauncherCost = 5000;
			heliRocketLauncherCostStart = 8000;
			heliRocketLauncherCostMid1 = 12000;
			heliRocketLauncherCostMid2 = 18000;
			heliRocketLauncherCostFinal = 25000;
			
			heliFlameThrowerCost = 20000;
			heliFlameThrowerCostStart = 25000;
			heliFlameThrowerCostMid1 = 35000;
			heliFlameThrowerCostMid2 = 50000;
			heliFlameThrowerCostFinal = 60000;
		}
		
		// Purchase price 0, and it is added first to the heli's weapon list, so it becomes the
		// heli's DefaultWeaponName.
		NInventoryWeaponInfo heliGunWeaponInfo = new NInventoryWeaponInfo(NITEM_WEAPON_HELI_MINIGUN, 
		                                                                  "Spitzer", 
		                                                                  1, 
		                                                                  5, 
		                                                                  "Prefab/Vehicles/Heli/Weapons/PFHeliMiniGun", 
		                                                                  0, 
		                                                                  false);
		heliGunWeaponInfo.mStoreDescription = localize.GetText("minigunDesc");
		heliGunWeaponInfo.mIconName = "HeliMiniGun";
		heliGunWeaponInfo.SetUpgradeCost(1, heliMinigunCostStart);
		heliGunWeaponInfo.SetUpgradeCost(2, heliMinigunCostMid1);
		heliGunWeaponInfo.SetUpgradeCost(3, heliMinigunCostMid2);
		heliGunWeaponInfo.SetUpgradeCost(4, heliMinigunCostFinal);
		// All three heli weapons, the heli itself and every heli skin are flagged FullVersionOnly,
		// unlike the jet, where only the laser is.
		heliGunWeaponInfo.FullVersionOnly = true;
		mWeapons[heliGunWeaponInfo.UniqueName] = heliGunWeaponInfo;
		
		NInventoryWeaponInfo heliRocketLauncherWeaponInfo = new NInventoryWeaponInfo(NITEM_WEAPON_HELI_ROCKET_LAUNCHER, 
		                                                              "Smart Rockets", 
		                                                              1, 
		                                                              5, 
		                                                              "Prefab/Vehicles/Heli/Weapons/PFHeliRocketLauncher", 
		                                                              heliRocketLauncherCost, 
		                                                              false);
		heliRocketLauncherWeaponInfo.mStoreDescription = localize.GetText("rocketDesc");
		heliRocketLauncherWeaponInfo.mIconName = "HeliRocket";
		heliRocketLauncherWeaponInfo.SetUpgradeCost(1, heliRocketLauncherCostStart);
		heliRocketLauncherWeaponInfo.SetUpgradeCost(2, heliRocketLauncherCostMid1);
		heliRocketLauncherWeaponInfo.SetUpgradeCost(3, heliRocketLauncherCostMid2);
		heliRocketLauncherWeaponInfo.SetUpgradeCost(4, heliRocketLauncherCostFinal);
		heliRocketLauncherWeaponInfo.FullVersionOnly = true;
		mWeapons[heliRocketLauncherWeaponInfo.UniqueName] = heliRocketLauncherWeaponInfo;
		
		NInventoryWeaponInfo heliFlameMachineGunWeaponInfo = new NInventoryWeaponInfo(NITEM_WEAPON_HELI_FLAME_THROWER, 
		                                                             "Inferno", 
		                                                             1, 
		                                                             5, 
		                                                             "Prefab/Vehicles/Heli/Weapons/PFHeliFlameThrower", 
		                                                             heliFlameThrowerCost, 
		                                                             false);
		heliFlameMachineGunWeaponInfo.mStoreDescription = localize.GetText("flamethrowerDesc");
		heliFlameMachineGunWeaponInfo.mIconName = "HeliFlameThrower";
		heliFlameMachineGunWeaponInfo.SetUpgradeCost(1, heliFlameThrowerCostStart);
		heliFlameMachineGunWeaponInfo.SetUpgradeCost(2, heliFlameThrowerCostMid1);
		heliFlameMachineGunWeaponInfo.SetUpgradeCost(3, heliFlameThrowerCostMid2);
		heliFlameMachineGunWeaponInfo.SetUpgradeCost(4, heliFlameThrowerCostFinal);
		heliFlameMachineGunWeaponInfo.FullVersionOnly = true;
		mWeapons[heliFlameMachineGunWeaponInfo.UniqueName] = heliFlameMachineGunWeaponInfo;
		
		
		NInventoryVehicleInfo heliVehicleInfo = new NInventoryVehicleInfo (NITEM_VEHICLE_HELI, 
		                                              "HellCat", 
		                                              "Prefab/Vehicles/Heli/PFHeli", 
		                                              heliCost, 
		                                              false,
		                                              3);

		heliVehicleInfo.mStoreDescription = localize.GetText("heliDesc");
		heliVehicleInfo.mIconName = "HeliIcon";
		heliVehicleInfo.FullVersionOnly = true;
		// Same pattern as the jet: the heli is registered first, then linked to its weapons and
		// modules.
		mVehicles[heliVehicleInfo.UniqueName] = heliVehicleInfo;

		heliVehicleInfo.AddWeapon(heliGunWeaponInfo.UniqueName);
		heliVehicleInfo.AddWeapon(heliRocketLauncherWeaponInfo.UniqueName);
		heliVehicleInfo.AddWeapon(heliFlameMachineGunWeaponInfo.UniqueName);
		// These are the same module entries the jet links to, so both vehicles share one set of
		// module prices.
		heliVehicleInfo.AddModule (shieldModInfo.UniqueName);
		heliVehicleInfo.AddModule (attractorModInfo.UniqueName);
		heliVehicleInfo.AddModule (shockwaveModInfo.UniqueName);
		
		// Heli Skins
		AddHeliSkin(NITEM_SKIN_HELI_STANDARD, "Grey Metal", "standard", 0, false, heliVehicleInfo, heliGunWeaponInfo.UniqueName, heliRocketLauncherWeaponInfo.UniqueName, heliFlameMachineGunWeaponInfo.UniqueName);
		// Heli skin prices are literal 5000 and do not change with FREEMIUM_MODE. The standard
		// skin added just above comes first and so becomes DefaultSkinName. Example: "camo_brown"
		// maps the body and all three weapons to "Skins/Heli/Heli_camo_brown".
		AddHeliSkin("HeliSkin_CamoBrown", "Camo", "camo_brown", 5000, false, heliVehicleInfo, heliGunWeaponInfo.UniqueName, heliRocketLauncherWeaponInfo.UniqueName, heliFlameMachineGunWeaponInfo.UniqueName);
		AddHeliSkin("HeliSkin_HoneyComb", "Honeycomb", "honeycomb", 5000, false, heliVehicleInfo, heliGunWeaponInfo.UniqueName, heliRocketLauncherWeaponInfo.UniqueName, heliFlameMachineGunWeaponInfo.UniqueName);
		AddHeliSkin("HeliSkin_Girrafe", "Giraffe", "giraffe", 5000, false, heliVehicleInfo, heliGunWeaponInfo.UniqueName, heliRocketLauncherWeaponInfo.UniqueName, heliFlameMachineGunWeaponInfo.UniqueName);
		AddHeliSkin("HeliSkin_SpecOps", "Spec Ops", "ops", 5000, false, heliVehicleInfo, heliGunWeaponInfo.UniqueName, heliRocketLauncherWeaponInfo.UniqueName, heliFlameMachineGunWeaponInfo.UniqueName);
		AddHeliSkin("HeliSkin_Orange", "Orange", "orange", 5000, false, heliVehicleInfo, heliGunWeaponInfo.UniqueName, heliRocketLauncherWeaponInfo.UniqueName, heliFlameMachineGunWeaponInfo.UniqueName);
		AddHeliSkin("HeliSkin_Shark", "Shark", "shark", 5000, false, heliVehicleInfo, heliGunWeaponInfo.UniqueName, heliRocketLauncherWeaponInfo.UniqueName, heliFlameMachineGunWeaponInfo.UniqueName);
		AddHeliSkin("HeliSkin_Stone", "Stone", "stones", 5000, false, heliVehicleInfo, heliGunWeaponInfo.UniqueName, heliRocketLauncherWeaponInfo.UniqueName, heliFlameMachineGunWeaponInfo.UniqueName);
		AddHeliSkin("HeliSkin_Torn", "Torn", "torn", 5000, false, heliVehicleInfo, heliGunWeaponInfo.UniqueName, heliRocketLauncherWeaponInfo.UniqueName, heliFlameMachineGunWeaponInfo.UniqueName);
		AddHeliSkin("HeliSkin_Zebra", "Zebra", "zebra", 5000, false, heliVehicleInfo, heliGunWeaponInfo.UniqueName, heliRocketLauncherWeaponInfo.UniqueName, heliFlameMachineGunWeaponInfo.UniqueName);
	}
	
	/// <summary>
	/// Builds one jet skin from a texture suffix: the body, icon and per-weapon textures are all
	/// resName appended to fixed prefixes. The skin is then stored in mSkins and appended to the
	/// jet's skin list. The three weapon names become resource-map keys, so they must differ,
	/// because the map's Add throws on a repeated key.
	/// </summary>
	private void AddJetSkin(string uniqueName, string menuName, string resName, int purchasePrice, bool isLocked, string desc, NInventoryVehicleInfo jet, string missileName, string machineGunName, string laserName)
	{
		NInventorySkinInfo skin = new NInventorySkinInfo(uniqueName, menuName, "Skins/Jet/Jet_diffuse" + resName, purchasePrice, isLocked);
		skin.mStoreDescription = desc;
		
		skin.mIconName = "IconPaint_Jet" + resName;
		
		skin.AddResourceEntry(missileName, "Skins/Jet/missile_pack_diffuse" + resName);
		skin.AddResourceEntry(machineGunName, "Skins/Jet/cannon_diffuse" + resName);
		skin.AddResourceEntry(laserName, "Skins/Jet/laser_diffuse" + resName);

		// Indexer write: a repeated uniqueName replaces the stored skin. The jet's AddSkin skips a
		// name it already lists, so the jet keeps one entry, which now resolves to the newer skin.
		mSkins[skin.UniqueName] = skin;
		
		jet.AddSkin(skin.UniqueName);
	}
	
	/// <summary>
	/// Heli variant of AddJetSkin. It takes no description, uses "Heli_" plus resName for the body
	/// and for all three weapon entries, and marks the skin FullVersionOnly.
	/// </summary>
	private void AddHeliSkin(string uniqueName, string menuName, string resName, int purchasePrice, bool isLocked, NInventoryVehicleInfo heli, string gunName, string rocketName, string flameName)
	{
		NInventorySkinInfo skin = new NInventorySkinInfo(uniqueName, menuName, "Skins/Heli/Heli_" + resName, purchasePrice, isLocked);
		skin.mIconName = "IconPaint_Heli_" + resName;
		
		skin.AddResourceEntry(gunName, "Skins/Heli/Heli_" + resName);
		skin.AddResourceEntry(rocketName, "Skins/Heli/Heli_" + resName);
		skin.AddResourceEntry(flameName, "Skins/Heli/Heli_" + resName);
		skin.FullVersionOnly = true;
		
		mSkins[skin.UniqueName] = skin;
		
		heli.AddSkin(skin.UniqueName);
	}
	
	/// <summary>
	/// Searches vehicles, then weapons, modules and skins, and wraps the first match in the profile
	/// type for that group. Each successful lookup runs twice, once to test and once to pass the
	/// item. Returns null when no group holds the name.
	/// </summary>
	public NInventoryItemProfile CreateInventoryItemProfile (string itemName)
	{
		if (GetVehicle(itemName) != null) {
			return new NInventoryVehicleProfile (GetVehicle (itemName));
		} else if (GetWeapon(itemName) != null) {
			return new NInventoryWeaponProfile (GetWeapon (itemName));
		} else if (GetModule(itemName) != null) {
			return new NInventoryModuleProfile (GetModule (itemName));
		} else if (GetSkin(itemName) != null) {
			return new NInventorySkinProfile (GetSkin (itemName));
		}
		
		return null;
	}
	
	/// <summary>
	/// Searches only the requested group, so a name that belongs to another group returns null
	/// instead of falling through as it does in CreateInventoryItemProfile.
	/// </summary>
	public NInventoryItemInfo GetItemInfo(NInventoryGroupType groupType, string itemName)
	{
		if (groupType == NInventoryGroupType.NINVENTORY_GROUP_VEHICLE) {
			return GetVehicle(itemName);
		} else if (groupType == NInventoryGroupType.NINVENTORY_GROUP_WEAPON) {
			return GetWeapon(itemName);
		} else if (groupType == NInventoryGroupType.NINVENTORY_GROUP_MODULE) {
			return GetModule(itemName);
		} else if (groupType == NInventoryGroupType.NINVENTORY_GROUP_SKIN) {
			return GetSkin(itemName);
		}
		
		return null;		
	}

	/// <summary>
	/// The first registration wins: a name already present is ignored, and the stored entry is not
	/// replaced. The vehicle must not be null, since its UniqueName is read first.
	/// </summary>
	public void AddVehicle (NInventoryVehicleInfo vehicle)
	{
		if (!mVehicles.ContainsKey (vehicle.UniqueName)) {
			mVehicles [vehicle.UniqueName] = vehicle;
		}
	}
	
	/// <summary>
	/// Returns null for an unknown name. A null name throws from ContainsKey, because Dictionary
	/// rejects null keys.
	/// </summary>
	public NInventoryVehicleInfo GetVehicle (string name)
	{
		if (mVehicles.ContainsKey (name)) {
			return mVehicles [name];
		}
		
		return null;
	}
	
	public List<string> GetVehicleNames ()
	{
		// Returns a new list copied from the keys, so callers can change it without altering the
		// catalog.
		return new List<string> (mVehicles.Keys);
	}
	
	public void AddWeapon (NInventoryWeaponInfo weapon)
	{
		if (!mWeapons.ContainsKey (weapon.UniqueName)) {
			mWeapons [weapon.UniqueName] = weapon;
		}
	}
	
	public NInventoryWeaponInfo GetWeapon (string name)
	{
		if (mWeapons.ContainsKey (name)) {
			return mWeapons [name];
		}
		
		return null;
	}

	public void AddModule (NInventoryModuleInfo module)
	{
		if (!mModules.ContainsKey (module.UniqueName)) {
			mModules [module.UniqueName] = module;
		}
	}
	
	public NInventoryModuleInfo GetModule (string name)
	{
		if (mModules.ContainsKey (name)) {
			return mModules [name];
		}
		
		return null;
	}

	public void AddSkin (NInventorySkinInfo skin)
	{
		if (!mSkins.ContainsKey (skin.UniqueName)) {
			mSkins [skin.UniqueName] = skin;
		}
	}
	
	public NInventorySkinInfo GetSkin (string name)
	{
		if (mSkins.ContainsKey (name)) {
			return mSkins [name];
		}
		
		return null;
	}

	/*
	 * Attempts to find the vehicle instantiated in the scene.
	 * If it isn't there, loads the prefab and creates the vehicle.
	 */
	public PlayerController GetExistingVehicle(NInventoryVehicleInfo vehicleInfo)
	{
		// Scene object name for the two known vehicles. Any other vehicle leaves this null, which
		// skips the scene search and leaves the spawned clone unrenamed, so every call for such a
		// vehicle instantiates a new object.
		string playerName = null;
		
		if (vehicleInfo.UniqueName == NInventoryManager.NITEM_VEHICLE_JET) {
			playerName = "PFJetPlayer";		
		} else if (vehicleInfo.UniqueName == NInventoryManager.NITEM_VEHICLE_HELI) {
			playerName = "PFHeli";
		}
		
		PlayerController playerController = null;
		GameObject vehicle = null;
		
		if (playerName != null) {
			// GameObject.Find matches the object's name and returns only active objects. A spawned
			// clone is renamed to playerName below, so it is found here later while active.
			vehicle = GameObject.Find(playerName);
		}
		
		if (vehicle == null) {
			Debug.Log ("Creating player controller (vehicle) from resource :" + vehicleInfo.ResourcePath);
			
			// Resources.Load returns null for a missing path, and the as-cast gives null for an
			// asset that is not a GameObject; both cases reach the error branch.
			Object obj = Resources.Load(vehicleInfo.ResourcePath);
			GameObject prefabVehicle = obj as GameObject;
			if (prefabVehicle == null) {
				Debug.LogError("Unable to create player controller (vehicle) from resource");
			} else {
				// The new instance is named for later lookups but not parented here.
				vehicle = Object.Instantiate(prefabVehicle) as GameObject; // create prefab
				// Without a known name, the clone keeps the default name Unity gives instances.
				if (playerName != null) {
					vehicle.name = playerName;
				}
			}
		}
		
		// Reached with null when loading failed; the method then returns null.
		if (vehicle == null) {
			Debug.LogError("Unable to create PlayerController for vehicle: " + vehicleInfo.UniqueName);
		} else {
			// GetComponent returns null if the object has no PlayerController, so callers can
			// still receive null here.
			playerController = vehicle.GetComponent<PlayerController>();
		}
		
		return playerController;
	}
}

using UnityEngine;
using System.Collections.Generic;

// NPlayerProfile
//
// Everything one player (one profile slot) owns: stats, enerjules, inventory and active vehicle,
// stage records, achievements, objectives and rank. SaveAll writes it all into the profile's own
// NProfileTable and stores that table as one string under KeyPlayerProfile + slot index, through
// NAppProfile's key-value methods; LoadAll reads it back. NPlayerProfileManager creates, loads and
// deletes the profiles.
public class NPlayerProfile
{
	#region ranks

	public class RankInfo
	{
		public string mRankName;
		// completed objectives (stars) needed to leave this rank for the next one.
		public int mRequiredStars;

		public RankInfo(string rankName, int requiredStars)
		{
			mRankName = rankName;
			mRequiredStars = requiredStars;
		}
	}

	// Each band (difference to the previous rank) fits the objectives menu's 7 stars, and the
	// last rank needs every objective.
	private static RankInfo[] Ranks = new RankInfo[]
	{
		new RankInfo("Cadet", 3),
		new RankInfo("Airman", 6),
		new RankInfo("Sergeant", 10),
		new RankInfo("Lieutenant", 15),
		new RankInfo("Captain", 21),
		new RankInfo("Major", 27),
		new RankInfo("Colonel", 34),
		new RankInfo("General", 41),
		new RankInfo("Ace", 48)
	};

	// Null past the last rank (or below 0).
	public static RankInfo GetRank(int rank)
	{
		if (rank >= 0 && rank < Ranks.Length)
		{
			return Ranks[rank];
		}
		return null;
	}

	#endregion

	#region profile save key constants

	// PlayerPrefs key of a slot's table is KeyPlayerProfile + slot index.
	public const string KeyPlayerProfile = "JAMPlayerProfile";

	public const string KeyPlayerName = "PNAME";
	public const string KeyPlayerID = "PID";
	private const string KeyEJUnused = "EJU";
	private const string KeyEJUsed = "EJUSD";
	private const string KeyEJGameCollected = "EJGC";
	private const string KeyTotalKills = "TK";
	private const string KeyTotalDeaths = "TD";
	private const string KeyFlightTime = "FT";
	private const string KeyMissionsFlown = "MF";
	private const string KeyMissionsCompleted = "MC";
	private const string KeyShockwavesUsed = "SWU";
	private const string KeyShockwaveKills = "SWK";
	private const string KeyTotalGunDamage = "DGUN";
	private const string KeyTotalMissileDamage = "DMSL";
	private const string KeyTotalLaserDamage = "DLSR";
	private const string KeyTotalRocketDamage = "DRKT";
	private const string KeyTotalFlamethrowerDamage = "DFLM";
	private const string KeyPlayerRank = "RANK";
	private const string KeyEndCampaignMessage = "ECMD";
	private const string KeyActiveStageIndex = "ASI";
	private const string KeyInventoryCount = "INV_N";
	private const string KeyInventoryItem = "INV_";		// + list index: item name
	private const string KeyItem = "ITM_";				// + item name: the item's own values
	private const string KeyActiveVehicle = "AVEH";
	private const string KeyStage = "STG";				// + (int)stage index + "_"

	public static string GetStorageKey(int slotIndex)
	{
		return KeyPlayerProfile + slotIndex.ToString();
	}

	#endregion

	#region instance members

	private int mSlotIndex;
	private NProfileTable mProfileTable;

	private string mPlayerName;
	// signed-in social player the profile belongs to (empty: not tied yet).
	private string mPlayerID;

	// enerjules
	private int mEJUnused;
	private int mEJUsed;
	private int mEJGameCollected;

	// stats
	private int mTotalKills;
	private int mTotalDeaths;
	private int mFlightTime;		// seconds
	private int mMissionsFlown;
	private int mMissionsCompleted;
	private int mShockwavesUsed;
	private int mShockwaveKills;
	private int mTotalGunDamage;
	private int mTotalMissileDamage;
	private int mTotalLaserDamage;
	private int mTotalRocketDamage;
	private int mTotalFlamethrowerDamage;

	private int mPlayerRank;
	private bool mEndCampaignMessageDisplayed;

	// stage selected in the stage menu
	public NStageProfile.NStageIndex vActiveStageIndex;

	// inventory by unique item name
	private Dictionary<string, NInventoryItemProfile> mInventory;
	private NInventoryVehicleProfile mActiveVehicleProfile;

	private List<NStagePlayerProfile> mStagePlayerProfiles;
	private NAchievementsProfile mAchievementsProfile;
	private NObjectivesProfile mObjectivesProfile;

	#endregion

	// A new profile has an empty inventory and only stage 1 normal unlocked; LoadAll fills it in.
	public NPlayerProfile(int slotIndex)
	{
		mSlotIndex = slotIndex;
		mProfileTable = new NProfileTable();
		mPlayerName = "Pilot";
		mPlayerID = string.Empty;
		vActiveStageIndex = NStageProfile.NStageIndex.NSTAGE1;

		mInventory = new Dictionary<string, NInventoryItemProfile>();

		mStagePlayerProfiles = new List<NStagePlayerProfile>();
		for (int i = 0; i < NStageProfile.MAX_STAGES; ++i)
		{
			NStageProfile stageProfile = NStageProfile.GetStageProfile(NStageProfile.NStageIndex.NSTAGE1 + i);
			if (stageProfile != null)
			{
				mStagePlayerProfiles.Add(new NStagePlayerProfile(stageProfile));
			}
		}
		UnlockStage(NStageProfile.NStageIndex.NSTAGE1, NStageDifficultyProfile.NStageDifficulty.NSTAGE_DIFFICULTY_NORMAL);

		mAchievementsProfile = new NAchievementsProfile();
		mObjectivesProfile = new NObjectivesProfile();
	}

	#region load and save

	// Reads the slot's saved table. Missing keys keep the new-profile values, and a profile without
	// inventory (new, or its saved text was damaged) gets the starting jet.
	public void LoadAll()
	{
		mProfileTable.Deserialize(NAppProfile.LoadKeyValueString(GetStorageKey(mSlotIndex), string.Empty));

		mPlayerName				= mProfileTable.GetString(KeyPlayerName, mPlayerName);
		mPlayerID				= mProfileTable.GetString(KeyPlayerID, mPlayerID);

		mEJUnused				= mProfileTable.GetInt(KeyEJUnused, mEJUnused);
		mEJUsed					= mProfileTable.GetInt(KeyEJUsed, mEJUsed);
		mEJGameCollected		= mProfileTable.GetInt(KeyEJGameCollected, mEJGameCollected);

		mTotalKills				= mProfileTable.GetInt(KeyTotalKills, mTotalKills);
		mTotalDeaths			= mProfileTable.GetInt(KeyTotalDeaths, mTotalDeaths);
		mFlightTime				= mProfileTable.GetInt(KeyFlightTime, mFlightTime);
		mMissionsFlown			= mProfileTable.GetInt(KeyMissionsFlown, mMissionsFlown);
		mMissionsCompleted		= mProfileTable.GetInt(KeyMissionsCompleted, mMissionsCompleted);
		mShockwavesUsed			= mProfileTable.GetInt(KeyShockwavesUsed, mShockwavesUsed);
		mShockwaveKills			= mProfileTable.GetInt(KeyShockwaveKills, mShockwaveKills);
		mTotalGunDamage			= mProfileTable.GetInt(KeyTotalGunDamage, mTotalGunDamage);
		mTotalMissileDamage		= mProfileTable.GetInt(KeyTotalMissileDamage, mTotalMissileDamage);
		mTotalLaserDamage		= mProfileTable.GetInt(KeyTotalLaserDamage, mTotalLaserDamage);
		mTotalRocketDamage		= mProfileTable.GetInt(KeyTotalRocketDamage, mTotalRocketDamage);
		mTotalFlamethrowerDamage = mProfileTable.GetInt(KeyTotalFlamethrowerDamage, mTotalFlamethrowerDamage);

		mPlayerRank				= mProfileTable.GetInt(KeyPlayerRank, mPlayerRank);
		mEndCampaignMessageDisplayed = mProfileTable.GetBool(KeyEndCampaignMessage, mEndCampaignMessageDisplayed);

		NStageProfile.NStageIndex activeStageIndex = (NStageProfile.NStageIndex)mProfileTable.GetInt(KeyActiveStageIndex, (int)vActiveStageIndex);
		if (GetStagePlayerProfile(activeStageIndex) != null)
		{
			vActiveStageIndex = activeStageIndex;
		}

		for (int i = 0, iMax = mStagePlayerProfiles.Count; i < iMax; ++i)
		{
			NStagePlayerProfile stage = mStagePlayerProfiles[i];
			stage.LoadAll(mProfileTable, KeyStage + (int)stage.StageIndex + "_");
		}

		mAchievementsProfile.LoadAll(mProfileTable);
		mObjectivesProfile.LoadAll(mProfileTable);

		LoadInventory();
	}

	private void LoadInventory()
	{
		mInventory.Clear();
		mActiveVehicleProfile = null;

		NInventoryManager inventoryManager = NInventoryManager.GetInstance();
		int count = mProfileTable.GetInt(KeyInventoryCount, 0);
		for (int i = 0; i < count; ++i)
		{
			string itemName = mProfileTable.GetString(KeyInventoryItem + i, string.Empty);
			// names no longer in the catalogue are dropped.
			AddItemToInventory(inventoryManager.CreateInventoryItemProfile(itemName));
		}

		if (mInventory.Count == 0)
		{
			GiveStartingInventory();
			return;
		}

		// Vehicles look up their weapons, skin and modules in the inventory, so they load last.
		List<NInventoryVehicleProfile> vehicles = new List<NInventoryVehicleProfile>();
		foreach (NInventoryItemProfile item in mInventory.Values)
		{
			NInventoryVehicleProfile vehicle = item as NInventoryVehicleProfile;
			if (vehicle != null)
			{
				vehicles.Add(vehicle);
			}
			else
			{
				item.LoadAll(mProfileTable, KeyItem + item.ItemInfo.UniqueName, this);
			}
		}
		for (int i = 0; i < vehicles.Count; ++i)
		{
			vehicles[i].LoadAll(mProfileTable, KeyItem + vehicles[i].ItemInfo.UniqueName, this);
		}

		if (!SetActiveVehicleProfile(mProfileTable.GetString(KeyActiveVehicle, NInventoryManager.NITEM_VEHICLE_JET)) && vehicles.Count > 0)
		{
			SetActiveVehicleProfile(vehicles[0].ItemInfo.UniqueName);
		}
		if (mActiveVehicleProfile != null)
		{
			// shared modules carry the equipped state of the active vehicle.
			mActiveVehicleProfile.RefreshEquippedModules(this);
		}
	}

	// The jet with its default weapon in slot 1 and its default skin.
	private void GiveStartingInventory()
	{
		NInventoryManager inventoryManager = NInventoryManager.GetInstance();
		NInventoryVehicleProfile jet = inventoryManager.CreateInventoryItemProfile(NInventoryManager.NITEM_VEHICLE_JET) as NInventoryVehicleProfile;
		if (jet == null)
		{
			Debug.LogError("Unable to create the starting vehicle");
			return;
		}
		AddItemToInventory(jet);

		NInventoryWeaponProfile weapon = inventoryManager.CreateInventoryItemProfile(jet.VehicleInfo.DefaultWeaponName) as NInventoryWeaponProfile;
		if (weapon != null)
		{
			AddItemToInventory(weapon);
			jet.EquipWeaponAt(1, weapon);
		}

		NInventorySkinProfile skin = inventoryManager.CreateInventoryItemProfile(jet.VehicleInfo.DefaultSkinName) as NInventorySkinProfile;
		if (skin != null)
		{
			AddItemToInventory(skin);
			jet.EquipSkin(skin);
		}

		SetActiveVehicleProfile(jet.ItemInfo.UniqueName);
	}

	// Writes everything into the profile table and stores it at once, so a purchase or a finished
	// stage survives the app being killed.
	public void SaveAll()
	{
		mProfileTable.SetString(NAppProfile.KeyTimeStamp, NAppProfile.GetSecondsSinceEpoch().ToString());
		mProfileTable.SetString(KeyPlayerName, mPlayerName);
		mProfileTable.SetString(KeyPlayerID, mPlayerID);

		mProfileTable.SetInt(KeyEJUnused, mEJUnused);
		mProfileTable.SetInt(KeyEJUsed, mEJUsed);
		mProfileTable.SetInt(KeyEJGameCollected, mEJGameCollected);

		mProfileTable.SetInt(KeyTotalKills, mTotalKills);
		mProfileTable.SetInt(KeyTotalDeaths, mTotalDeaths);
		mProfileTable.SetInt(KeyFlightTime, mFlightTime);
		mProfileTable.SetInt(KeyMissionsFlown, mMissionsFlown);
		mProfileTable.SetInt(KeyMissionsCompleted, mMissionsCompleted);
		mProfileTable.SetInt(KeyShockwavesUsed, mShockwavesUsed);
		mProfileTable.SetInt(KeyShockwaveKills, mShockwaveKills);
		mProfileTable.SetInt(KeyTotalGunDamage, mTotalGunDamage);
		mProfileTable.SetInt(KeyTotalMissileDamage, mTotalMissileDamage);
		mProfileTable.SetInt(KeyTotalLaserDamage, mTotalLaserDamage);
		mProfileTable.SetInt(KeyTotalRocketDamage, mTotalRocketDamage);
		mProfileTable.SetInt(KeyTotalFlamethrowerDamage, mTotalFlamethrowerDamage);

		mProfileTable.SetInt(KeyPlayerRank, mPlayerRank);
		mProfileTable.SetBool(KeyEndCampaignMessage, mEndCampaignMessageDisplayed);
		mProfileTable.SetInt(KeyActiveStageIndex, (int)vActiveStageIndex);

		int index = 0;
		foreach (NInventoryItemProfile item in mInventory.Values)
		{
			string itemName = item.ItemInfo.UniqueName;
			mProfileTable.SetString(KeyInventoryItem + index, itemName);
			item.SaveAll(mProfileTable, KeyItem + itemName, this);
			++index;
		}
		mProfileTable.SetInt(KeyInventoryCount, index);
		if (mActiveVehicleProfile != null)
		{
			mProfileTable.SetString(KeyActiveVehicle, mActiveVehicleProfile.ItemInfo.UniqueName);
		}

		for (int i = 0, iMax = mStagePlayerProfiles.Count; i < iMax; ++i)
		{
			NStagePlayerProfile stage = mStagePlayerProfiles[i];
			stage.SaveAll(mProfileTable, KeyStage + (int)stage.StageIndex + "_");
		}

		mAchievementsProfile.SaveAll(mProfileTable);
		mObjectivesProfile.SaveAll(mProfileTable);

		NAppProfile.SaveKeyValueString(GetStorageKey(mSlotIndex), mProfileTable.Serialize());
	}

	#endregion

	#region identity

	public int SlotIndex
	{
		get{ return mSlotIndex; }
	}

	public string PlayerName
	{
		get{ return mPlayerName; }
		set{ mPlayerName = value; }
	}

	public string PlayerID
	{
		get{ return mPlayerID; }
		set{ mPlayerID = (value != null) ? value : string.Empty; }
	}

	#endregion

	#region enerjules

	public int PlayerEJUnused
	{
		get{ return mEJUnused; }
	}

	public int PlayerEJUsed
	{
		get{ return mEJUsed; }
	}

	public int PlayerEJGameCollected
	{
		get{ return mEJGameCollected; }
	}

	public void AddEJUnused(int amount)
	{
		mEJUnused = NAppProfile.SafeIncrementInt(mEJUnused, amount);
	}

	// Floors at zero.
	public void DecrementEJUnused(int amount)
	{
		mEJUnused = NAppProfile.SafeDecrementInt(mEJUnused, amount);
	}

	public void AddEJUsed(int amount)
	{
		mEJUsed = NAppProfile.SafeIncrementInt(mEJUsed, amount);
	}

	public void AddEJGameCollected(int amount)
	{
		mEJGameCollected = NAppProfile.SafeIncrementInt(mEJGameCollected, amount);
	}

	#endregion

	#region stats

	public int TotalKills { get{ return mTotalKills; } }
	public int TotalDeaths { get{ return mTotalDeaths; } }
	public int FlightTime { get{ return mFlightTime; } }
	public int MissionsFlown { get{ return mMissionsFlown; } }
	public int MissionsCompleted { get{ return mMissionsCompleted; } }
	public int ShockwavesUsed { get{ return mShockwavesUsed; } }
	public int ShockwaveKills { get{ return mShockwaveKills; } }
	public int TotalGunDamage { get{ return mTotalGunDamage; } }
	public int TotalMissileDamage { get{ return mTotalMissileDamage; } }
	public int TotalLaserDamage { get{ return mTotalLaserDamage; } }

	public void AddTotalKills(int amount) { mTotalKills = NAppProfile.SafeIncrementInt(mTotalKills, amount); }
	public void AddTotalDeaths(int amount) { mTotalDeaths = NAppProfile.SafeIncrementInt(mTotalDeaths, amount); }
	public void AddFlightTime(int seconds) { mFlightTime = NAppProfile.SafeIncrementInt(mFlightTime, seconds); }
	public void AddMissionFlown(int amount) { mMissionsFlown = NAppProfile.SafeIncrementInt(mMissionsFlown, amount); }
	public void AddMissionCompleted(int amount) { mMissionsCompleted = NAppProfile.SafeIncrementInt(mMissionsCompleted, amount); }
	public void AddShockwavesUsed(int amount) { mShockwavesUsed = NAppProfile.SafeIncrementInt(mShockwavesUsed, amount); }
	public void AddShockwaveKills(int amount) { mShockwaveKills = NAppProfile.SafeIncrementInt(mShockwaveKills, amount); }
	public void AddTotalGunDamage(int amount) { mTotalGunDamage = NAppProfile.SafeIncrementInt(mTotalGunDamage, amount); }
	public void AddTotalMissileDamage(int amount) { mTotalMissileDamage = NAppProfile.SafeIncrementInt(mTotalMissileDamage, amount); }
	public void AddTotalLaserDamage(int amount) { mTotalLaserDamage = NAppProfile.SafeIncrementInt(mTotalLaserDamage, amount); }
	public void AddTotalRocketDamage(int amount) { mTotalRocketDamage = NAppProfile.SafeIncrementInt(mTotalRocketDamage, amount); }
	public void AddTotalFlamethrowerDamage(int amount) { mTotalFlamethrowerDamage = NAppProfile.SafeIncrementInt(mTotalFlamethrowerDamage, amount); }

	// All points ever scored, over every stage.
	public long GetTotalPoints()
	{
		long total = 0;
		for (int i = 0, iMax = mStagePlayerProfiles.Count; i < iMax; ++i)
		{
			total += mStagePlayerProfiles[i].TotalPoints;
		}
		return total;
	}

	// Rank index for GetRank; the objectives menu raises it.
	public int PlayerRank
	{
		get{ return mPlayerRank; }
		set{ mPlayerRank = value; }
	}

	public bool EndCampaignMessageDisplayed
	{
		get{ return mEndCampaignMessageDisplayed; }
		set{ mEndCampaignMessageDisplayed = value; }
	}

	#endregion

	#region achievements and objectives

	public NAchievementsProfile AchievementsProfile
	{
		get{ return mAchievementsProfile; }
	}

	public NObjectivesProfile ObjectivesProfile
	{
		get{ return mObjectivesProfile; }
	}

	// "Jam'n": 3 weapons and 2 modules in the inventory.
	public void CheckJamnAchievement()
	{
		int numWeapons = 0;
		int numModules = 0;
		foreach (NInventoryItemProfile item in mInventory.Values)
		{
			if (item is NInventoryWeaponProfile)
			{
				++numWeapons;
			}
			else if (item is NInventoryModuleProfile)
			{
				++numModules;
			}
		}
		if (numWeapons >= 3 && numModules >= 2)
		{
			mAchievementsProfile.MarkAsAchieved("jamn", true, true);
		}
	}

	// The social layer's answer to a score report; boardID may be empty.
	public void NotifyScoreUploaded(string boardID, bool bSuccess)
	{
		for (int i = 0, iMax = mStagePlayerProfiles.Count; i < iMax; ++i)
		{
			mStagePlayerProfiles[i].NotifyScoreUploaded(boardID, bSuccess);
		}
	}

	// Retries what could not be sent while no user was signed in.
	public void UploadPending()
	{
		mAchievementsProfile.UploadPendingAchievements();
		for (int i = 0, iMax = mStagePlayerProfiles.Count; i < iMax; ++i)
		{
			mStagePlayerProfiles[i].UploadNextScore();
		}
	}

	#endregion

	#region inventory

	// An item already owned (same unique name), or null, is ignored.
	public void AddItemToInventory(NInventoryItemProfile itemProfile)
	{
		if (itemProfile != null && !mInventory.ContainsKey(itemProfile.ItemInfo.UniqueName))
		{
			mInventory[itemProfile.ItemInfo.UniqueName] = itemProfile;
		}
	}

	// Null when the item is not owned.
	public NInventoryItemProfile GetItemFromInventory(string itemName)
	{
		NInventoryItemProfile itemProfile = null;
		if (itemName != null)
		{
			mInventory.TryGetValue(itemName, out itemProfile);
		}
		return itemProfile;
	}

	public NInventoryVehicleProfile ActiveVehicleProfile
	{
		get{ return mActiveVehicleProfile; }
	}

	// The owned vehicle becomes the one flown; its Equipped flag marks it. False if not owned.
	public bool SetActiveVehicleProfile(string vehicleName)
	{
		NInventoryVehicleProfile vehicle = GetItemFromInventory(vehicleName) as NInventoryVehicleProfile;
		if (vehicle == null)
		{
			return false;
		}
		if (mActiveVehicleProfile != null)
		{
			mActiveVehicleProfile.Equipped = false;
		}
		mActiveVehicleProfile = vehicle;
		mActiveVehicleProfile.Equipped = true;
		return true;
	}

	// Sets the Equipped flag of the owned weapons this vehicle can carry to whether it carries them.
	public void RefreshEquippedWeaponsFromVehicle(string vehicleName)
	{
		NInventoryVehicleProfile vehicle = GetItemFromInventory(vehicleName) as NInventoryVehicleProfile;
		if (vehicle == null)
		{
			return;
		}
		foreach (NInventoryItemProfile item in mInventory.Values)
		{
			NInventoryWeaponProfile weapon = item as NInventoryWeaponProfile;
			if (weapon != null && vehicle.VehicleInfo.IsWeaponEquippable(weapon.ItemInfo.UniqueName))
			{
				weapon.Equipped = (vehicle.GetEquippedWeaponIndex(weapon) > 0);
			}
		}
	}

	// Modules are shared by the vehicles, so their Equipped flags are set again for this one.
	public void RefreshEquippedModulesFromVehicle(string vehicleName)
	{
		NInventoryVehicleProfile vehicle = GetItemFromInventory(vehicleName) as NInventoryVehicleProfile;
		if (vehicle != null)
		{
			vehicle.RefreshEquippedModules(this);
		}
	}

	#endregion

	#region stages

	public NStagePlayerProfile GetStagePlayerProfile(NStageProfile.NStageIndex stageIndex)
	{
		for (int i = 0, iMax = mStagePlayerProfiles.Count; i < iMax; ++i)
		{
			if (mStagePlayerProfiles[i].StageIndex == stageIndex)
			{
				return mStagePlayerProfiles[i];
			}
		}
		return null;
	}

	// The stage being played (NAppProfile.CurrentStageIndex); null in the menus.
	public NStagePlayerProfile GetCurrentStagePlayerProfile()
	{
		return GetStagePlayerProfile(NAppProfile.GetInstance().CurrentStageIndex);
	}

	// The stage after the given one, or NSTAGE_NONE after the last stage (or for a non-stage).
	public NStageProfile.NStageIndex GetNextStageIndex(NStageProfile.NStageIndex stageIndex)
	{
		if (GetStagePlayerProfile(stageIndex) != null && GetStagePlayerProfile(stageIndex + 1) != null)
		{
			return stageIndex + 1;
		}
		return NStageProfile.NStageIndex.NSTAGE_NONE;
	}

	// NSTAGE_DIFFICULTY_NONE unlocks the stage step by step: its normal difficulty first (a stage
	// reached), and once that is open, every harder one (a stage won). Any other value unlocks that
	// difficulty only.
	public void UnlockStage(NStageProfile.NStageIndex stageIndex, NStageDifficultyProfile.NStageDifficulty difficulty)
	{
		NStagePlayerProfile stage = GetStagePlayerProfile(stageIndex);
		if (stage == null)
		{
			return;
		}
		if (difficulty != NStageDifficultyProfile.NStageDifficulty.NSTAGE_DIFFICULTY_NONE)
		{
			stage.UnlockDifficulty((int)difficulty);
		}
		else if (stage.IsStageLocked(NStageDifficultyProfile.NStageDifficulty.NSTAGE_DIFFICULTY_NORMAL))
		{
			stage.UnlockDifficulty((int)NStageDifficultyProfile.NStageDifficulty.NSTAGE_DIFFICULTY_NORMAL);
		}
		else
		{
			for (int i = 2; i <= NStageProfile.MAX_DIFFICULTY; ++i)
			{
				stage.UnlockDifficulty(i);
			}
		}
	}

	// A difficulty number 1 to MAX_DIFFICULTY unlocks that difficulty; any other value (the stage
	// menu's -1 after paying the stage's enerjules) unlocks all of them.
	public void UnlockStage(NStageProfile.NStageIndex stageIndex, int difficulty)
	{
		if (difficulty >= 1 && difficulty <= NStageProfile.MAX_DIFFICULTY)
		{
			UnlockStage(stageIndex, (NStageDifficultyProfile.NStageDifficulty)difficulty);
			return;
		}
		NStagePlayerProfile stage = GetStagePlayerProfile(stageIndex);
		if (stage != null)
		{
			for (int i = 1; i <= NStageProfile.MAX_DIFFICULTY; ++i)
			{
				stage.UnlockDifficulty(i);
			}
		}
	}

	// Every campaign stage completed on at least one difficulty.
	public bool AreAllCampaignStagesCompleted()
	{
		for (int i = 0, iMax = mStagePlayerProfiles.Count; i < iMax; ++i)
		{
			NStagePlayerProfile stage = mStagePlayerProfiles[i];
			if (stage.StageProfile.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_CAMPAIGN && !stage.IsCompletedOnAnyDifficulty())
			{
				return false;
			}
		}
		return true;
	}

	#endregion
}

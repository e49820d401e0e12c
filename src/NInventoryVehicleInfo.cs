/*
 * Describes a vehicle and the unique names of the weapons, modules and skins it may equip, kept in
 * insertion order without duplicates. The first names added to the weapon and skin lists serve as
 * the defaults. The equippable getters return the lists themselves, so changes a caller makes
 * alter this vehicle.
 */
using UnityEngine;
using System.Collections.Generic;

public class NInventoryVehicleInfo : NInventoryItemInfo
{
	protected List<string> mWeapons;
	protected List<string> mModules;
	protected List<string> mSkins;
	protected int mMaxModuleSlots;
	
	public NInventoryVehicleInfo (string uniqueName, string menuName, string resourcePath, int purchasePrice, bool isLocked, int maxModuleSlots): base(uniqueName, menuName, NInventoryManager.NInventoryGroupType.NINVENTORY_GROUP_VEHICLE, resourcePath, purchasePrice, isLocked)
	{
		mWeapons = new List<string>();
		mModules = new List<string>();
		mSkins = new List<string>();
		mMaxModuleSlots = maxModuleSlots;
	}
	
	public int MaxModuleSlots
	{
		get { return mMaxModuleSlots; }
	}
	
	/// <summary>
	/// Null when no skin has been added yet; SetupInfo adds each vehicle's standard skin first,
	/// which makes it the default.
	/// </summary>
	public string DefaultSkinName
	{
		get { return mSkins.Count > 0 ? mSkins[0] : null; }
	}
	
	public string DefaultWeaponName
	{
		get { return mWeapons.Count > 0 ? mWeapons[0] : null; }
	}
	
	public void AddWeapon (string name)
	{
		if (!mWeapons.Contains(name)) {
			mWeapons.Add(name);
		}
	}

	public bool IsWeaponEquippable (string name)
	{
		return mWeapons.Contains (name);
	}
	
	public void AddModule (string name)
	{
		if (!mModules.Contains(name)) {
			mModules.Add(name);
		}
	}

	public bool IsModuleEquippable (string name)
	{
		return mModules.Contains (name);
	}
	
	public void AddSkin (string name)
	{
		if (!mSkins.Contains(name)) {
			mSkins.Add(name);
		}
	}

	public bool IsSkinEquippable (string name)
	{
		return mSkins.Contains (name);
	}
	
	public List<string> GetEquippableWeapons ()
	{
		return mWeapons;
	}

	public List<string> GetEquippableModules ()
	{
		return mModules;
	}

	public List<string> GetEquippableSkins ()
	{
		return mSkins;
	}
}

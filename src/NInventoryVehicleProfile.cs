#region Usings

using System.Collections.Generic;
 
#endregion

/// <summary>
/// The vehicle profile stores the equipped modules on the vehicle. 
/// </summary>
public class NInventoryVehicleProfile : NInventoryItemProfile {
	//! Instance of NInventoryVehicleInfo that the profile represents.
	NInventoryVehicleInfo	mVehicleInfo;			
	//! List of NInventoryModulePorfiles referenced at start up and by NItemsProfile.
	NInventoryWeaponProfile[]	mEquippedWeapons;	
	//! List of NInventoryModulePorfiles referenced at start up and by NItemsProfile.
	NInventoryModuleProfile[]	mEquippedModules;
	//! The equipped skin on the vehicle
	NInventorySkinProfile		mEquippedSkin;
	
	/// <summary>
	/// Initializes a new instance of the <see cref="NInventoryVehicleProfile"/> class.
	/// </summary>
	/// <param name="vehicleInfo">Vehicle info.</param>
	public NInventoryVehicleProfile(NInventoryVehicleInfo vehicleInfo) : base(vehicleInfo) {
		mVehicleInfo = vehicleInfo;
		// Three weapon slots are fixed for every vehicle; the public API addresses them 1 to 3, so
		// slot 1 is array element 0.
		mEquippedWeapons = new NInventoryWeaponProfile[ 3 ];
		// The module array is sized per vehicle; on a null info or a slot count of zero or less it
		// stays null, and the methods that read its Length without a null check would then throw.
		if ( null != vehicleInfo && vehicleInfo.MaxModuleSlots > 0 ) {
			mEquippedModules = new NInventoryModuleProfile[ vehicleInfo.MaxModuleSlots ];
		} else {
			UnityEngine.Debug.LogError("Invalid max module slots");
		}
	}
	
	/// <summary>
	/// Gets the vehicle info.
	/// </summary>
	/// <value>The vehicle info.</value>
	public NInventoryVehicleInfo VehicleInfo {
		get {
			return mVehicleInfo;
		}
	}

	/// <summary>
	/// Gets the equipped skin on this vehicle
	/// </summary>
	/// <value>The equipped skin.</value>
	public NInventorySkinProfile EquippedSkin {
		get {
			return mEquippedSkin;
		}
	}

	/// <summary>
	/// Retrieve the equipped weapon with the given name.
	/// </summary>
	/// <returns>The equipped weapon.</returns>
	/// <param name="name">Name of the PowerInfo to retrieve.</param>
	public NInventoryWeaponProfile GetEquippedWeapon(string name) {
		if (mEquippedWeapons != null) {
			for ( int i = 0, iMax = mEquippedWeapons.Length; i < iMax; ++i ) {
				// Matching is by the item's unique name rather than by reference, so a different
				// profile object for the same item still matches.
				if (mEquippedWeapons[i] != null && mEquippedWeapons[i].ItemInfo.UniqueName == name) {
					return mEquippedWeapons[i];
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Gets the number of equipped weapons.
	/// </summary>
	/// <value>
	/// The number of equipped weapons.
	/// </value>
	public int NumEquippedWeapons {
		get {
			int count = 0;
			// Counts only occupied slots; a vehicle with weapons in slots 1 and 3 returns 2, not
			// the highest slot number.
			for ( int i = 0, iMax = mEquippedWeapons.Length; i < iMax; ++i ) {
				if ( mEquippedWeapons[i] != null ) {
					count++;
				}
			}
			return count;
		}
	}
	
	/// <summary>
	/// Gets an empty weapon slot.
	/// </summary>
	/// <returns>
	/// An empty weapon slot.
	/// </returns>
	public int GetEmptyWeaponSlot() {
		for ( int i = 0, iMax = mEquippedWeapons.Length; i < iMax; ++i ) {
			if ( mEquippedWeapons[i] == null ) {
				// Returns a 1-based slot that can go straight to EquipWeaponAt; -1 means all three
				// slots are full.
				return (i + 1); // 1 based index
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Gets the equipped weapon at the given index.
	/// </summary>
	/// <returns>
	/// The equipped weapon at the given index.
	/// </returns>
	/// <param name='index'>
	/// Index. 1 based
	/// </param>
	public NInventoryWeaponProfile GetEquippedWeaponAt( int index ) {
		// Index 0, negatives and values past the slot count all return null instead of throwing.
		if ( mEquippedWeapons != null && index > 0 && index <= mEquippedWeapons.Length ) {
			return mEquippedWeapons[ index - 1 ];
		}
		return null;
	}
	
	/// <summary>
	/// Gets the index of the equipped weapon.
	/// </summary>
	/// <returns>
	/// The equipped weapon index.
	/// </returns>
	/// <param name='weaponProfile'>
	/// Weapon profile.
	/// </param>
	public int GetEquippedWeaponIndex( NInventoryWeaponProfile weaponProfile ) {
		for ( int i = 0, iMax = mEquippedWeapons.Length; i < iMax; ++i ) {
			// The argument must not be null, because its ItemInfo is read on every occupied slot.
			if ( mEquippedWeapons[i] != null && mEquippedWeapons[i].ItemInfo.UniqueName == weaponProfile.ItemInfo.UniqueName ) {
				return (i + 1); // 1 based index
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Retrieve the equipped module with the given name.
	/// </summary>
	/// <returns>The equipped module.</returns>
	/// <param name="name">Unique name of the module to retrieve.</param>
	public NInventoryModuleProfile GetEquippedModule(string name) {
		if (mEquippedModules != null) {
			for ( int i = 0, iMax = mEquippedModules.Length; i < iMax; ++i ) {
				if (mEquippedModules[i] != null && mEquippedModules[i].ItemInfo.UniqueName == name) {
					return mEquippedModules[i];
				}
			}
		}
		return null;
	}
	
	
	/// <summary>
	/// Gets the number of equipped possible modules for this vehicle.
	/// </summary>
	/// <value>The number equipped modules.</value>
	public int NumEquippedModules {
		get {
			if (mEquippedModules != null) {
				// This is the number of module slots, occupied or empty, not the number of fitted
				// modules.
				return mEquippedModules.Length;
			}
			return 0;
		}
	}
	
	/// <summary>
	/// Gets an equipped MODULE at the given index.
	/// </summary>
	/// <returns>
	/// The equipped MODULE at the given index.
	/// </returns>
	/// <param name='index'>
	/// Index. 1 based
	/// </param>
	public NInventoryModuleProfile GetEquippedModuleAt( int index ) {
		if ( mEquippedModules != null && index > 0 && index <= mEquippedModules.Length ) {
			return mEquippedModules[ index - 1 ];
		}
		return null;
	}

	/// <summary>
	/// Gets the index of an equipped module.
	/// </summary>
	/// <returns>
	/// The equipped MODULE index.
	/// </returns>
	/// <param name='moduleProfile'>
	/// MODULE profile.
	/// </param>
	public int GetEquippedModuleIndex( NInventoryModuleProfile moduleProfile ) {
		for ( int i = 0, iMax = mEquippedModules.Length; i < iMax; ++i ) {
			if ( mEquippedModules[i] != null && mEquippedModules[i].ItemInfo.UniqueName == moduleProfile.ItemInfo.UniqueName ) {
				return (i + 1); // 1 based index
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Gets the first free module index.
	/// </summary>
	/// <returns>
	/// The first free module index.
	/// </returns>
	public int GetFreeModuleIndex() {
		// Returns a 1-based index or -1 when every module slot is taken.
		for ( int i = 0, iMax = mEquippedModules.Length; i < iMax; ++i ) {
			if ( mEquippedModules[i] == null ) {
				return (i + 1); // 1 based index
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Equip the MODULE at the given index.
	/// </summary>
	/// <param name='index'>
	/// Index. 1 based
	/// </param>
	/// <param name='moduleProfile'>
	/// MODULE profile.
	/// </param>
	public bool EquipModuleAt( int index, NInventoryModuleProfile moduleProfile ) {
		// An out-of-range index changes nothing and returns false.
		if ( index > 0 && index <= mEquippedModules.Length ) {
			// Unequip current.
			if ( mEquippedModules[ index - 1 ] != null ) {
				mEquippedModules[ index - 1 ].Equipped = false;
				mEquippedModules[ index - 1 ] = null;
			} 
			
			// A profile equipped here is not removed from any other slot, so the same profile can
			// sit in two slots if the caller allows it.
			if ( moduleProfile != null &&
				mVehicleInfo.IsModuleEquippable(moduleProfile.ItemInfo.UniqueName) && 
				mEquippedModules != null ) {
				moduleProfile.Equipped = true;
				mEquippedModules[ index - 1 ] = moduleProfile;
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Unequip the MODULE at the given index.
	/// </summary>
	/// <param name='index'>
	/// Index.  1 based
	/// </param>
	public void UnequipModuleAt( int index ) {
		if ( index > 0 && index <= mEquippedModules.Length && 
			mEquippedModules[ index - 1 ] != null ) {
			mEquippedModules[ index - 1 ].Equipped = false;
			mEquippedModules[ index - 1 ] = null;
		}
	}

	/// <summary>
	/// Equips the weapon at the given index.
	/// </summary>
	/// <returns><c>true</c>, if weapon at was equipped, <c>false</c> otherwise.</returns>
	/// <param name="index">Index.</param>
	/// <param name="weaponProfile">Weapon profile.</param>
	public bool EquipWeaponAt( int index, NInventoryWeaponProfile weaponProfile ) {
		// Same order as modules: clear the slot and reset its Equipped flag, then fit the new
		// weapon only if the vehicle accepts it.
		if ( index > 0 && index <= mEquippedWeapons.Length ) {
			// Unequip current.
			if ( mEquippedWeapons[ index - 1 ] != null ) {
				mEquippedWeapons[ index - 1 ].Equipped = false;
				mEquippedWeapons[ index - 1 ] = null;
			} 
			
			if ( weaponProfile != null &&
				mVehicleInfo.IsWeaponEquippable(weaponProfile.ItemInfo.UniqueName) && 
				mEquippedWeapons != null ) {
				weaponProfile.Equipped = true;
				mEquippedWeapons[ index - 1 ] = weaponProfile;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Equips the skin.
	/// </summary>
	/// <returns><c>true</c>, if skin was equipped, <c>false</c> otherwise.</returns>
	/// <param name="skinProfile">Skin profile.</param>
	public bool EquipSkin( NInventorySkinProfile skinProfile ) {

		// The current skin is dropped even when the new one is rejected, so a failed call leaves
		// the vehicle with no skin.
		if ( mEquippedSkin != null ) {
			mEquippedSkin.Equipped = false;
			mEquippedSkin = null;
		}

		if ( skinProfile != null &&
			mVehicleInfo.IsSkinEquippable( skinProfile.ItemInfo.UniqueName ) ) {
			mEquippedSkin = skinProfile;
			mEquippedSkin.Equipped = true;
			return true;
		}

		return false;
	}

	/// <summary>
	/// Load all of the stored values for this profile.
	/// </summary>
	/// <param name="profileTable">
	/// A <see cref="NProfileTable"/>Profile table for this profile.
	/// </param>
	/// <param name="key">
	/// A <see cref="System.String"/>The unique key to look for the values in the <see cref="NProfileTable"/>
	/// </param>
	/// <param name="playerProfile">
	/// A <see cref="NPlayerProfile"/>
	/// </param>
	public override void LoadAll(NProfileTable profileTable, string key, NPlayerProfile playerProfile) {
		// Load the base inventory object data.
		base.LoadAll (profileTable, key, playerProfile);

		// Load all of the equipped weapons from the profile.
		if ( null != mEquippedWeapons ) {
			// Keys use the 1-based slot number, for example a key of "V" gives "V_EWPN1" to
			// "V_EWPN3", matching SaveAll.
			for ( int i = 1, iMax = mEquippedWeapons.Length; i <= iMax; ++i ) {
				string equippedWeaponKey = key + "_EWPN" + i.ToString();
				string weaponInfoName = profileTable.GetString( equippedWeaponKey, string.Empty );
				// An empty stored name means that slot was saved empty; the slot is then left as
				// it is rather than cleared.
				if ( weaponInfoName != string.Empty ) {
					NInventoryWeaponProfile weaponProfile = playerProfile.GetItemFromInventory( weaponInfoName ) as NInventoryWeaponProfile;
					// A name that no longer resolves to a weapon in the inventory is skipped.
					if ( weaponProfile != null ) {
						EquipWeaponAt( i, weaponProfile );
					}
				}
			}
		} else {
			UnityEngine.Debug.Log( "NInventoryVehicleProfile::LoadAll: mEquippedWeapons is null" );
		}

		// Load the Equipped Skin from the profile.
		string skinInfoName = profileTable.GetString( key + "_ESKN" );
		// A missing or empty skin key clears any fitted skin.
		if (skinInfoName != null && skinInfoName != string.Empty) {
			EquipSkin (playerProfile.GetItemFromInventory (skinInfoName) as NInventorySkinProfile);
		} else {
			this.EquipSkin (null);
		}

		// Load all the equipped modules  from the profile.
		RefreshEquippedModules(playerProfile);
	}

	/// <summary>
	/// Store all of the values for this profile in the given <see cref="NProfileTable"/>
	/// </summary>
	/// <param name="profileTable">
	/// A <see cref="NProfileTable"/>that stores all of the values for this profile.
	/// </param>
	/// <param name="key">
	/// A <see cref="System.String"/> The unique key to store the values for this profile.
	/// </param>
	/// <param name="playerProfile">
	/// A <see cref="NPlayerProfile"/>
	/// </param>
	public override void SaveAll(NProfileTable profileTable, string key, NPlayerProfile playerProfile) {
		// Save the base inventory object
		base.SaveAll (profileTable, key, playerProfile);

		// Save the weapons, if any, equipped in this instance.
		if ( null != mEquippedWeapons ) {
			for ( int i = 1, iMax = mEquippedWeapons.Length; i <= iMax; ++i ) {
				NInventoryWeaponProfile weaponProfile = GetEquippedWeaponAt( i );
				string weaponName = string.Empty;
				if ( weaponProfile != null ) {
					weaponName = weaponProfile.ItemInfo.UniqueName;
				}
				string equippedWeaponKey = key + "_EWPN" + i.ToString();
				// Empty slots are written as an empty string so a later load does not keep a stale
				// name.
				profileTable.SetString( equippedWeaponKey, weaponName );
			}
		}

		// Save the skin, if any, equipped in this instance.
		if ( mEquippedSkin != null ) {
			profileTable.SetString( key + "_ESKN", mEquippedSkin.ItemInfo.UniqueName );
		}
	}

	/// <summary>
	/// Refreshes the contents of the <see cref="mEquippedModules"/> list.
	/// </summary>
	public void RefreshEquippedModules(NPlayerProfile playerProfile) {
		if ( null != mEquippedModules ) {
			for ( int i = 0, iMax = mEquippedModules.Length; i < iMax; ++i ) {
				// Every slot is cleared first so modules no longer owned lose their Equipped flag.
				UnequipModuleAt(i + 1);
			}
			
			List<string> equippableModules = mVehicleInfo.GetEquippableModules();
			// Module j in the equippable list always goes to slot j+1; a module the player lacks
			// leaves its slot empty, and list entries past the slot count are rejected by
			// EquipModuleAt.
			for(int j = 0, jMax = equippableModules.Count; j < jMax; ++j) {
				NInventoryModuleProfile moduleProfile = playerProfile.GetItemFromInventory( equippableModules[j] ) as NInventoryModuleProfile;
				if ( moduleProfile != null  ) {
					EquipModuleAt( j+1, moduleProfile );
				}
			}
		}
	}
}

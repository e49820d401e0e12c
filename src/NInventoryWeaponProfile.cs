#region Usings


#endregion

/// <summary>
/// The weapon profile stores the equipment that can be put on a vehicle. 
/// </summary>
public class NInventoryWeaponProfile : NInventoryItemProfile {
	//! Instance of NInventoryWeaponInfo that the profile represents.
	NInventoryWeaponInfo	mWeaponInfo;			
	int						mCurrentValue;
			
	/// <summary>
	/// Initializes a new instance of the <see cref="NInventoryWeaponProfile"/> class.
	/// </summary>
	/// <param name="weaponInfo">Weapon info.</param>
	public NInventoryWeaponProfile(NInventoryWeaponInfo weaponInfo) : base(weaponInfo) {
		mWeaponInfo = weaponInfo;
		// New profiles start at the weapon info's StartingValue, but a load with no saved value
		// uses 1 instead.
		mCurrentValue = mWeaponInfo.StartingValue;
	}
	
	/// <summary>
	/// Gets the weapon info.
	/// </summary>
	/// <value>The weapon info.</value>
	public NInventoryWeaponInfo WeaponInfo {
		get {
			return mWeaponInfo;
		}
	}

	/// <summary>
	/// Gets the current value for the weapon.
	/// </summary>
	/// <value>
	/// The current value.
	/// </value>
	public override int CurrentValue {
		get {
			return mCurrentValue;
		}
	}

	/// <summary>
	/// Increments the value of the weapon if possible.
	/// </summary>
	public override bool IncrementValue() {
		// The value never rises above MaxValue; at the cap the call returns false and nothing
		// changes.
		if ( mCurrentValue < mWeaponInfo.MaxValue ) {
			mCurrentValue++;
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
		// Load the extra weapon data
		mCurrentValue = profileTable.GetInt( key + "_CV", 1 );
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
		// Save the extra weapon data
		profileTable.SetInt( key + "_CV", mCurrentValue );
	}	
}

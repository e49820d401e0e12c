/*
 * Base menu for showing a vehicle model. On open it loads the vehicle's inventory profile from the
 * active player, shows the weapon equipped at index 1, applies the equipped skin, then plays the
 * vehicle-in animation. Subclasses supply the controller and the concrete animations, because the
 * hook methods here do nothing. Opening and closing finish only when the vehicle parent's
 * animation has stopped. The active weapon and skin info are kept for reading through properties.
 */
using UnityEngine;

public class NVehicleManager : NMenu
{
	/// <summary>
	/// Null until a subclass assigns it. While it is null, every method that reads it either
	/// returns early or yields null.
	/// </summary>
	protected PlayerController mPlayerController;
	
	public Transform mVehicleParentTransform;
	public NMenuVehicleTouchRotator mVehicleRotatorLarge;
	
	private NInventoryWeaponInfo mActiveWeaponInfo;
	private NInventorySkinInfo mActiveSkinInfo;
	
	public string VehicleName {
		get {
			if (mPlayerController != null) {
				return mPlayerController.mVehicleName;
			}
			return null;
		}		
	}
	
	public NInventoryWeaponInfo ActiveWeaponInfo {
		get {
			return mActiveWeaponInfo;
		}
	}
	
	public NInventorySkinInfo ActiveSkinInfo {
		get {
			return mActiveSkinInfo;
		}
	}
	
	public override void NOpen()
	{
		base.NOpen();
		Refresh();
		
		// Both open and close play only the small variant.
		PlayVehicleIn(true);
	}
	
	protected override bool IsReadyToFinishOpening()
	{
		if (base.IsReadyToFinishOpening()) {
			return !mVehicleParentTransform.animation.isPlaying;
		}
		return false;
	}
	
	protected override bool IsReadyToFinishClosing()
	{
		if (base.IsReadyToFinishClosing()) {
			return !mVehicleParentTransform.animation.isPlaying;
		}
		return false;
	}
	
	protected override void InternalStartClosing ()
	{
		PlayVehicleOut(true);
		
		base.InternalStartClosing ();
	}
	
	public virtual void RotateVehicle (float angle)
	{
	}
	
	public virtual PlayerController GetPlayerController()
	{
		return mPlayerController;
	}
	
	public virtual void Refresh()
	{
		if (mPlayerController == null) {
			return;
		}
			
		// Get the profile from the active player profile
		NPlayerProfile playerProfile = NAppProfile.GetInstance().ActivePlayerProfile;
		// The lookup uses the controller's vehicle name. An item of another type becomes null
		// through the as cast.
		NInventoryVehicleProfile vehicleProfile = playerProfile.GetItemFromInventory(mPlayerController.mVehicleName) as NInventoryVehicleProfile;
		
		if (vehicleProfile != null) {
			// The skin is applied after the weapon, and SetWeaponProfile already reads the same
			// equipped skin to style the weapon.
			SetWeaponProfile(vehicleProfile.GetEquippedWeaponAt(1), vehicleProfile);
			
			if (vehicleProfile.EquippedSkin != null) {
				SetSkinProfile(vehicleProfile.EquippedSkin.SkinInfo, vehicleProfile);				
			}
			else {
				Debug.LogError("EquippedSkin is null");
			}
		}
		
		// Without a vehicle profile, this hides all weapons.
		if (vehicleProfile == null) {
			mPlayerController.HideAllWeaponsForMenu();
		}
	}
	
	public virtual void SetWeaponProfile(NInventoryWeaponProfile weaponProfile, NInventoryVehicleProfile vehicleProfile)
	{
		if (mPlayerController == null) {
			return;
		}
		
		// Every weapon is hidden first so only the chosen one shows. A null weapon profile
		// therefore leaves the vehicle with no weapon shown, and ActiveWeaponInfo keeps its
		// previous value.
		mPlayerController.HideAllWeaponsForMenu();
		
		if (weaponProfile == null) {
			return;
		}
		
		mActiveWeaponInfo = weaponProfile.WeaponInfo;
		
		// An existing weapon system is reused first; a new one is added only when none is found.
		WeaponSystem weaponSystem = mPlayerController.GetWeaponFromWeaponProfile(weaponProfile);
		if (weaponSystem == null) {
			weaponSystem = mPlayerController.AddWeaponFromWeaponProfile(weaponProfile, false);
		}
		
		if (weaponSystem != null) {
			weaponSystem.ShowForMenu(weaponProfile);
			
			NInventorySkinProfile skinProfile = vehicleProfile.EquippedSkin;
			if (skinProfile != null) {
				weaponSystem.SetSkin(skinProfile.SkinInfo);
			}
			else {
				Debug.LogWarning("Skin not found for weapon: " + weaponProfile.ItemInfo.UniqueName);
			}
		}
		else {
			Debug.LogError("Unable to create WeaponSystem: " + weaponProfile.ItemInfo.UniqueName);
		}
	}
	
	public virtual void SetModuleProfile(NInventoryModuleProfile moduleProfile, NInventoryVehicleProfile vehicleProfile)
	{
	}
	
	public virtual void SetSkinProfile(NInventorySkinInfo skinInfo, NInventoryVehicleProfile vehicleProfile)
	{
		if (mPlayerController != null) {
			mPlayerController.SetSkin(skinInfo, vehicleProfile);
			
			// The skin info is recorded only when a controller exists to apply it.
			mActiveSkinInfo = skinInfo;
		}
	}
	
	/// <summary>
	/// Needs an Animation component on the parent transform, which the finish checks above also
	/// poll.
	/// </summary>
	public void PlayVehicleAnimation(string animName)
	{
		if (mVehicleParentTransform.animation.isPlaying) {
			// Cross fade if we're playing an animation to allow us to smoothly transition to the new animation
			mVehicleParentTransform.animation.CrossFade(animName);
		}
		else {
			mVehicleParentTransform.animation.Play(animName);
		}
	}
	
	/// <summary>
	/// Called with true on open and close; it does nothing unless a subclass overrides it.
	/// </summary>
	public virtual void PlayVehicleIn(bool bSmall)
	{
		
	}
	
	public virtual void PlayVehicleOut(bool bSmall)
	{
		
	}
	
	public virtual void PlayVehicleSmallToLarge()
	{
		
	}
	
	public virtual void PlayVehicleLargeToSmall()
	{
		
	}
}

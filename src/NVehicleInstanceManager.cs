/*
 * Vehicle viewer that shows one fixed, inspector-assigned vehicle. Opening hands it to the base
 * manager as the active controller, activates it and places it at the target position; closing
 * hides it. Each Tick spins it around its vertical axis, and the hangar jet animations are chosen
 * by small or large size.
 */
using UnityEngine;

public class NVehicleInstanceManager : NVehicleManager {
	public PlayerController mVehicleController;
	public Vector3 mTargetPosition;
	
	private float mAutoRotation = 20.0f;
	
	public override void NOpen()
	{
		// Must be set before base.NOpen, because the base open refreshes the weapon and skin
		// through this controller.
		mPlayerController = mVehicleController;
		
		base.NOpen();
		
		mVehicleController.gameObject.SetActive(true);
		mVehicleController.transform.localPosition = mTargetPosition;
	}
	
	public override void NClose()	
	{
		mVehicleController.gameObject.SetActive(false);
		
		base.NClose();
	}
	
	public override void Tick()
	{
		base.Tick();
		
		// Idle spin of 20 degrees per second, in the direction of the last manual rotation.
		mVehicleController.transform.Rotate(0, mAutoRotation * Time.deltaTime, 0);
	}
	
	public override void RotateVehicle (float angle)
	{
		mVehicleController.transform.Rotate(0, angle * Time.deltaTime, 0);
		// Mathf.Sign returns 1 for zero, so a zero angle sets the idle spin to the positive
		// direction.
		mAutoRotation = 20.0f * Mathf.Sign(angle);
	}
	
	public override PlayerController GetPlayerController()
	{
		return mVehicleController;
	}
	
	public override void PlayVehicleIn(bool bSmall)
	{
		string animationName = "HangarJetAnimationIn";
		if (bSmall == false) {
			animationName = "HangarJetLargeAnimationIn";
		}
		
		PlayVehicleAnimation(animationName);
	}
	
	public override void PlayVehicleOut(bool bSmall)
	{
		string animationName = "HangarJetAnimationOut";
		if (bSmall == false) {
			animationName = "HangarJetLargeAnimationOut";
		}
		
		PlayVehicleAnimation(animationName);
	}
	
	public override void PlayVehicleSmallToLarge ()
	{
		string animationName = "HangarJetAnimationSmallToLarge";
		
		PlayVehicleAnimation(animationName);
	}
	
	public override void PlayVehicleLargeToSmall ()
	{
		string animationName = "HangarJetAnimationLargeToSmall";
		
		PlayVehicleAnimation(animationName);
	}
}

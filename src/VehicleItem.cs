/*
 * The base class for items mounted on the player vehicle. Spawn runs once, stores the controller
 * and module profile, and wakes the object; Destroy clears them and puts it to sleep. Kill only
 * sets the killed flag. PreSpawnCheck returns mAlwaysSpawn, and the save and load defaults do
 * nothing, with load reporting success.
 */
using UnityEngine;

public class VehicleItem : NGameObject
{
	protected NInventoryModuleProfile mModuleProfile;
	protected PlayerController mPlayerController;

	protected bool mKilled;

	public bool	 mAlwaysSpawn;

	public virtual void SaveGame(NProfileTable profile, string key)
	{
	}

	public virtual bool LoadGame(NProfileTable profile, string key)
	{
		return true;
	}

	public virtual bool PreSpawnCheck()
	{
		return mAlwaysSpawn;
	}

	public virtual void Spawn(uint inParentNID, PlayerController playerController, NInventoryModuleProfile moduleProfile)
	{
		// Repeat calls do nothing until Destroy runs.
		if (IsSpawned)
		{
			return;
		}
		base.Spawn(inParentNID);
		WakeEverything();

		mPlayerController = playerController;
		mModuleProfile = moduleProfile;

		mKilled = false;
	}

	public override void Destroy()
	{
		if (!IsSpawned)
		{
			return;
		}

		mPlayerController = null;
		// IsKilled also reports true after Destroy.
		mKilled = true;
		mModuleProfile = null;

		SleepEverything();

		base.Destroy();
	}

	public virtual void Kill()
	{
		mKilled = true;
	}

	public virtual void DeactivateItem()
	{
		SleepEverything();
	}

	/// <summary>
	/// Parents the item to the vehicle and resets its local transform; subclasses such as
	/// ShieldItem then apply their own offsets.
	/// </summary>
	public virtual void AttachToVehicle(Transform playerTransform)
	{
		transform.parent = playerTransform;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}

	public bool IsKilled
	{
		get { return mKilled; }
	}
}

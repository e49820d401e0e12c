/*
 * A vehicle item that holds shockwave parameters: a fixed damage of 1000, a 1.5 s lifetime, an
 * effect prefab name and a charge count taken from the profile level. The HUD shows the shockwave
 * widget with the count only while the count is positive. UpdateCount changes the count and
 * refreshes the HUD by the same rule.
 */
using UnityEngine;

public class ShockwaveItem : VehicleItem
{
	int	mDamage;
	float	mLifeTime;
	string	mEffectPrefabName;
	int		mCount;

	public int	Damage
	{
		get { return mDamage; }
	}

	public float	LifeTime
	{
		get { return mLifeTime; }
	}

	public string	EffectPrefabName
	{
		get { return mEffectPrefabName; }
	}

	public int	Count
	{
		get { return mCount; }
	}

	public override void Spawn(uint inParentNID, PlayerController playerController, NInventoryModuleProfile moduleProfile)
	{
		if (IsSpawned)
		{
			return;
		}
		base.Spawn(inParentNID, playerController, moduleProfile);

		const int	kInitialDamage = 1000;

		mDamage = kInitialDamage;

		mLifeTime = 1.5f;
		mEffectPrefabName = "Prefab/Weapons/PFScreenBlast";

		// The charge count comes straight from the profile's current value.
		mCount = mModuleProfile.CurrentValue;

		HUDManager	hud = GameDirector.GetInstance().NHUD;
		// A count of zero or below hides the widget instead of showing 0.
		if (mCount > 0)
		{
			hud.SetShockwaveVisible(true);

			hud.SetShockwaveCount(mCount);
		}
		else
		{
			hud.SetShockwaveVisible(false);
		}
	}

	public void	UpdateCount(int count)
	{
		mCount = count;
		HUDManager	hud = GameDirector.GetInstance().NHUD;
		if (mCount > 0)
		{
			hud.SetShockwaveVisible(true);
			
			hud.SetShockwaveCount(mCount);
		}
		else
		{
			hud.SetShockwaveVisible(false);
		}
	}
}

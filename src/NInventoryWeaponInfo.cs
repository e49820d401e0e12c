/*
 * Describes a weapon with a starting level, a maximum level and one upgrade price per level, held
 * in an array sized to the maximum. Levels outside 1 to the maximum are ignored by SetUpgradeCost
 * and cost 0 from GetUpgradeCost; for example, level 5 of a max-5 weapon reads index 4.
 */
using UnityEngine;

public class NInventoryWeaponInfo : NInventoryItemInfo
{
	protected int mStartingValue;
	protected int mMaxValue;
	protected int[] mUpgradeCosts;
	
	public NInventoryWeaponInfo (string uniqueName, string menuName, int startingValue, int maxValue, string resourcePath, int purchasePrice, bool isLocked): base(uniqueName, menuName, NInventoryManager.NInventoryGroupType.NINVENTORY_GROUP_WEAPON, resourcePath, purchasePrice, isLocked)
	{
		mStartingValue = startingValue;
		mMaxValue = maxValue;
		
		mUpgradeCosts = new int[mMaxValue];
		
		for (int i = 0; i < mMaxValue; i++) {
			mUpgradeCosts[i] = 0;
		}
	}
	
	public override int StartingValue
	{
		get { return mStartingValue; }
	}
	
	public override int MaxValue
	{
		get { return mMaxValue; }
	}
	
	public override int GetUpgradeCost (int level)
	{
		if (level > 0 && level <= mMaxValue) {
			return mUpgradeCosts[level - 1];
		}
		
		return 0;
	}
	
	public override void SetUpgradeCost (int level, int cost)
	{
		if (level > 0 && level <= mMaxValue) {
			mUpgradeCosts[level - 1] = cost;
		}
	}
}

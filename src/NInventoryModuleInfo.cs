/*
 * Describes an equippable module with a starting level, a maximum level and one upgrade price per
 * level, held in an array sized to the maximum. SetUpgradeCost ignores levels outside 1 to the
 * maximum, and GetUpgradeCost returns the level-1 price for them; for example, level 0 or 6 on the
 * max-5 shield returns its level-1 price.
 */
using UnityEngine;

public class NInventoryModuleInfo : NInventoryItemInfo
{
	protected int mStartingValue;
	protected int mMaxValue;
	protected int[] mUpgradeCosts;
	
	public NInventoryModuleInfo (string uniqueName, string menuName, int startingValue, int maxValue, string resourcePath, int purchasePrice, bool isLocked): base(uniqueName, menuName, NInventoryManager.NInventoryGroupType.NINVENTORY_GROUP_MODULE, resourcePath, purchasePrice, isLocked)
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

		return mUpgradeCosts[0];
	}
	
	public override void SetUpgradeCost (int level, int cost)
	{
		if (level > 0 && level <= mMaxValue) {
			mUpgradeCosts[level - 1] = cost;
		}
	}
}

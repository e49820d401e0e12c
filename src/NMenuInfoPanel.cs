/*
 * Fills the hangar's detail panel for one inventory item: its name and store description, plus
 * level bars and an upgrade button with its price for owned items that have several levels.
 * Populate picks the layout from whether a profile exists and from the item's group. It first
 * resets to a default layout each time, so settings left by the previous item are overwritten.
 * Open and close run in and out animations and wait for them to stop, and closing also forgets the
 * item.
 */
using UnityEngine;
using System.Collections.Generic;

public class NMenuInfoPanel : NMenu
{
	/// <summary>
	/// Lit bars are fully opaque; unlit bars use a dimmer blue at about 60% alpha.
	/// </summary>
	private static Color COLOR_LEVEL_BAR_ACTIVE = new Color(0f, 1f, 200f/255f, 1f);
	private static Color COLOR_LEVEL_BAR_INACTIVE = new Color(0f, 180f/255f, 200f/255f, 155f/255f);

	public NMenuHangar mMenuHangar;
	public UIButton mButtonUpgrade;
	public UILabel mLabelUpgrade;
	public UILabel mLabelUpgradePrice;
	public GameObject mUpgradeEJIcon;
	public GameObject mGridGO;
	public GameObject mPanelLevel;
	public UILabel mLabelLevel;

	private NInventoryItemInfo mItemInfo;

	public UIButton mButtonPreview;
	public UILabel mNameLabel;
	public GameObject mInfoDesc;
	public UILabel mInfoDescLabel;
	public GameObject mBackgroundGO;

	public List<UISprite> mSpriteLevelBars = new List<UISprite>();

	public NInventoryItemInfo ItemInfo
	{
		get {return mItemInfo;}
		set {mItemInfo = value;}
	}

	public override void NOpen()
	{
		base.NOpen();

		PlayAnimation("NMenuHangarInfoPanelIn");
	}

	protected override bool IsReadyToFinishOpening()
	{
		return (base.IsReadyToFinishOpening() && !animation.isPlaying);
	}

	protected override bool IsReadyToFinishClosing()
	{
		return (base.IsReadyToFinishOpening() && !animation.isPlaying);
	}

	protected override void InternalStartClosing()
	{
		PlayAnimation("NMenuHangarInfoPanelOut");

		base.InternalStartClosing();
	}

	public override void NClose()
	{
		mItemInfo = null;

		base.NClose();
	}

	public void Populate(NInventoryItemInfo itemInfo, NInventoryItemProfile itemProfile)
	{
		mItemInfo = itemInfo;
		mNameLabel.text = itemInfo.MenuName;
		NGUITools.SetActive(mInfoDesc, true);
		mInfoDescLabel.text = itemInfo.mStoreDescription;
		mInfoDescLabel.lineWidth = 535;
		NGUITools.SetActive(mBackgroundGO, true);
		NGUITools.SetActive(mButtonPreview.gameObject, false);

		// No profile means the item is not owned, so the level panel and upgrade button are
		// hidden. An unowned skin also swaps its description and background for the preview
		// button.
		if (itemProfile == null) {
			NGUITools.SetActive(mPanelLevel, false);
			NGUITools.SetActive(mButtonUpgrade.gameObject, false);

			if (itemInfo.GroupType == NInventoryManager.NInventoryGroupType.NINVENTORY_GROUP_SKIN) {
				if (itemProfile == null || !itemProfile.Equipped) {
					NGUITools.SetActive(mButtonPreview.gameObject, true);
					NGUITools.SetActive(mBackgroundGO, false);
					NGUITools.SetActive(mInfoDesc, false);
				}
			}
		}
		else if (itemInfo.GroupType == NInventoryManager.NInventoryGroupType.NINVENTORY_GROUP_VEHICLE) {
			NGUITools.SetActive(mPanelLevel, false);
		}
		else if (itemInfo.GroupType == NInventoryManager.NInventoryGroupType.NINVENTORY_GROUP_SKIN) {
			NGUITools.SetActive(mBackgroundGO, false);
			NGUITools.SetActive(mInfoDesc, false);
			NGUITools.SetActive(mPanelLevel, false);
		}
		else {
			// Only items with more than one level get bars and an upgrade button. Example: level 2
			// of 5 gives Level 2/5, bars 0 and 1 lit, bars 2 to 4 dim, bars 5 to 9 hidden, the
			// grid at x 150, and an enabled button priced at GetUpgradeCost(2).
			int maxLevel = itemInfo.MaxValue;
			if (maxLevel > 1) {
				int currentLevel = itemProfile.CurrentValue;
				int cost = itemInfo.GetUpgradeCost(currentLevel);

				NGUITools.SetActive(mPanelLevel, true);
				// Narrows the description from 535 to 385 while the level panel is shown.
				mInfoDescLabel.lineWidth = 385;

				// set level bars to light up depending on current level, and max levels
				if (currentLevel == maxLevel) {
					mLabelLevel.text = "Max Level";
				}
				else {
					mLabelLevel.text = "Level " + currentLevel.ToString() + "/" + maxLevel.ToString();
				}

				for (int i=0; i < currentLevel; i++) {
					mSpriteLevelBars[i].color = COLOR_LEVEL_BAR_ACTIVE;
				}

				for (int i=currentLevel; i < maxLevel; i++) {
					mSpriteLevelBars[i].color = COLOR_LEVEL_BAR_INACTIVE;
				}

				Vector3 pos = mGridGO.transform.localPosition;
				// Up to five bars use one offset, and six or more shift the grid left. The bar
				// list must hold at least ten entries, since every bar up to index 9 is touched.
				if (maxLevel <= 5) {
					pos.x = 150;
				}
				else {
					pos.x = 124;
				}
				mGridGO.transform.localPosition = pos;

				// Bars up to maxLevel are shown, and bars past maxLevel are hidden.
				for (int i=0; i < maxLevel; i++) {
					NGUITools.SetActive(mSpriteLevelBars[i].gameObject, true);
				}
				for (int i=maxLevel; i < 10; i++) {
					NGUITools.SetActive(mSpriteLevelBars[i].gameObject, false);
				}

				// At max level the button stays visible but is disabled and half transparent, with
				// no price or currency icon.
				if (currentLevel < maxLevel) {
					NGUITools.SetActive(mButtonUpgrade.gameObject, true);
					mButtonUpgrade.isEnabled = true;
					mLabelUpgrade.text = "Upgrade";
					mLabelUpgradePrice.text = cost.ToString();
					mLabelUpgrade.alpha = 1f;
					NGUITools.SetActive(mUpgradeEJIcon, true);
					NGUITools.SetActive(mLabelUpgradePrice.gameObject, true);
				}
				else {
					NGUITools.SetActive(mButtonUpgrade.gameObject, true);
					mButtonUpgrade.isEnabled = false;
					mLabelUpgrade.text = "\nFully\nUpgraded";
					mLabelUpgrade.alpha = 0.5f;
					NGUITools.SetActive(mUpgradeEJIcon, false);
					NGUITools.SetActive(mLabelUpgradePrice.gameObject, false);
				}
			}
			else {
				NGUITools.SetActive(mPanelLevel, false);
			}
		}
	}
}

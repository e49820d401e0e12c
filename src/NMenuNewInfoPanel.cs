/*
 * Hangar info panel that animates in and out and shows an item's store description; for skins it
 * hides the description and background and shows the preview button only when the player does not
 * own the skin.
 */
using UnityEngine;

public class NMenuNewInfoPanel : NMenu
{
	public NMenuNewHangar mMenuHangar;
	
	public UILabel mLabelDesc;
	public UIButton mButtonPreview;
	public UISprite mBackground;
	
	/// <summary>
	/// Item currently described; set by Populate and cleared on close.
	/// </summary>
	private NInventoryItemInfo mItemInfo;
	
	public NInventoryItemInfo ItemInfo 
	{
		get { return mItemInfo; }
		set { mItemInfo = value; }
	}
	
	public override void NOpen()
	{
		base.NOpen();
		PlayAnimation("NMenuHangarInfoPanelIn");
	}
	
	protected override bool IsReadyToFinishOpening() 
	{
		return base.IsReadyToFinishOpening() && ! animation.isPlaying;
	}
	
	protected override bool IsReadyToFinishClosing ()
	{
		return base.IsReadyToFinishOpening() && ! animation.isPlaying;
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
		if (itemInfo.GroupType == NInventoryManager.NInventoryGroupType.NINVENTORY_GROUP_SKIN)
		{
			NGUITools.SetActive(mBackground.gameObject, false);
			NGUITools.SetActive(mLabelDesc.gameObject, false);
			// The preview button appears only for skins with no player profile, that is, ones the
			// player has not bought.
			NGUITools.SetActive(mButtonPreview.gameObject, itemProfile == null);
		}
		else
		{
			mLabelDesc.text = mItemInfo.mStoreDescription;
			NGUITools.SetActive(mBackground.gameObject, true);
			NGUITools.SetActive(mLabelDesc.gameObject, true);
			NGUITools.SetActive(mButtonPreview.gameObject, false);
		}
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scrolling list of the inventory items of one group (vehicles, weapons, modules or paint): the
/// items sit in a grid inside a draggable panel. The panel only lays items out; its owner fills it
/// and the hangar's pool gets the items back on clear. It holds the new hangar's items
/// (NMenuNewInventoryItem) or the first hangar's (NMenuInventoryItem, pooled by mMenuHangar).
/// </summary>
public class NMenuInventoryBasePanel : NMenu
{
	public NInventoryManager.NInventoryGroupType mItemGroupType;

	public UIDraggablePanel mDragPanel;
	public UIGrid mGrid;
	public NMenuHangar mMenuHangar;

	private List<NMenuNewInventoryItem> mInventoryItems = new List<NMenuNewInventoryItem>();
	private List<NMenuInventoryItem> mHangarItems = new List<NMenuInventoryItem>();

	/// <summary>
	/// Items attached while the panel was closed are laid out once it shows, starting from the top.
	/// </summary>
	public override void NOpen()
	{
		base.NOpen();

		mGrid.Reposition();
		ResetDragPostion();
	}

	/// <summary>
	/// Puts the item in the grid, lets it scroll the panel, and lays the grid out again.
	/// </summary>
	public void AttachInventoryItemToGrid(NMenuNewInventoryItem inventoryItem)
	{
		inventoryItem.AttachToParent(mGrid.transform);

		UIDragPanelContents dragContents = inventoryItem.GetComponent<UIDragPanelContents>();
		if (dragContents != null)
		{
			dragContents.draggablePanel = mDragPanel;
		}

		mInventoryItems.Add(inventoryItem);
		mGrid.Reposition();
	}

	public void AttachInventoryItemToGrid(NMenuInventoryItem inventoryItem)
	{
		inventoryItem.AttachToParent(mGrid.transform);
		mHangarItems.Add(inventoryItem);
		mGrid.Reposition();
	}

	/// <summary>
	/// Hands every item back to the hangar's pool (freed, parked and hidden) and empties the list.
	/// An item without a hangar is only freed and hidden.
	/// </summary>
	public void ClearAllInventory()
	{
		for (int i = 0, count = mInventoryItems.Count; i < count; i++)
		{
			NMenuNewInventoryItem item = mInventoryItems[i];
			if (item == null)
			{
				continue;
			}

			if (item.mMenuHangar != null)
			{
				item.mMenuHangar.ReturnMenuInventoryItem(item);
			}
			else
			{
				item.DeactivateItem();
				NGUITools.SetActive(item.gameObject, false);
			}
		}

		mInventoryItems.Clear();

		for (int i = 0, count = mHangarItems.Count; i < count; i++)
		{
			if (mHangarItems[i] != null)
			{
				mMenuHangar.ReturnMenuInventoryItem(mHangarItems[i]);
			}
		}
		mHangarItems.Clear();
	}

	/// <summary>
	/// The item showing this info, or null when the panel holds none.
	/// </summary>
	public NMenuNewInventoryItem GetMenuInventoryItem(NInventoryItemInfo itemInfo)
	{
		if (itemInfo == null)
		{
			return null;
		}

		for (int i = 0, count = mInventoryItems.Count; i < count; i++)
		{
			if (mInventoryItems[i] != null && mInventoryItems[i].ItemInfo == itemInfo)
			{
				return mInventoryItems[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Selects or deselects the item showing this info, if the panel holds it.
	/// </summary>
	public void NotifyInventoryItemStateChange(NInventoryItemInfo itemInfo, bool isSelected)
	{
		NMenuNewInventoryItem item = GetMenuInventoryItem(itemInfo);
		if (item != null)
		{
			item.SetSelectedState(isSelected);
		}

		for (int i = 0, count = mHangarItems.Count; i < count; i++)
		{
			if (itemInfo != null && mHangarItems[i] != null && mHangarItems[i].ItemInfo == itemInfo)
			{
				mHangarItems[i].SetSelectedState(isSelected);
			}
		}
	}

	/// <summary>
	/// Redraws every item from its own profile, so a change of what is equipped shows on all rows.
	/// </summary>
	public void Refresh()
	{
		for (int i = 0, count = mInventoryItems.Count; i < count; i++)
		{
			if (mInventoryItems[i] != null)
			{
				mInventoryItems[i].Refresh(mInventoryItems[i].ItemProfile);
			}
		}
		for (int i = 0, count = mHangarItems.Count; i < count; i++)
		{
			if (mHangarItems[i] != null)
			{
				mHangarItems[i].Refresh(mHangarItems[i].ItemProfile);
			}
		}

		mGrid.Reposition();
	}

	/// <summary>
	/// Scrolls the list back to its start.
	/// </summary>
	public void ResetDragPostion()
	{
		if (mDragPanel != null)
		{
			mDragPanel.SetDragAmount(0f, 0f, false);
		}
	}
}

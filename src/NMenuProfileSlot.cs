using UnityEngine;

/// <summary>
/// One save-slot row. SetSlotInfo stores the id and flags, writes a 1-based label, shows the delete
/// button only for slots in use and applies colours; the select and delete messages forward the id
/// to mMenuProfileSelect.
/// </summary>
public class NMenuProfileSlot : MonoBehaviour 
{
	public UILabel mLabelSlotName = null;
	public UILabel mLabelSlotTime = null;
	public UIButton mButtonDelete = null;
	public UISprite mBGSprite = null;
	
	public int mSlotID = -1;
	public NMenuProfileSelect mMenuProfileSelect = null;
	
	private bool mInUse = false;
	private bool mCurrent = false;
	
	public void SetSlotInfo(int slotID, string slotName, string slotTime, bool inUse, bool bCurrent)
	{
		mSlotID = slotID;
		// The label is 1-based: slot id 0 reads "Slot 1: " followed by the name.
		mLabelSlotName.text = "Slot " + (mSlotID + 1) + ": " + slotName;
		mLabelSlotTime.text = slotTime;
		mInUse = inUse;
		mCurrent = bCurrent;
		
		NGUITools.SetActive(mButtonDelete.gameObject, mInUse);
		RefreshColors();
	}
	
	// Button callbacks
	// =================================================
	void OnProfileSelect()
	{
		mMenuProfileSelect.OnProfileSelect(mSlotID);
	}
	
	void OnProfileDelete()
	{
		// Delete is forwarded only while the button is enabled.
		if(mButtonDelete.isEnabled)
		{
			mMenuProfileSelect.OnProfileDelete(mSlotID);
		}
	}
	
	public void RefreshColors()
	{
		// Colours depend only on the stored in-use and current flags, so the parent can call this
		// again at any time.
		if(mInUse)
		{
			if(mCurrent)
			{
				// Highlight slot
				mBGSprite.color = new Color(0xff / 255.0f, 0x58 / 255.0f, 0xfd / 255.0f);
			}
			else
			{
				mBGSprite.color = new Color(0xf5 / 255.0f, 0x9e / 255.0f, 0x9e / 255.0f);
			}

			// Set the text
			mLabelSlotName.color = new Color(0xf9 / 255.0f, 0xbc / 255.0f, 0xbd / 255.0f);
			mLabelSlotTime.color = new Color(0xf9 / 255.0f, 0xbc / 255.0f, 0xbd / 255.0f);
		}
		else
		{
			// Reduced opacity
			mBGSprite.color = new Color(0xab / 255.0f, 0xab / 255.0f, 0xab / 255.0f, 0xab / 255.0f);
			
			// Set the text
			mLabelSlotName.color = new Color(0xb7 / 255.0f, 0xd5 / 255.0f, 1.0f);
			mLabelSlotTime.color = new Color(0xb7 / 255.0f, 0xd5 / 255.0f, 1.0f);
		}
	}
}

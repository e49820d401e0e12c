/*
 * A store grid cell bound to one item info at a time. ActivateItem fills in the name, price and
 * icon, DeactivateItem frees the cell for reuse, and InUse reports whether it is bound. Clicks are
 * relayed by SendMessage to a target and method set through SetClickCallback.
 */
using UnityEngine;

public class NMenuStoreItem : MonoBehaviour 
{
	public UILabel mLabelName;
	public UISprite mLabelNameBackground;
	public UISprite mSpriteIcon;
	public UISprite mSpriteBackground;
	public UILabel mLabelPrice;
	public UISprite mLabelPriceBackground;

	public static Color mColorItemUnbought = new Color(1f, 24f/255f, 24f/255f, 1f);
	public static Color mColorIconUnbought = new Color(1f, 1f, 1f, 1f);

	private NInventoryItemInfo mItemInfo;
	private GameObject mClickTarget;
	private string mClickFunctionName;

	public NInventoryItemInfo ItemInfo
	{
		get {return mItemInfo;}
	}

	public bool InUse
	{
		get {return mItemInfo != null;}
	}

	public void ActivateItem(NInventoryItemInfo itemInfo)
	{
		// Refuses to rebind a cell still in use and logs an error instead, so DeactivateItem must
		// come first. A price of 250 shows as 250 EJ.
		if (mItemInfo != null) {
			Debug.LogError("This inventory item is already in use.");
			return;
		}

		mItemInfo = itemInfo;
		mLabelName.text = mItemInfo.MenuName;
		mLabelPrice.text = mItemInfo.PurchasePrice.ToString() + " EJ";
		mSpriteIcon.spriteName = itemInfo.mIconName;

		Refresh();
	}

	public void DeactivateItem()
	{
		mItemInfo = null;
	}

	/// <summary>
	/// Resets to the unbought colours whatever the item, which is how deselection undoes the
	/// highlight.
	/// </summary>
	public void Refresh()
	{
		mSpriteBackground.color = mColorItemUnbought;
		mSpriteIcon.color = mColorIconUnbought;
		mLabelNameBackground.color = mColorItemUnbought;
		mLabelPriceBackground.color = mColorItemUnbought;
	}

	public void AttachToParent(Transform parentTrans)
	{
		transform.parent = parentTrans;
		// Sits at local z -1 under the new parent, and the icon gets depth 6 so it draws over the
		// depth 5 backgrounds.
		transform.localPosition = new Vector3(0f, 0f, -1f);
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;

		mSpriteBackground.depth = 5;
		mLabelNameBackground.depth = 5;
		mSpriteIcon.depth = 6;
		mLabelPriceBackground.depth = 5;
	}

	public void AttachedToItemBox(NMenuItemBox box)
	{
	}

	public void DetachedFromItemBox()
	{
	}

	public void SetClickCallback(GameObject target, string functionName)
	{
		mClickTarget = target;
		mClickFunctionName = functionName;
	}

	void OnClick()
	{
		// Passes this cell's GameObject as the argument. With no method name or no target the
		// click is dropped, and a target without the method is not an error.
		if (string.IsNullOrEmpty(mClickFunctionName)) {
			return;
		}

		if (mClickTarget != null) {
			mClickTarget.SendMessage(mClickFunctionName, this.gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnDrag()
	{
	}

	void OnDrop()
	{
	}

	public void SetSelectedState(bool bSelected)
	{
		if (bSelected) {
			mSpriteBackground.color = NMenuInventoryItem.mColorItemSelected;
			mLabelPriceBackground.color = NMenuInventoryItem.mColorItemSelected;
			mLabelNameBackground.color = NMenuInventoryItem.mColorItemSelected;
		}
		else {
			Refresh();
		}
	}
}

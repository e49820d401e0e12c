/*
 * Single shop row. PopupateInfo records the product id, marks the row in use, fills its name,
 * description and buy labels, and re-enables its buy button.
 */
using UnityEngine;

public class NMenuShopItem : MonoBehaviour 
{
	public string		mProductID;
	public bool 		mInUse;
	public UILabel 		mLabelName;
	public UILabel 		mLabelDesc;
	public UILabel 		mLabelBuy;
	public UIButtonMessage 	mBuyButtonMessage;
	public UIButton		mBuyButton;
	
	public void PopupateInfo(string productID, string labelName, string labelDesc, string labelBuy)
	{
		mProductID = productID;
		mInUse = true;
		
		mLabelName.text = labelName;
		mLabelDesc.text = labelDesc;
		mLabelBuy.text = labelBuy;
		
		mBuyButton.isEnabled = true;
	}	
}

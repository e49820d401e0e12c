/*
 * Describes a skin whose base resource path is its body texture, plus a map from weapon unique
 * names to weapon texture paths. GetResourcePathFromMap returns null for an unmapped weapon, and
 * AddResourceEntry throws on a repeated id.
 */
using UnityEngine;
using System.Collections.Generic;

public class NInventorySkinInfo : NInventoryItemInfo
{
	private Dictionary<string, string> mResourceMap;
	
	public NInventorySkinInfo (string uniqueName, string menuName, string resourcePath, int purchasePrice, bool isLocked): base(uniqueName, menuName, NInventoryManager.NInventoryGroupType.NINVENTORY_GROUP_SKIN, resourcePath, purchasePrice, isLocked)
	{
		mResourceMap = new Dictionary<string, string>();
	}
	
	public void AddResourceEntry(string id, string path)
	{
		mResourceMap.Add(id, path);
	}
	
	public string GetResourcePathFromMap(string id)
	{
		if (mResourceMap.ContainsKey(id)) {
			return mResourceMap[id];
		}
		
		return null;
	}
}

/*
 * Holds the fixed description of one inventory item. Identity, menu name, group, resource path,
 * price and lock flag are set once by the constructor and exposed read-only, while the store
 * description, icon and full-version flag stay writable. The virtual level members describe a
 * single-level item with no upgrade costs, and a derived type can override them.
 */
using UnityEngine;

public class NInventoryItemInfo
{
    protected string mUniqueName;
    protected string mMenuName;
    protected NInventoryManager.NInventoryGroupType mGroupType;
    protected bool mLocked;
    protected string mResourcePath;
    protected int mPurchasePrice;
    public string mStoreDescription;
    public string mIconName;
    public bool	mFullVersionOnly;

    public NInventoryItemInfo( string uniqueName, string menuName, 
                               NInventoryManager.NInventoryGroupType groupType,
                               string resourcePath, int purchasePrice, bool isLocked )
    {
        mUniqueName = uniqueName;
        mMenuName = menuName;
        mGroupType = groupType;
        mResourcePath = resourcePath;
        mLocked = isLocked;        
        mPurchasePrice = purchasePrice;
        // Starts false for every item; only the setter or the public field changes it.
        mFullVersionOnly = false;
    }

    public string MenuName
    {
        get{ return mMenuName; }
    }

    public string UniqueName
    {
        get{ return mUniqueName; }
    }

    public NInventoryManager.NInventoryGroupType GroupType
    {
        get{ return mGroupType; }
    }

    public bool Locked
    {
        get{ return mLocked; }
    }

    public string ResourcePath
    {
        get{ return mResourcePath; }
    }

    public bool FullVersionOnly
    {
        get { return mFullVersionOnly; }
        set { mFullVersionOnly = value; }
    }

    public int PurchasePrice
    {
        get{ return mPurchasePrice; }
    }

    public virtual int StartingValue
    {
        get { return 1;}
    }

    public virtual int MaxValue
    {
        get { return 1; }
    }

    public virtual int GetUpgradeCost( int level )
    {
        return 0;
    }

    /// <summary>
    /// Does nothing here, so costs set on a base item are dropped and GetUpgradeCost keeps
    /// returning 0.
    /// </summary>
    public virtual void SetUpgradeCost( int level, int cost )
    {
    }
}

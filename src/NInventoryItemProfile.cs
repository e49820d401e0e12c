using UnityEngine;

// Instead of basically redoing each item information as a profile version
// I think each inventory item profile should actually contain a reference to the 
// correpsonding inventory item information.

// The item info contains the item ids, and the name.

// For now, the profile will only contain the active state of the item.

// In future, it might be possible to fill in certain item info variables
// and store them in profile so it becomes exposed via player profiles.

public class NInventoryItemProfile
{
    /// <summary>
    /// This is a reference to shared item data, and several profiles may share it.
    /// </summary>
    protected NInventoryItemInfo mItemInfo;
    
    // club this with player, because each player has his own.
    private bool mEquipped;

    public NInventoryItemProfile(NInventoryItemInfo itemInfo)
    {
        // Store reference to base stuff
        mItemInfo = itemInfo;
    }

    // common methods.
    public bool Equipped
    {
        get{ return mEquipped; }
        set{ mEquipped = value; }
    }

    // override this to expose the capability to work with the current
    // value of item. If item is not of value type, returns 1.
    public virtual int CurrentValue
    {
        get{ return 1; }
    }

    // returns false only in the event that the current level is already
    // at the max.
    public virtual bool IncrementValue()
    {        
        return false;
    }

    // returns false only in the event that the current level is already
    // at zero.
    public virtual bool DecrementValue()
    {        
        return false;
    }

    // load all, or save all for profile
    // Subclasses will override this.
    public virtual void LoadAll(NProfileTable profileTable, string key, NPlayerProfile playerProfile)
    {   
    }

    public virtual void SaveAll(NProfileTable profileTable, string key, NPlayerProfile playerProfile)
    {
        // Key should be base key.
    }

    // common accessors
    public NInventoryItemInfo ItemInfo
    {
        get{ return mItemInfo; }
    }
}

// for items that can levelup
public class NInventoryModuleProfile : NInventoryItemProfile
{
    private NInventoryModuleInfo mModuleInfo;
    private int mCurrentValue;
    
    public NInventoryModuleProfile(NInventoryModuleInfo moduleInfo) : base(moduleInfo)
    {
		mModuleInfo = moduleInfo;

        // Default to start.
        mCurrentValue = mModuleInfo.StartingValue;
    }

    // accessor to module info specific info. (value types)
    public NInventoryModuleInfo ModuleInfo
    {
        get { return mModuleInfo; }
    }

    public override int CurrentValue
    {
        get{ return mCurrentValue; }
    }

    public override bool IncrementValue()
    {
        // The value cannot pass MaxValue. A false result tells the caller that nothing changed.
        if (mCurrentValue < mModuleInfo.MaxValue)
        {
            ++mCurrentValue;
            return true;
        }
        return false;
    }

    public override bool DecrementValue()
    {   
        // The floor is 0, not the starting value, so a module can be levelled down below where it
        // began.
        if (mCurrentValue > (0))
        {
            --mCurrentValue;
            return true;
        }        
        return false;
    }

    public override void LoadAll(NProfileTable profileTable, string key, NPlayerProfile playerProfile)
    {
        // must load equipped first so we can still access the item from db in case current value == 0
        base.LoadAll(profileTable, key, playerProfile);
        
        // The value is stored under the item key plus "_CV". For key "M3" that is "M3_CV".
        mCurrentValue = profileTable.GetInt(key + "_CV", 1);        
    }
    
    public override void SaveAll(NProfileTable profileTable, string key, NPlayerProfile playerProfile)
    {
        // The base save runs first so any base fields are written before the value, in the same
        // order as LoadAll.
        base.SaveAll(profileTable, key, playerProfile);

        profileTable.SetInt(key + "_CV", mCurrentValue); 
    }
}

// for items that can not levelup
public class NInventorySkinProfile : NInventoryItemProfile
{
	/// <summary>
	/// This is a typed reference to the same object as mItemInfo, kept to avoid casts.
	/// </summary>
	private NInventorySkinInfo mSkinInfo;

    public NInventorySkinProfile(NInventorySkinInfo skinInfo) : base(skinInfo)
    {
		mSkinInfo = skinInfo;
	}

    // accessor to skin info specific info. (value types)
    public NInventorySkinInfo SkinInfo
    {
        get { return mSkinInfo; }
    }
    
    public void AddResourceEntry(string id, string path)
    {
        // The entry goes into the shared skin info, not this profile, so every profile using that
        // skin sees it.
        mSkinInfo.AddResourceEntry(id, path);
    }
    
    public string GetResourcePathFromMap(string id)
    {
        return mSkinInfo.GetResourcePathFromMap(id);
    }

    public override void LoadAll(NProfileTable profileTable, string key, NPlayerProfile playerProfile)
    {
        base.LoadAll(profileTable, key, playerProfile);
    }
 
    public override void SaveAll(NProfileTable profileTable, string key, NPlayerProfile playerProfile)
    {
        base.SaveAll(profileTable, key, playerProfile);
    }
}

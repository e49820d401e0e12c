/*
 * Pool member that wakes and joins NPool's live list on Spawn, and sleeps on Destroy. A hold flag
 * lets a caller reserve an inactive instance so that IsFreeInPool rejects it until released.
 */
using UnityEngine;

public class NPoolGameObj : NGameObject
{
    private bool mSpawnPendingHeld;
    
    private void OnAwake()
    {
        WakeEverything();
        mSpawnPendingHeld = false;
    }
    
    public void OnSleep()
    {
        SleepEverything();
        mSpawnPendingHeld = false;
    }
    
    public override void Spawn(uint inParentNID)
    {
        base.Spawn(inParentNID);
        
        OnAwake();
        NPool.GetInstance().AddToLiveList(this);
    }
    
    public override void Destroy()
    {
        OnSleep();
        base.Destroy();
    }
    
    public virtual void SetSpawnPendingHold()
    {
        mSpawnPendingHeld = true;
    }
    
    public virtual void FreePendingHold()
    {
        mSpawnPendingHeld = false;
    }
    
    public bool IsFreeInPool()
    {
        // Free means inactive and not held. OnAwake and OnSleep both clear the hold.
        return (CachedGameObject.activeSelf == false && mSpawnPendingHeld == false);
    }
}

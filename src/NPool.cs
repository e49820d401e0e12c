/*
 * Keeps per-path lists of prefab instances loaded from Resources, hands out idle ones, and ticks
 * the ones currently live. Instances are created asleep by PreInstantiate or
 * PreInstantiateWithMin, and GetFreeObject finds a free one. Spawning an NPoolGameObj adds it to
 * the live list. Tick destroys any live object that flagged itself or returned false from its own
 * Tick, which puts it back to sleep for reuse. A path's instance list is only ever added to, and
 * the static instance is whichever NPool ran Awake last.
 */
using UnityEngine;
using System.Collections.Generic;

public class NPool : MonoBehaviour
{
    public class NPoolResource
    {
        public GameObject mPrefabObject;
        public List<NPoolGameObj> mInstances;
    }
    
    /// <summary>
    /// Keyed by Resources path. Each entry holds every instance created for that path, free or
    /// live.
    /// </summary>
    private Dictionary<string, NPoolResource> mPooledList;
    /// <summary>
    /// Objects currently spawned. NPoolGameObj.Spawn adds to it through AddToLiveList, and only
    /// Tick removes from it.
    /// </summary>
    private List<NPoolGameObj> mLiveList;
    
    private static NPool ThisInstance = null;
    public static NPool GetInstance()
    {
        return ThisInstance;
    }
    private void Awake()
    {
        ThisInstance = this;
        
        mPooledList = new Dictionary<string, NPoolResource>();
        mLiveList = new List<NPoolGameObj>();
    }
    private void Start()
    {
        // Each NPool overwrites the static field in Awake, so an earlier one reaching Start sees a
        // different instance and logs.
        if (ThisInstance != this)
            Debug.LogWarning("Duplicate NPool!");
    }
    
    public void Tick()
    {
        int nTotalAmmoLive = mLiveList.Count;
        // Walks backward so RemoveAt does not shift entries still to be visited.
        for (int i = nTotalAmmoLive-1; i >= 0; --i)
        {
            // The self-destruct check short-circuits, so an object already flagged is not ticked
            // again that frame.
            if (mLiveList[i].IsDestroySelf() == true || mLiveList[i].Tick() == false) 
            {
                mLiveList[i].Destroy(); // Return to pool.
                mLiveList.RemoveAt(i); // Remove from live list
            }
        }
    }
    
    public void PausePoolObjects()
    {
        int nTotalAmmoLive = mLiveList.Count;
        for (int i = nTotalAmmoLive-1; i >= 0; --i)
        {
            mLiveList[i].PauseEverything();
        }
    }
    
    public void UnpausePoolObjects()
    {
        int nTotalAmmoLive = mLiveList.Count;
        for (int i = nTotalAmmoLive-1; i >= 0; --i)
        {
            mLiveList[i].UnpauseEverything();
        }
    }
    
    public bool HasPoolObject(string path)
    {
        return mPooledList.ContainsKey(path);
    }
    
    public int GetNumberOfPoolObjects(string path)
    {
        if (mPooledList.ContainsKey(path) == true)
        {
            return mPooledList[path].mInstances.Count;
        }
        return 0;
    }

    // Create multiple instances of the prefab ahead of time.
    public void PreInstantiate(string path, int number)
    {
        NPoolResource resource = null;

        if (mPooledList.ContainsKey(path) == true)
        {
            resource = mPooledList[path];
        }
        else
        {
            resource = new NPoolResource();
            resource.mPrefabObject = Resources.Load(path) as GameObject;
            resource.mInstances = new List<NPoolGameObj>(); // Create new dictionary entry                
            mPooledList[path] = resource; 
        }

        for (int i = 0; i < number; ++i)
        {
            NPoolGameObj inst = (Instantiate(resource.mPrefabObject) as GameObject).GetComponent<NPoolGameObj>();
            // New instances start asleep, which makes them inactive and therefore free according
            // to IsFreeInPool.
            inst.OnSleep();
            resource.mInstances.Add(inst);
        }
    }
    
    // Create multiple instances of the prefab ahead of time, up to the minimum value given.  If we already have
    // the minimum (or more) number of instances in the pool, then this call will do nothing.
    public void PreInstantiateWithMin(string path, int minNumber)
    {
        NPoolResource resource = null;
        
        if (mPooledList.ContainsKey(path) == true)
        {
            resource = mPooledList[path];
        }
        else
        {
            resource = new NPoolResource();
            resource.mPrefabObject = Resources.Load(path) as GameObject;
            resource.mInstances = new List<NPoolGameObj>(); // Create new dictionary entry                
            mPooledList[path] = resource; 
        }
        
        // Creates only the shortfall, counting live instances too. With 3 existing and a minimum
        // of 5, two are made; with 6 existing, none.
        int instancesToCreate = Mathf.Max(minNumber - resource.mInstances.Count, 0);
        for (int i = 0; i < instancesToCreate; ++i)
        {
            NPoolGameObj inst = (Instantiate(resource.mPrefabObject) as GameObject).GetComponent<NPoolGameObj>();
            inst.OnSleep();
            resource.mInstances.Add(inst);
        }
    }
    
    public NPoolGameObj GetFreeObject(string path, bool bCreateMore) 
    {
        if (mPooledList.ContainsKey(path) == false)
        {
            Debug.LogWarning("Instantiating " + path + " on demand. Should be preinstantiated instead.");
            // Loading and instantiating during play is costly, which is why the warning is logged.
            PreInstantiate(path, 1); // instantiates prefab(s) on demand
        }
        
        NPoolGameObj freeObj = InternalGetFree(path);
        // Without bCreateMore, a path whose instances are all busy returns null.
        if (freeObj == null && bCreateMore == true)
        {
            // Grows the pool by exactly one sleeping instance, which the retry then finds.
            PreInstantiate(path,1);  // hitch
            freeObj = InternalGetFree(path);
        }

        return freeObj;
    }
    
    private NPoolGameObj InternalGetFree(string path)
    {
        List<NPoolGameObj> instances = mPooledList[path].mInstances;
        for (int i = 0, iLength = instances.Count; i < iLength; ++i)
        {
            NPoolGameObj obj = instances[i];
            
            // The first free instance in list order is returned.
            if (obj.IsFreeInPool() == true)
            {
                return obj;
            }
        }
        
        return null;
    }
    
    public void AddToLiveList(NPoolGameObj gameObj)
    {
        // Contains is a linear search; it keeps an object from being ticked twice if it is spawned
        // again while still live.
        if (mLiveList.Contains(gameObj) == false)
        {
            mLiveList.Add(gameObj);
        }
    }
}

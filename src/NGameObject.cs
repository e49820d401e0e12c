using UnityEngine;

/// <summary>
/// Base for objects with a per-spawn id. Spawn assigns a fresh NID, Destroy resets it to NoNID, and
/// the same instance can then be spawned again.
/// </summary>
public class NGameObject : MonoBehaviour
{
    public const uint NoNID = 0; // An NID of zero means the object hasn't been uniquely identified yet.
    
    private uint mNID;
    private uint mParentNID;
    
    private bool mSpawned;
    private bool mDestroyed;
    
    protected bool mDestroySelf;

    /// <summary>
    /// Shared by every NGameObject and never reset here.
    /// </summary>
    private static uint mNextID = 1; // 0 is reserved for null references.
    public static uint GetNewNID()
    {
        // Post-increment hands out the current value. uint arithmetic is unchecked by default, so
        // after 4,294,967,295 ids the next one returned would be 0, which is NoNID.
        return mNextID++;
    }
    
    public uint NID
    {
        get
        {
            return mNID;
        }
    }
    
    public uint ParentNID
    {
        get
        {
            return mParentNID;
        }
    }
    
    public bool IsSpawned
    {
        get
        {
            return mSpawned;
        }
    }
    
    public bool IsDestroyed
    {
        get
        {
            return mDestroyed;
        }
    }
    
    private Transform mTransform;
    /// <summary>
    /// Hides Component.transform; code that holds this object through a base type still calls
    /// Unity's property.
    /// </summary>
    public new Transform transform
    {
        get
        {
            // Unity's == treats a destroyed Transform as null, so the Transform is fetched again
            // in that case.
            if (mTransform == null)
            {
                mTransform = GetComponent<Transform>();
            }
            
            return mTransform;
        }
    }
    
    private GameObject mCachedGameObject;
    public GameObject CachedGameObject
    {
        get
        {
            if (mCachedGameObject == null)
            {
                mCachedGameObject = gameObject;
            }
            
            return mCachedGameObject;
        }
    }
    
    public virtual void Awake()
    {
        mSpawned = false;
    }
    
    /// <summary>
    /// Spawn a NGameObject.
    /// </summary>
    /// <param name="inParentNID">Parent NID.</param>
    public virtual void Spawn(uint inParentNID)
    {
        // A second Spawn keeps the existing NID and parent instead of issuing new ones.
        if (mSpawned == true)
            return;  // Already Spawned.
        
        mNID = GetNewNID();
        mParentNID = inParentNID;

        mSpawned = true;
        mDestroyed = false;
        mDestroySelf = false;
    }
    
    /// <summary>
    /// Tick this instance.  Things like NPool will auto Tick all it's instances, but
    /// other classes will need to manually tick individual object instances.
    /// </summary>
    public virtual bool Tick() // Returns false if self-destruct at end of frame.
    {
        return true;
    }
    
    /// <summary>
    /// Is Destroyed.  Must be called if any derived versions override this functionality.
    /// </summary>
    public virtual void Destroy()
    {
        // Repeat calls are ignored until Spawn clears mDestroyed again.
        if (mDestroyed == true)
            return;
        
        mDestroyed = true;
        mSpawned = false;

        mNID = NoNID;
        mParentNID = NoNID;
        
        mDestroySelf = false;
    }
    
    protected void WakeEverything()
    {
        CachedGameObject.SetActive(true);
        SetChildrenVisibleState(true);
    }
    
    protected void SleepEverything()
    {
        CachedGameObject.SetActive(false);
        SetChildrenVisibleState(false);
    }
    
    public void SetChildrenVisibleState(bool bState)
    {
        // Passing true includes inactive children, so renderers under disabled objects are toggled
        // too.
        MeshRenderer[] meshRendererArray = GetComponentsInChildren<MeshRenderer>(true);
        if (meshRendererArray != null)
        {
            for (int i = 0, iLength = meshRendererArray.Length; i < iLength; ++i)
            {
                meshRendererArray[i].renderer.enabled = bState;
            }
        }
    }
    
    public virtual void PauseEverything()
    {
        // Only animations under active objects are paused, while UnpauseEverything also reaches
        // inactive ones and sets their speed to 1.
        Animation[] animationArray = CachedGameObject.GetComponentsInChildren<Animation>(false);
        for (int i = 0, iLength = animationArray.Length; i < iLength; ++i)
        {
            foreach (AnimationState state in animationArray[i])  
            {
                state.speed = 0.0f; 
            }
        }
    }
    
    public virtual void UnpauseEverything()
    {
        Animation[] animationArray = CachedGameObject.GetComponentsInChildren<Animation>(true);
        for (int i = 0, iLength = animationArray.Length; i < iLength; ++i)
        {
            foreach (AnimationState state in animationArray[i])  
            {
                state.speed = 1.0f; 
            }
        }
    }
    
    public void SetDestroySelf()
    {
        mDestroySelf = true;
    }

    public bool IsDestroySelf()
    {
        return mDestroySelf;
    }
    
    public virtual void OnNCollisionCallback(NColliderCallback nCollider, Collider collider) // Virtual callback for OverlapSphere of colliders
    {
    }
    
    public void OnKillGameElements() // All game objects that can be killed are generally NGameObjects.
    {
        SetDestroySelf();
    }
}

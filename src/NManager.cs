/*
 * Base MonoBehaviour for game managers: NInitialize and NShutdown set and clear Initialized, while
 * NTick, SaveGame and LoadGame are empty hooks, and LoadGame reports success by default.
 */
using UnityEngine;

public class NManager : MonoBehaviour
{
    private bool mInitialized = false;
    public bool Initialized { get { return mInitialized; } }

    public virtual void NInitialize()
    {
        mInitialized = true;
    }

    public virtual void NShutdown()
    {
        mInitialized = false;
    }

    public virtual void NTick()
    {
    }

    public virtual void SaveGame(NProfileTable profile, string key)
    {
    }

    public virtual bool LoadGame(NProfileTable profile, string key)
    {
        return true;
    }
}

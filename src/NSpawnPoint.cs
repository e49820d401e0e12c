/*
 * Marks a spawn position in the scene and caches its Transform on first read.
 */
using UnityEngine;

public class NSpawnPoint : MonoBehaviour
{
    private Transform mTransform = null;

    public Transform transform
    {
        get
        {
            if (mTransform == null)
            {
                mTransform = GetComponent<Transform>();
            }
            return mTransform;
        }
    }
}

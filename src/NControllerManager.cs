/*
 * Exposes a read-only Moga controller manager reference, which starts as null.
 */
using UnityEngine;

public class NControllerManager : MonoBehaviour
{
    private Moga_ControllerManager _mogaControllerManager = null;

    public Moga_ControllerManager MogaControllerManager { get { return _mogaControllerManager; } }
}

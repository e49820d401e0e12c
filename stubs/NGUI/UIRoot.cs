// Stand-in for NGUI: the root object of a UI hierarchy.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
}

// Stand-in for the MOGA game controller: its manager component; no controller is ever connected (the game reads nothing of it).
using UnityEngine;

public class Moga_ControllerManager : MonoBehaviour
{
}

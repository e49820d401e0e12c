// Stand-in for the AdBuddiz ad network: its listener component (the game only holds it in a field).
using UnityEngine;

public class AdBuddizListener : MonoBehaviour
{
}

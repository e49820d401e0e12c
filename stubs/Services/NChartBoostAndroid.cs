// Stand-in for the ChartBoost ad network: its listener component (the game only holds it in a field).
using UnityEngine;

public class NChartBoostAndroid : MonoBehaviour
{
}

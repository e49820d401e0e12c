// Stand-in for the AdBuddiz ad network: showing an ad only logs.
using UnityEngine;

public static class AdBuddizBinding
{
	public static void showAd() { Debug.Log("AdBuddiz: show ad"); }
}

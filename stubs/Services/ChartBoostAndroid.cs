// Stand-in for the ChartBoost ad network: calls only log; no interstitial is ever cached.
using UnityEngine;

public static class ChartBoostAndroid
{
	public static void init(string appId, string appSignature) { Debug.Log("ChartBoost: init " + appId); }
	public static void onStart() { Debug.Log("ChartBoost: start"); }
	public static void cacheInterstitial(string location) { Debug.Log("ChartBoost: cache interstitial " + location); }
	public static bool hasCachedInterstitial(string location) { return false; }
	public static void showInterstitial(string location) { Debug.Log("ChartBoost: show interstitial " + location); }
}

/*
 * Keeps interstitial ads at least 180 seconds apart and survives scene loads through
 * DontDestroyOnLoad. ShouldShowAd reports whether ads are allowed and the interval has passed.
 * ShowAd repeats the interval check, prefers a cached ChartBoostAndroid interstitial, falls back
 * to AdBuddizBinding, and logs which one it used.
 */
using UnityEngine;

public class NAdManager : MonoBehaviour 
{
	private float mTimeBetweenAds;
	/// <summary>
	/// Holds the Time.time of the last ad, not an elapsed time. Because it starts at 0, no ad can
	/// show before 180 s of play.
	/// </summary>
	private float mTimeSinceLastAd;
	
	private int mNextAdNetwork;
	private int mMaxAdNetwork;
	
	public AdBuddizListener mAdBuddiz;
	public NChartBoostAndroid mChartBoostAndroid;
	
	void Awake () 
	{
		mTimeBetweenAds = 180.0f;
		mTimeSinceLastAd = 0;
		
		mNextAdNetwork = 0;
		mMaxAdNetwork = 2;
		
		DontDestroyOnLoad( this );
	}

	public void InitializeAdNetworks()
	{
		ChartBoostAndroid.init("YOUR_CHARTBOOST_APP_ID", "YOUR_CHARTBOOST_APP_SIGNATURE");
		ChartBoostAndroid.onStart();
		ChartBoostAndroid.cacheInterstitial(null);
	}
	
	public void ShowAd()
	{
		if((Time.time - mTimeSinceLastAd) < mTimeBetweenAds)
			return;
		
		if(ChartBoostAndroid.hasCachedInterstitial(null))
		{
			ChartBoostAndroid.showInterstitial(null);
			NAppProfile.GetInstance().mFlurry.LogEvent("ad_chartboost", false);
			mTimeSinceLastAd = Time.time;
		}
		else
		{
			AdBuddizBinding.showAd();
			NAppProfile.GetInstance().mFlurry.LogEvent("ad_adbuddiz", false);
			mTimeSinceLastAd = Time.time;
		}
	}
	
	public bool ShouldShowAd()
	{
		return NAppProfile.GetInstance().AllowedToShowAds && (Time.time - mTimeSinceLastAd) >= mTimeBetweenAds;
	}
}

/*
 * Lazily created singleton that describes the distribution target: market, publisher, leaderboard
 * service, app ID prefix, and whether the store and ads are on. The constructor always configures
 * for Google Play. Its flags come from the freemium and demo settings, with freemium checked
 * first. The App Store setup also reads the iOS major version from the system string.
 */
using UnityEngine;

public class NPlatform
{
	public enum NMARKET
	{
		NPLATFORM_ALL,
		NPLATFORM_APPSTORE,
		NPLATFORM_GOOGLEPLAY,
		NPLATFORM_CHROME,
	}

	public enum NPUBLISHER
	{
		NPUBLISHER_VALVADOR,
		NPUBLISHER_RENMEREL,
	}

	public enum NLEADERBOARD
	{
		NLEADERBOARD_NONE,
		NLEADERBOARD_GAMECENTER,
		NLEADERBOARD_VALVADOR,
		NLEADERBOARD_GOOGLEPLAY,
	}

	private NMARKET mMarket;
	private NPUBLISHER mPublisher;
	private NLEADERBOARD mLeaderboard;
	private string mAppIDPrefix;

	private int mOSMajorVersion;

	private bool mEnableStore;
	private bool mEnableAds;

	public NPlatform()
	{
		SetupForGooglePlay();
	}

	private static NPlatform NPlatformInstance = null;
	public static NPlatform GetInstance() 
	{
		// Creates the instance on the first call, so the platform setup and its log line run once.
		if (NPlatformInstance == null) {
			NPlatformInstance = new NPlatform();
		}

		return NPlatformInstance;
	}

	public NMARKET Market
	{
		get {return mMarket;}
	}

	public NPUBLISHER PUBLISHER
	{
		get {return mPublisher;}
	}

	public NLEADERBOARD LEADERBOARD
	{
		get {return mLeaderboard;}
	}

	public string AppIDPrefix
	{
		get {return mAppIDPrefix;}
	}

	public int OSMajorVersion
	{
		get {return mOSMajorVersion;}
	}

	public bool StoreEnabled
	{
		get {return mEnableStore;}
	}

	public bool AdsEnabled
	{
		get {return mEnableAds;}
	}

	private void SetupForAppStore()
	{
		Debug.Log("NPlatform is App Store");
		mMarket = NMARKET.NPLATFORM_APPSTORE;
		mPublisher = NPUBLISHER.NPUBLISHER_RENMEREL;
		mLeaderboard = NLEADERBOARD.NLEADERBOARD_GAMECENTER;
		mAppIDPrefix = "com.velnevel.jam";
		mEnableStore = true;
		mEnableAds = false;

		string osversion = SystemInfo.operatingSystem;

		// Extract the OS major version for iOS
		if (osversion.StartsWith("iPhone OS")) {
			int dotIndex = osversion.IndexOf(".");
			if (dotIndex > 0) {
				int startIndex = dotIndex;
				while (startIndex > 0 && char.IsDigit(osversion[startIndex-1])) {
					startIndex--;
				}
				if (startIndex < dotIndex) {
					mOSMajorVersion = System.Convert.ToInt32(osversion.Substring(startIndex, dotIndex-startIndex));
				}
			}
		}

		Debug.Log("Operating System: " + osversion + ", Major Version: " + mOSMajorVersion);
	}

	private void SetupForGooglePlay()
	{
		Debug.Log("NPlatform is Google Play");
		mMarket = NMARKET.NPLATFORM_GOOGLEPLAY;
		mPublisher = NPUBLISHER.NPUBLISHER_VALVADOR;
		mLeaderboard = NLEADERBOARD.NLEADERBOARD_GOOGLEPLAY;

		// Freemium wins over demo. Store and ads both follow the freemium flag, which is true in
		// this branch, while demo and full builds have both turned off.
		if (NAppProfile.FREEMIUM_MODE) {
			mAppIDPrefix = "com.rentenor.jamdemo";
			mEnableStore = NAppProfile.FREEMIUM_MODE;
			mEnableAds = NAppProfile.FREEMIUM_MODE;
		}
		else if (NAppProfile.DEMO_MODE) {
			mAppIDPrefix = "com.rentenor.jamdemo";
			mEnableStore = false;
			mEnableAds = false;
		}
		else {
			mAppIDPrefix = "com.rentenor.jam";
			mEnableStore = false;
			mEnableAds = false;
		}
	}

	private void SetupForChromeWeb()
	{
		Debug.Log("NPlatform is Chrome Web: TODO");
		mPublisher = NPUBLISHER.NPUBLISHER_VALVADOR;
		mLeaderboard = NLEADERBOARD.NLEADERBOARD_NONE;
		mAppIDPrefix = "com.rentenor.jam";
		mEnableStore = false;
		mEnableAds = false;
	}

}

using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// NAppProfile
//
// Groups information regarding this copy of the application.
// Creates the shared NPlayerProfileManager.
// Initializes flurry and holds a ref to it too.
public class NAppProfile : MonoBehaviour
{
		public string APPKK = "APP_KEY_PLACEHOLDER";

		#region touch settings

		public enum STEERING_INPUT_TYPE
		{
				INPUT_TOUCH,
				INPUT_TILT,
				INPUT_DPAD
		}

		public static bool DEMO_MODE = false;
		public static bool FREEMIUM_MODE = true;

		#endregion

		#region profile save key constants

		public static string KeyTimeStamp = "TS"; //time stamp
		private const string KeyAds = "JAAD";
		private const string KeyAppProfile = "JAMAppProfile";

		public const string APP_PROFILE_VERSION = "1.1.2";	
		public const string KeyAppProfileVersion = "APV";
		public const string KeyAppUniqueIdentifier = "AUID";
		public const string KeyMusicVolume = "MV";
		public const string KeySoundVolume = "SV";
		public const string KeyInputType = "IT";
		public const string KeyInputTiltCalibrateX = "ITCX";
		public const string KeyInputTiltCalibrateY = "ITCY";
		public const string KeyInputTiltCalibrateZ = "ITCZ";
		public const string KeyInputTouchSensitivity = "ITOUCHS";
		public const string KeyInputTiltSensitivity = "ITILTS";
		public const string KeyHQGraphics = "HQG";
		public const string KeyStoreBoughtEnerjules = "SBE";

		#endregion

		#region ads profile attributes
		bool vAdsAllowed;
		#endregion

		#region global settings attributes

		// general settings
		string vAppProfileVersion;

		// unique id
		public string vUniqueIdentifier;

		// audio settings
		float vMusicVolume;
		float vSoundVolume;

		// input settings
		STEERING_INPUT_TYPE vInputType;

		// input settings (touch, tilt calibration)
		float vInputTiltCalibrateX;
		float vInputTiltCalibrateY;
		float vInputTiltCalibrateZ;
		float vInputTouchSensitivity;
		
		// input settings (tilt sensitivity)
		float vInputTiltSensitivity;

		// graphics settings
		bool vHQGraphics;
		
		// misc settings
		int vStoreBoughtEnerjules;

		#endregion

		#region instance members

		private static NAppProfile OnlyInstance = null;
		static DateTime mEpochTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		// core member variables
		private NSocial mSocial;
		private bool mLoadedAll = false;
		private NPlayerProfileManager mPlayerProfileManager;
		private NLocalize mLocalize;
		private NStoreKit mStoreKit;
		
		// other members
		private TitleMenuUserAction mTitleMenuUserAction;
	
		// flurry analytics
		public NFlurry mFlurry;

		// ads admanager
		public NAdManager mAdsManager;

		public int mNumRestartLevels = 0;
		
		// profile table
		private NProfileTable mProfileTable;

		// stage settings
		private NStageProfile.NStageIndex mCurrentStageIndex;
		private int mCurrentStageDifficulty;
		private string mNextStageName = null;
		private int mNextStageDifficulty = 0;

		// dynamically changing ...
		public string mMainMenuFirstMenuName = "NMenuTitle";

		// save game profile to load (will be set from Debug or from NMenuSavedGame)
		private NSaveGameProfile mSaveGameProfile;

		// misc
		public int mStartingEventID = 0;
		
		#endregion

		#region instance accessors and properties

		public NSocial ActiveSocial{
			get{
				return mSocial;
			}
		}

		public NPlayerProfileManager PlayerProfileManager{
			get{
				return mPlayerProfileManager;
			}
		}

		public NLocalize Localize {
			get{
				return mLocalize;
			}
		}

		public NPlatform Platform
		{
				get{
						return NPlatform.GetInstance ();
				}
		}
	
		public NStoreKit StoreKit
		{
				get{
						return mStoreKit;	
				}
		}

		public NProfileTable AppProfileTable {
			get{
				return mProfileTable;
			}
		}
	
		#endregion

		#region Core Awake, Destroy, and Init methods

		// Static access to instance of NAppProfile
		// (May be null if it has not yet been initialized)
		public static NAppProfile GetInstance()
		{
				return OnlyInstance;
		}

		// Use this for initialization
		public static void InitializeNAppProfile(bool bLoadAll)
	    {
	        if(OnlyInstance == null)
	        {
				// create a new game object: AppProfile
				GameObject appGO = GameObject.Find("NAppProfile");
				if (appGO != null)
				{
					// An object already placed in the scene under this exact name is reused before
					// any prefab is loaded.
					OnlyInstance = appGO.GetComponent<NAppProfile>();
				}
				if (OnlyInstance == null)
				{
					GameObject pfObj = Resources.Load("Prefab/Global/PFNAppProfile") as GameObject;								
					if (pfObj != null)
					{
						// Instantiating the prefab runs its Awake, which assigns OnlyInstance.
						// That is why the local result is not stored and the DoInitialSetup call
						// below can reach the new instance.
						GameObject go = Instantiate(pfObj) as GameObject;
						NAppProfile appProfile = go.GetComponent<NAppProfile>();
					}
					else
					{
						Debug.LogError("PFNAppProfile not found for creating prefab object");
					}
				}
				
				// If neither the scene object nor the prefab supplied a component, OnlyInstance is
				// still null here and this call throws.
				OnlyInstance.DoInitialSetup(bLoadAll);
			}
	    }

		void Awake()
		{
				// Only the first NAppProfile becomes the shared instance and survives scene loads.
				// Later copies only log an error and keep their own empty state.
				if (OnlyInstance == null)
				{
					
						OnlyInstance = this;
						DontDestroyOnLoad(this);

						// init profile table here, because it may load and save some values
						// in the case that profiles do not exist.
						mProfileTable = new NProfileTable();

						// Leaves LoadAll free to run once after DoInitialSetup has built the
						// managers it uses.
						mLoadedAll = false;					
				}
				else
				{
					
						Debug.LogError("Multiple NAppProfiles exist!");
				}
		}

		void OnDestroy()
		{
				if (mSocial != null)
				{
						mSocial.Shutdown();
				}

				// Only the shared instance saves and clears the static reference, so a rejected
				// duplicate being destroyed cannot overwrite the saved profile or null out the
				// live instance.
				if (OnlyInstance == this) {
					SaveAll(true);
					OnlyInstance = null;
				}
		}

		void OnApplicationPause(bool bPause)
		{
				// Going to the background saves everything including player profiles, because the
				// process may be killed while paused. Analytics is shut down and then started
				// again on resume.
				if (bPause)
				{
						if (OnlyInstance == this) {
							SaveAll(true);
							mFlurry.Shutdown();
						}
				}
				else
				{
						mFlurry.Initialize();

						// Ad networks are brought back on resume only when ads are allowed both by
						// the saved setting and by the platform.
						if (mAdsManager != null && FREEMIUM_MODE && AllowedToShowAds)
						{
								mAdsManager.InitializeAdNetworks();
						}
				}
		}
	
		void OnApplicationFocus(bool bFocus)
		{
		}

		void OnApplicationQuit()
		{
				if (mSocial != null)
				{
						mSocial.Shutdown();
				}

				if (mStoreKit != null)
				{
						mStoreKit.Shutdown();	
				}
			
				// Same guard as OnDestroy, so only the live instance writes to disk and stops
				// analytics.
				if (OnlyInstance == this) {
					SaveAll(true);
					mFlurry.Shutdown();
					OnlyInstance = null;
				}
		}

		// if true, bLoadAll will cause the next profile, save to be loaded into memory.
		protected void DoInitialSetup(bool bLoadAll)
		{
				// set up localization
				mLocalize = new NLocalize();
				mLocalize.LoadText();

				// set up core managers
				mPlayerProfileManager = new NPlayerProfileManager();
				
				// setup social (important for iOS callback events)
				if (mSocial == null)
				{
						if (NAppProfile.DEMO_MODE)
						{
								mSocial = new NSocial();
						}
						else
						{
								if (NPlatform.GetInstance().Market == NPlatform.NMARKET.NPLATFORM_APPSTORE) {
									mSocial =  new NSocialPrime();
								}
								else if (NPlatform.GetInstance().Market == NPlatform.NMARKET.NPLATFORM_GOOGLEPLAY) {
									mSocial =  new NSocialPrimeGP();
								}
								else {
									// other markets use the engine's own Social API
									mSocial =  new NSocialUnity();
								}
						}
				}

				// init stage profiles
				NStageProfile.DoInitialStageSetup();
			
				// The current stage is taken from the scene index, so the stage index enum is
				// assumed to follow the build order of scenes.
				mCurrentStageIndex = (NStageProfile.NStageIndex)Application.loadedLevel;
				mCurrentStageDifficulty = 1;

				mNextStageName = null;
				mNextStageDifficulty = 0;

				mMainMenuFirstMenuName = "NMenuTitle";
				mTitleMenuUserAction = TitleMenuUserAction.TITLEMENU_NONE;
			
				mNumRestartLevels = 0;
			
				// Load all current profiles variables	
				if (bLoadAll)
				{
						LoadAll();
				}
		}

		/// <summary>
		/// Player profiles are told about the user id only after the social layer reports that
		/// authentication succeeded.
		/// </summary>
		public void SocialUserAuthenticationCallback()
		{
			if (mSocial.UserAuthenticated)
			{
				// update the profiles we have
				mPlayerProfileManager.NotifyPlayerAuthenticated(mSocial.UserID);
			}
		}

		// Load Entire Profile from disk.
		// For now, only needed to called once.
		public void LoadAll()
		{
				// The flag is set before any loading work, so re-entering during a load returns at
				// once. ResetAll clears it to force a reload.
				if (mLoadedAll)
				{
						return;
				}
				// mark start of loading process
				mLoadedAll = true;

				// allocate master storage buffers for merchandise stuff.
				// at the end, serializes string will denote which items are enabled / bought.
				NInventoryManager.GetInstance();

				// Get Application Data String including unlock settings
				string appProfileSerial = LoadKeyValueString(KeyAppProfile, string.Empty);

				// deserialize so subsequent functions will load from the table.
				mProfileTable.Deserialize(appProfileSerial);
				
				// load the unique identifier, or create if fails.
				vUniqueIdentifier = PlayerPrefs.GetString(KeyAppUniqueIdentifier, string.Empty);
				// When no identifier has been stored yet, the device identifier is used. It is
				// written to prefs only after WebHello succeeds.
				if (vUniqueIdentifier == string.Empty)
				{
						vUniqueIdentifier = SystemInfo.deviceUniqueIdentifier;
				}

				// initialize flurry
				mFlurry = new NFlurry();
			
				// all other variables for the actual game
		
				// Load Profile Version
				vAppProfileVersion		= mProfileTable.GetString(KeyAppProfileVersion, APP_PROFILE_VERSION);
				
				// Load Global Settings Audio
				vMusicVolume 			= mProfileTable.GetFloat(KeyMusicVolume, 0.0f);
				vSoundVolume 			= mProfileTable.GetFloat(KeySoundVolume, 0.6f);
				
				// Load Input Settings
				int extractInputType	= mProfileTable.GetInt(KeyInputType, 0);
				// Any stored value other than the dpad or tilt codes, including a corrupt one,
				// falls back to touch steering.
				vInputType = GetInputTypeFromInt(extractInputType);
				vInputTiltCalibrateX	= mProfileTable.GetFloat(KeyInputTiltCalibrateX, 0.0f);
				vInputTiltCalibrateY	= mProfileTable.GetFloat(KeyInputTiltCalibrateY, 0.0f);
				vInputTiltCalibrateZ 	= mProfileTable.GetFloat(KeyInputTiltCalibrateZ, 0.0f);
				vInputTouchSensitivity 	= mProfileTable.GetFloat(KeyInputTouchSensitivity, 0.6f);
				vInputTiltSensitivity	= mProfileTable.GetFloat(KeyInputTiltSensitivity, 0.5f);
				
				// Load Graphical Settings
				vHQGraphics 			= mProfileTable.GetBool(KeyHQGraphics, true); 
				// The frame cap follows the graphics setting, 60 fps for high quality and 30
				// otherwise. The HQGraphics setter applies the same rule.
				Application.targetFrameRate = (vHQGraphics) ? 60 : 30;

				// Load Bought Enerjules Statistic
				vStoreBoughtEnerjules	= mProfileTable.GetInt(KeyStoreBoughtEnerjules, 0);
			
				// Load Ads settings
				vAdsAllowed = mProfileTable.GetBool (KeyAds, true);
			
				// note: Post store can change these settings.

				if (FREEMIUM_MODE && AllowedToShowAds)
				{
						if (mAdsManager == null)
						{
							    // object should be inactive by default when loading.
								GameObject pfObj = Resources.Load("Prefab/Misc/PFAdsManager") as GameObject;
								GameObject go = Instantiate(pfObj) as GameObject;
								mAdsManager = go.GetComponent<NAdManager>();
						}

						// set active if inactive
						if (mAdsManager.gameObject.activeSelf == false)
						{
								mAdsManager.gameObject.SetActive(true);
						}
							
						mAdsManager.InitializeAdNetworks();
				}
				else
				{
						if (mAdsManager != null)
						{
								mAdsManager.gameObject.SetActive(false);
						}
				}

				// Load Player Profile Manager
				mPlayerProfileManager.Load();
				
				// For testing
				if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
				{
						// Automatically create a single profile for testing if no player profiles exist
			                mPlayerProfileManager.EditorCreateFirstProfile();
				}

				// Tie the loaded profile to a player already signed in, else start signing in: the
				// answer ties it then.
				if (mSocial.UserAuthenticated)
				{
					SocialUserAuthenticationCallback();
				}
				else
				{
					mSocial.AuthenticateLocalPlayer();
				}

				// Setup Store Kit if not already done
				if (mStoreKit == null)
				{
									// For now, use android, it is the only implemented store kit.
									mStoreKit = new NStoreKitAndroid();
									mStoreKit.Initialize();
				}
		}

		// Save entire profile to disk.
		// In general, you want to do this whenever:
		// 1. A app profile related value is updated
		// 2. Once we get to the main menu (low fidelity save point )(true)
		// 3. Go to sleep (so value isn't lost, but no need for lag reduction)(true)
		// 5. End of level. (Basically (1))(true)
		public void SaveAll(bool bSavePlayerProfile)
		{
				// save time stamp.
				long currentSecondsSinceEpoch = GetSecondsSinceEpoch();
				mProfileTable.SetString(KeyTimeStamp, currentSecondsSinceEpoch.ToString());
			
				mProfileTable.SetString (KeyAppProfileVersion, vAppProfileVersion);
				
				// Write Out Audio Settings
				mProfileTable.SetFloat (KeyMusicVolume, vMusicVolume);
				mProfileTable.SetFloat (KeySoundVolume, vSoundVolume);

				// Write Out Input Settings
				int extractInputType = GetIntFromInputType(vInputType);
				mProfileTable.SetInt (KeyInputType, extractInputType);
				mProfileTable.SetFloat (KeyInputTiltCalibrateX, vInputTiltCalibrateX);
				mProfileTable.SetFloat (KeyInputTiltCalibrateY, vInputTiltCalibrateY);
				mProfileTable.SetFloat (KeyInputTiltCalibrateZ, vInputTiltCalibrateZ);
				mProfileTable.SetFloat (KeyInputTouchSensitivity, vInputTouchSensitivity);
				mProfileTable.SetFloat (KeyInputTiltSensitivity, vInputTiltSensitivity);
				
				// Write Out Graphics Settings
				mProfileTable.SetBool (KeyHQGraphics, vHQGraphics);
				
				// write out misc stats
				mProfileTable.SetInt (KeyStoreBoughtEnerjules, vStoreBoughtEnerjules);
			
				// Write out Ads
				mProfileTable.SetBool (KeyAds, vAdsAllowed);		

				// Call N Player Profile Manager, to update and serialize profile
				if (bSavePlayerProfile)
				{
					mPlayerProfileManager.Save();				
				}
				
				// Serialize Profile Table and Apply to PlayerPrefs for serialization to disk
				string appProfileSerial = mProfileTable.Serialize();
				SaveKeyValueString(KeyAppProfile, appProfileSerial);
		}

		// Reset all data for debug purposes.
		public void ResetAll()
		{
				if (mSocial != null)
				{
						mSocial.ResetAll();
				}
				
				// Player profile manager
				if (mPlayerProfileManager != null)
				{
						// The active player profile is deleted before the manager is replaced, so
						// its saved data does not outlive the reset.
						mPlayerProfileManager.DeleteActivePlayerProfile();
						mPlayerProfileManager = null;
				}

				// create new profile table
				mProfileTable = new NProfileTable();

				// make sure to flush all saved key value settings
				SaveKeyValueString (KeyAppProfile, string.Empty);

				//Create new PlayerProfileManager
				mPlayerProfileManager = new NPlayerProfileManager();

				// make sure to load any new data.
				mLoadedAll = false;
				LoadAll();

		}
		#endregion

		#region static keypair storage methods

		public static int LoadKeyValueInt(string key, int defaultValue)
		{
			return PlayerPrefs.GetInt(key, defaultValue); 
		}
		
		public static void SaveKeyValueInt(string key, int value)
		{
			PlayerPrefs.SetInt(key, value);
		}

		public static string LoadKeyValueString(string key, string defaultValue)
		{
			return PlayerPrefs.GetString(key, defaultValue); 
		}
		
		public static void SaveKeyValueString(string key, string value)
		{
			PlayerPrefs.SetString(key, value);
		}

		public static float LoadKeyValueFloat(string key, float defaultValue)
		{
			return PlayerPrefs.GetFloat(key, defaultValue); 
		}
		
		public static void SaveKeyValueFloat(string key, float value)
		{
			PlayerPrefs.SetFloat(key, value);
		}
		#endregion

		#region property accessors

		// Use RO parameters, because changes to these values will require
		// accessors which supply proper loading and saving. Thus, this design
		// intentionally separates the public interface.
		// However, the only reason why we need the RW versions is for debug purposes
		// so we can reload / save.

		// profile version
		public string AppProfileVersion
		{
			get{
				return vAppProfileVersion;
			}
		}
		
		// audio settings

		public float MusicVolume
		{
			get{
				return vMusicVolume; 
			}
			set{
				vMusicVolume = value; 
				mProfileTable.SetFloat (KeyMusicVolume, vMusicVolume);
			}
		}

		public float SoundVolume
		{
			get{ 	
				return vSoundVolume; 
			}
			set{
				vSoundVolume = value; 
				mProfileTable.SetFloat (KeySoundVolume, vSoundVolume);
			}
		}
		
		public STEERING_INPUT_TYPE InputType
		{
			get{ 
				return vInputType;
			}
			set{
				vInputType = value;
					
				int extractType = GetIntFromInputType(vInputType);
				mProfileTable.SetInt (KeyInputType, extractType);
			}
		}

		public float InputTiltCalibrateX
		{
			get{ 
				return vInputTiltCalibrateX;
			}
			set{
				vInputTiltCalibrateX = value;
					mProfileTable.SetFloat (KeyInputTiltCalibrateX, vInputTiltCalibrateX);
			}
		}

		public float InputTiltCalibrateY
		{
			get{ 
				return vInputTiltCalibrateY;
			}
			set{
				vInputTiltCalibrateY = value;
					mProfileTable.SetFloat (KeyInputTiltCalibrateY, vInputTiltCalibrateY);
			}
		}

		public float InputTiltCalibrateZ
		{
			get{ 				
				return vInputTiltCalibrateZ;
			}
			set{
				vInputTiltCalibrateZ = value;
					mProfileTable.SetFloat (KeyInputTiltCalibrateZ, vInputTiltCalibrateZ);
			}
		}

		public float InputTouchSensitivity
		{
			get{ 
				return vInputTouchSensitivity;
			}
			set{
				vInputTouchSensitivity = value;
					mProfileTable.SetFloat (KeyInputTouchSensitivity, vInputTouchSensitivity);
			}
		}

		public float InputTiltSensitivity
		{
			get{ 
				return vInputTiltSensitivity;
			}
			set{
				vInputTiltSensitivity = value;
					mProfileTable.SetFloat (KeyInputTiltSensitivity, vInputTiltSensitivity);
			}
		}

		public bool HQGraphics
		{
			get{
				return vHQGraphics;
			}
			set{				
				vHQGraphics = value;

					mProfileTable.SetBool (KeyHQGraphics, vHQGraphics);
				
				Application.targetFrameRate = (vHQGraphics) ? 60 : 30;
			}
		}
		
		public int StoreBoughtEnerjules
		{
			get{ return vStoreBoughtEnerjules; }
			set{ 
					vStoreBoughtEnerjules = value; 
					mProfileTable.SetInt (KeyStoreBoughtEnerjules, vStoreBoughtEnerjules);
				}
		}

		// player profile

		// use ref to player profile without searching too much
		public NPlayerProfile ActivePlayerProfile
		{
			get { return mPlayerProfileManager.ActivePlayerProfile; }
		}

		// get the STAGE profile for the current stage (WITHOUT difficulty)
		public NStageProfile GetCurrentStageProfile()
		{
			return NStageProfile.GetStageProfile(mCurrentStageIndex);
		}
		#endregion
		
		#region more cool functions to edit properties with a domino effect.

		public bool AllowedToShowAds
		{
			get{
				// The saved preference alone cannot enable ads. The platform must also have ads
				// enabled.
				return (vAdsAllowed && Platform.AdsEnabled);
			}
			set{
				vAdsAllowed = value;
				// Turning ads off deactivates the manager at once. Turning them on does not
				// reactivate it, which only LoadAll or resume does.
				if (!vAdsAllowed && mAdsManager != null) {
	 					mAdsManager.gameObject.SetActive(false);
				}
			}
		}

		public NStageProfile.NStageIndex CurrentStageIndex
		{
			get{
				return mCurrentStageIndex;
			}
		}

		public int CurrentStageDifficulty
		{
			get{
				return mCurrentStageDifficulty;
			}
		}

		public string NextStageName
		{
			get{ return mNextStageName; }
		}

		public int NextStageDifficulty
		{
			get { return mNextStageDifficulty; }
		}

		// name usually begins with level_ 
		// the callback set up in the levelload manager.
		// The arguments are not validated here, and the EulaMenu uses this
		public void SetNextStageNameDifficulty(NStageProfile.NStageIndex stageIndex, int difficulty)
		{
				mNextStageName = NStageProfile.TranslateStageIndexToName(stageIndex);
				mNextStageDifficulty = difficulty;

				// A null name means the index had no stage name. Difficulty 0 is the value meaning
				// no next stage is set.
				if (mNextStageName == null || mNextStageDifficulty == 0)
				{
						Debug.LogError("Invalid next stage info (name: " + mNextStageName + ", diff:" + mNextStageDifficulty + ")");
				}
		}

		// Please, only call this functions after ensuring valid nextstage setting
		// Must call SetNextStageNameDifficulty first!
		// Do not call this just to load the initial main menu scene!!!!!!!!!
		public void LoadNextStage()
		{
				Application.LoadLevel(LevelLoadManager.LoadingLevelScene);
		}

		// sets the next stage name
		// may be used to load a new stage (gameplay only, does update the mSaveGameProfile)
		public void LoadSavedGame(NSaveGameProfile saveGameProfile)
		{
				// The save is kept so the loading scene can restore it. Stage and difficulty are
				// taken from the save.
				mSaveGameProfile = saveGameProfile;

				SetNextStageNameDifficulty(mSaveGameProfile.StageIndex, mSaveGameProfile.Difficulty);
				Application.LoadLevel(LevelLoadManager.LoadingLevelScene);
		}

		/// <summary>
		/// Promotes the pending stage to current once a level has loaded, then clears the pending
		/// request so a stale one is never reused.
		/// </summary>
		public void LevelLoadCallbackToClearNextStageInfo()
		{
				// Set the current stage index and difficulty
				mCurrentStageIndex = NStageProfile.TranslateStageNameToIndex(mNextStageName);
				mCurrentStageDifficulty = mNextStageDifficulty;

				if (mCurrentStageIndex == NStageProfile.NStageIndex.NSTAGE_NONE)
				{
						Debug.LogError("Current stage index is NSTAGE_NONE for name: " + mNextStageName);
						// An unknown stage name falls back to the main menu rather than leaving
						// the index at none.
						mCurrentStageIndex = NStageProfile.NStageIndex.NSTAGE_MAINMENU;
				}
					
				// Valid difficulties are 1 through 3. Anything else, including the cleared value
				// 0, becomes 1.
				if (mCurrentStageDifficulty < 1 || mCurrentStageDifficulty > 3)
				{
					Debug.LogError("Invalid difficulty setting.");
					mCurrentStageDifficulty = 1;
				}

				// reset variables for loading next level...
				mNextStageName = null;
				mNextStageDifficulty = 0;
		}

		// uses mCurrentStageIndex
		// used in PlayerProfile::RecordSavedStage()
		// used in LevelLoader::LevelIsDeserter() to set stage values after complete status changed for stage.
		public string GetCurrentValidLevelName()
		{
				return NStageProfile.TranslateStageIndexToName(mCurrentStageIndex);
		}
		#endregion


		#region global static helpers
	
		public static long GetSecondsSinceEpoch()
		{
				// Uses local time, not UTC, against a UTC epoch. The count is therefore shifted by
				// the device's time zone offset.
				return (long)(System.DateTime.Now - mEpochTime).TotalSeconds;		
		}

		/// <summary>
		/// Adds and saturates at int.MaxValue on overflow, for example MaxValue - 1 plus 5 gives
		/// MaxValue. Negative overflow also maps to MaxValue.
		/// </summary>
		public static int SafeIncrementInt(int original, int increment)
		{
			try
			{
				original = checked(original + increment);
			}
			catch (System.OverflowException)
			{
				original = int.MaxValue;
			}

			return original;
		}

		public static int SafeDecrementInt(int original, int decrement)
		{
			// Floors at zero, for example 3 minus 5 gives 0. The subtraction itself is unchecked
			// and can wrap before the clamp.
			return Mathf.Clamp (original - decrement, 0, int.MaxValue);
		}
		#endregion

		#region some web methods

		// Uses the hello.php for all projects we use this on
		public IEnumerator WebHello()
		{ 
		    WWWForm postForm = new WWWForm();

			string time = GetSecondsSinceEpoch().ToString();

			string gen = Application.genuine.ToString ();

			// The hash covers the identifier, device model, OS, time, genuine flag and key in
			// exactly this order. The server must join them the same way.
			string hash = NEncrypt.Md5Sum (vUniqueIdentifier + SystemInfo.deviceModel + SystemInfo.operatingSystem + time + gen + APPKK);

			postForm.AddField ("ud", vUniqueIdentifier);
			postForm.AddField ("dm", SystemInfo.deviceModel);
			postForm.AddField ("os", SystemInfo.operatingSystem);
			postForm.AddField ("tm", time);
			postForm.AddField ("gn", gen);
			postForm.AddField ("hs", hash);
	
			WWW www = new WWW("http://www.hello-server.example/jam/scripts/jamhello.php", postForm);
	        
	        // Waits for the request to finish before checking its result.
	        yield return www;
	        
			if (www.error != null)
			{
				Debug.Log("Error saying hello: " + www.error);
			}
			else
			{
				// Save unique identifier
				PlayerPrefs.SetString(KeyAppUniqueIdentifier, vUniqueIdentifier);
			}
		}
		#endregion

		#region public interface methods

		// These methods are not members of other code paths because, 
		// this class is the only class which has continuous access to the active profile.

		// ONLY call from NMenuTitle.cs::UserSelectsdPlay when there is no active profile loaded.
        public void UserSelectsTitlePlay()
        {                        
			// called from NtitleMenu when player selects play.
			mTitleMenuUserAction = TitleMenuUserAction.TITLEMENU_PLAY;

			// is there valid profile loaded? => else create.
			NPlayerProfile activeProfile = mPlayerProfileManager.ActivePlayerProfile;
			// With no active profile, the pending action stays PLAY, so UserSelectsProfile comes
			// back here once a profile is chosen.
			if (activeProfile == null)
			{
					NPlayerProfileManager mgr = NAppProfile.GetInstance().PlayerProfileManager;
					mgr.LaunchProfileSelectMenu();					
			}
			else
			{
				// do nothing for this menu yet, later it could prompt something else.
				mTitleMenuUserAction = TitleMenuUserAction.TITLEMENU_NONE;
				NMenuManager.GetInstance().OpenMenu("NMenuPlay", true);		
			}
        }

		// Called from Title menu.
		public void UserSelectsTitleHangar()
		{
				// called from NtitleMenu when player selects hangar.
				mTitleMenuUserAction = TitleMenuUserAction.TITLEMENU_HANGAR;

				// is there valid profile loaded? => else create.
				NPlayerProfile activeProfile = mPlayerProfileManager.ActivePlayerProfile;
				// Same flow as Play, with HANGAR pending until a profile is selected. Both paths
				// open NMenuPlay.
				if (activeProfile == null)
				{
						NPlayerProfileManager mgr = NAppProfile.GetInstance().PlayerProfileManager;
						mgr.LaunchProfileSelectMenu();					
				}
				else
				{
						// do nothing for this menu yet, later it could prompt something else.
						mTitleMenuUserAction = TitleMenuUserAction.TITLEMENU_NONE;
						NMenuManager.GetInstance().OpenMenu("NMenuPlay", true);
				}
		}

		public void UserSelectsOptionsSwitchProfile()
		{
				// called from the options menu when player switches profile.
				mTitleMenuUserAction = TitleMenuUserAction.TITLEMENU_OPTIONS;
			
                NPlayerProfileManager mgr = NAppProfile.GetInstance().PlayerProfileManager;
                mgr.LaunchProfileSelectMenu();
		}

		// should be called from NMenuManager
		public void UserSelectsProfile()
		{
				if (mTitleMenuUserAction == TitleMenuUserAction.TITLEMENU_PLAY)
				{
						UserSelectsTitlePlay();
				}
				else if(mTitleMenuUserAction == TitleMenuUserAction.TITLEMENU_HANGAR)
				{
						UserSelectsTitleHangar();					
				}
				else if (mTitleMenuUserAction == TitleMenuUserAction.TITLEMENU_OPTIONS)
				{
						// clear action
						mTitleMenuUserAction = TitleMenuUserAction.TITLEMENU_NONE;
					
						// go back
						NMenuManager.GetInstance().OpenMenu("NMenuOptions", true);
				}
				else
				{
						// otherwise, just select the new profile, and return to the global setup hub.
	                    NMenuManager.GetInstance().OpenMenu("NMenuTitle", true);
				}
		}
		#endregion

		#region converters

		/// <summary>
		/// Only the dpad and tilt codes map to their types. Every other integer maps to touch, so
		/// this never throws on bad saved data.
		/// </summary>
		private STEERING_INPUT_TYPE GetInputTypeFromInt(int inputType)
		{
			if (inputType == (int)STEERING_INPUT_TYPE.INPUT_DPAD)
			{
				return STEERING_INPUT_TYPE.INPUT_DPAD;
			}
			else
			if (inputType == (int)STEERING_INPUT_TYPE.INPUT_TILT)
			{
				return STEERING_INPUT_TYPE.INPUT_TILT;
			}
			else
			{
				return STEERING_INPUT_TYPE.INPUT_TOUCH;
			}
		}

		private int GetIntFromInputType(STEERING_INPUT_TYPE inputType)
		{
				if (inputType == STEERING_INPUT_TYPE.INPUT_DPAD)
				{
					return (int)STEERING_INPUT_TYPE.INPUT_DPAD;
				}
				else
				if (inputType == STEERING_INPUT_TYPE.INPUT_TILT)
				{
					return (int)STEERING_INPUT_TYPE.INPUT_TILT;
				}
				else
				{
					return (int)STEERING_INPUT_TYPE.INPUT_TOUCH;
				}
		}

		// Enumerations
		private enum TitleMenuUserAction
		{
			TITLEMENU_NONE,
			TITLEMENU_PLAY,
			TITLEMENU_HANGAR,
			TITLEMENU_OPTIONS,
		};

		#endregion

}

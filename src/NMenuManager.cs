/*
 * Holds the menu root and the menu scene's shared services, and exposes itself through
 * GetInstance. Awake sets the instance and initializes the app profile, and Start finds the level
 * data and audio manager and initializes the registered managers. Update ticks those managers,
 * opens the root and the profile's first menu while the root is in its None state, then ticks the
 * open root. Other menus reach sounds, level data and root child menus through this class.
 */
using System.Collections.Generic;

using UnityEngine;

public class NMenuManager : MonoBehaviour
{
	#region Member Variables	
	public NMenu mMenuRoot;
	
	private AudioManager mAudioManager;
	
	private List<NManager> mManagers;
	
	private NLevelData mLevelData;
	
	public NAchievementPopup mAchievementPopup;
	
	/// <summary>
	/// Set in Awake and cleared on quit; GetInstance returns null before Awake runs and after quit.
	/// </summary>
	private static NMenuManager ThisInstance = null;
	#endregion
	
	#region NCapabilities
	public static NMenuManager GetInstance()
	{
		return ThisInstance;
	}
	#endregion
	
	#region Properties
	public AudioManager NAudioManager
	{
		get
		{
			return mAudioManager;
		}
	}
	
	public NLevelData LevelData
	{
		get
		{
			return mLevelData;
		}
	}
	#endregion
	
	#region Methods
    void Awake () 
	{
        ThisInstance = this;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		NAppProfile.InitializeNAppProfile(true);
	}
	
	void OnApplicationQuit()
	{
		ThisInstance = null;
	}
	
	void Start ()
	{
		mManagers = new List<NManager>();
		GameObject managerObj;
		
		managerObj = GameObject.Find("LevelData");
		if (managerObj != null)
		{
			mLevelData = managerObj.GetComponent<NLevelData>();
		}
		if (mLevelData == null)
		{
			Debug.LogError("LevelData not found in level");
		}

		managerObj = GameObject.Find("PFAudioManager");
		if (managerObj != null)
		{
			mAudioManager = managerObj.GetComponent<AudioManager>();
			if (mAudioManager != null)
			{
				mManagers.Add(mAudioManager);
			}
		}
		
		// Only the audio manager is registered, and only when it is found.
		int count = mManagers.Count;
		for (int i = 0; i < count; ++i)
		{
			mManagers[i].NInitialize();
		}
		
		
		if (mMenuRoot != null)
		{
			mMenuRoot.ForceCloseAllChildMenus();
		}
		
		// Show the Achievement popup list
		mAchievementPopup.OpenIt();
	}
	
	void OnDestroy()
	{
		int count = mManagers.Count;
		for (int i = 0; i < count; ++i)
		{
			mManagers[i].NShutdown();
		}
		
		mManagers = null;
	}
	
	void Update()
	{
		int count = mManagers.Count;
		for (int i = 0; i < count; ++i)
		{
			mManagers[i].NTick();
		}
		
		if (mMenuRoot != null)
		{
			// Runs while the root is in its None state: it opens the root and the profile's first
			// child menu, and may show an ad unless that menu is NMenuTitle.
			if (mMenuRoot.IsMenuNone)
			{
				mMenuRoot.NOpen();

				NAppProfile profile = NAppProfile.GetInstance();
				string firstMenuName = profile.mMainMenuFirstMenuName;
				mMenuRoot.OpenChildMenu(profile.mMainMenuFirstMenuName, true);

				if (profile.AllowedToShowAds && profile.mAdsManager != null && profile.mAdsManager.ShouldShowAd() && firstMenuName != "NMenuTitle") {
					profile.mAdsManager.ShowAd();
				}
			}
			
			if (mMenuRoot.IsMenuClosed == false)
			{
				mMenuRoot.Tick();
			}
		}
		
		if (Application.platform == RuntimePlatform.Android)
		{ 
			// On Android, Escape quits when the title menu is open or opening; otherwise it plays
			// the confirm sound and returns to the title menu.
			if (Input.GetKeyDown(KeyCode.Escape))
			{	
				NMenu titleMenu = GetRootChildMenu("NMenuTitle");
				if (titleMenu != null)
				{
					// Exit the game if the title is open or opening
					if (titleMenu.IsMenuOpened || titleMenu.IsMenuOpening)
					{
						Application.Quit();
						return;
					}
				}
				
				NMenuManager.GetInstance().PlayMenuButtonConfirm();
				NMenuManager.GetInstance().OpenMenu("NMenuTitle", true);
			}
		}
	}
	
	public void OpenMenu(string name, bool bCloseActive)
	{
		// Ignored unless the root menu is fully opened.
		if (mMenuRoot != null && mMenuRoot.IsMenuOpened)
		{
			mMenuRoot.OpenChildMenu(name, bCloseActive);
		}
	}
	
	public void CloseMenu(string name)
	{
		if (mMenuRoot != null && mMenuRoot.IsMenuOpened)
		{
			mMenuRoot.CloseChildMenu(name);
		}
	}
	
	public NMenu GetRootChildMenu(string name)
	{
		if (mMenuRoot != null)
		{
			return mMenuRoot.GetChildMenu(name);
		}
		
		return null;
	}

	public void LaunchStage(NStageProfile.NStageIndex stageIndex,int difficulty)
	{
		Debug.Log("NMenuManager::LaunchStage SAVING PROFILE");

		// All profile data is saved before the next stage and difficulty are set and loaded.
		NAppProfile.GetInstance().SaveAll(true);
		NAppProfile.GetInstance().SetNextStageNameDifficulty(stageIndex, difficulty);

		NAppProfile.GetInstance().LoadNextStage();
	}
	
	public void PlayMenuButtonConfirm()
	{
		if (mAudioManager != null)
		{
			mAudioManager.PlayMenuButtonConfirm();
		}
	}
	
	public void PlayMenuButtonCancel()
	{
		if (mAudioManager != null)
		{
			mAudioManager.PlayMenuButtonCancel();
		}
	}
	
	public void ShowAchievementPopup(NAchievementsProfile.NAchievement achievement)
	{
		mAchievementPopup.AddPendingAchievement(achievement);
	}
	#endregion
}

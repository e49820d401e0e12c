/*
 * Runs a loading screen that loads the next stage additively and then hands control to the game.
 * Start fills the tip list, then DoLoad takes the stage name from the profile and starts an async
 * additive load. Update then steps through a state machine: loading with a progress bar, waiting
 * for a tap, fading the background out, and finally destroying the loading UI root. A load of the
 * main menu skips the tap and the fade, and tears the UI down as soon as the load finishes. Other
 * code reaches the live screen through ThisInstance, which Awake sets and OnDestroy clears.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelLoadManager : MonoBehaviour {

	public static LevelLoadManager ThisInstance;
	
	public UISlider mProgressSlider;
	public GameObject mUIRoot;
	public static string LoadingLevelScene = "P9_LoadingScreen";
	
	public UILabel mStatusLabel;
	public UILabel mTipLabel;
	public UISlicedSprite mBG;
	public Transform mLoadingTransform;
	
	public GameObject mTutorial;
	
	public TweenColor mLoadingTweenColor;
	
	/// <summary>
	/// Length of the background fade in seconds; mFadeCountdown runs from this value down to zero
	/// after the tap.
	/// </summary>
	public float mFadeTime;
	
	private float mFadeCountdown;
	
	private string mLevelName;
	
	private float mLoadingProgress;
	
	private AsyncOperation mAsyncOperation;
	
	private LoadingState mState;
	
	private bool mIsLoadingToMainMenu;
	
	private List<string> mTips;
	
	/// <summary>
	/// DoLoad sets STATE_ERROR when the profile gives no stage name. Update has no branch for it or
	/// for STATE_NONE, so the screen stays as it is.
	/// </summary>
	private enum LoadingState
	{
		
		STATE_NONE = 0,
		
		STATE_LOADING,
		
		STATE_WAITINGFORUSER,
		
		STATE_USERREADY,
		
		STATE_PLAYING,
		
		STATE_ERROR
	}

	public static LevelLoadManager GetInstance()
	{   
		return ThisInstance;
	}
		
	public string LevelName
	{
		get{ return mLevelName; }
	}
	
	public float LoadingProgress
	{
		get{ return mLoadingProgress; }
	}
	
	private void Awake ()
	{
		ThisInstance = this;
	}
	
	// Use this for initialization
	private void Start () 
	{
		mState = LoadingState.STATE_NONE;
		
		// The background starts fully opaque so the fade in STATE_USERREADY can run its alpha from
		// 1 down to 0.
		Color newColor = mBG.color;
		newColor.a = 1.0f;
		mBG.color = newColor;
		
		mFadeCountdown = mFadeTime;
		
		NGUITools.SetActive(mTutorial, false);
		
		mLoadingTweenColor.enabled = false;
		
		// Tips must be filled before DoLoad, because DoLoad may call SetRandomTip.
		SetupTips();
		
		DoLoad();
	}
	
	private void OnDestroy()
	{
		// The static is cleared only if it still points at this object, so destroying an older
		// instance doesn't wipe a newer one.
		if(ThisInstance == this)
		{
		    ThisInstance = null;
		}
	}
	
	// Update is called once per frame
	private void Update () 
	{
		GameDirector gameDirector = GameDirector.GetInstance();
		
		// Loading status
		if(mState == LoadingState.STATE_LOADING)
		{
			if(mAsyncOperation != null)
			{
    			mProgressSlider.sliderValue = mAsyncOperation.progress;
				if( mAsyncOperation.isDone )
				{
					// Main menu loads go straight to STATE_PLAYING and drop the loading UI, with
					// no tap prompt and no fade.
					if(mIsLoadingToMainMenu)
					{
						mState = LoadingState.STATE_PLAYING;
						
						Destroy(mUIRoot);
					}
					else
					{
						// For stages, a finished scene load isn't enough: this state holds,
						// rechecked every frame, until the GameDirector reports its own load
						// complete.
						if( gameDirector.IsLoadCompleted() )
						{
							NAppProfile appProfile = NAppProfile.GetInstance();
				
							// The ad needs freemium mode, a live profile, permission and the ad
							// manager's own interval check; showing one resets the profile's
							// restart counter.
							if(NAppProfile.FREEMIUM_MODE &&
							   appProfile != null &&
							   appProfile.AllowedToShowAds &&
							   appProfile.mAdsManager != null &&
							   appProfile.mAdsManager.ShouldShowAd())
							{
								appProfile.mNumRestartLevels = 0;
								appProfile.mAdsManager.ShowAd();
							}
							
							gameDirector.DoPostLoadSetup();
							
							mAsyncOperation = null;
							
							mStatusLabel.text = "Tap to start";
							
							mState = LoadingState.STATE_WAITINGFORUSER;
							
							mLoadingTweenColor.enabled = true;
						}
					}
				}
			}
		}
		// Waiting for User
		else if(mState == LoadingState.STATE_WAITINGFORUSER)
		{
			// Any touch, left click or key press counts as the tap.
			if(Input.touchCount > 0 || Input.GetMouseButtonDown(0) || Input.anyKeyDown)
			{
				mState = LoadingState.STATE_USERREADY;
				
				NGUITools.SetActive(mStatusLabel.gameObject, false);	
				NGUITools.SetActive(mTipLabel.gameObject, false);	
				NGUITools.SetActive(mProgressSlider.gameObject, false);	
				
				gameDirector.StartIntro();
			}
		}
		// Fade Out Loading Screen
		else if(mState == LoadingState.STATE_USERREADY)
		{
			mFadeCountdown -= Time.deltaTime;
			
			Color newColor = mBG.color;
			// Alpha is the fraction of the fade still to run. With mFadeTime 2, 0.5 s after the
			// tap the countdown is 1.5 and alpha is 0.75.
			newColor.a = mFadeCountdown / mFadeTime;
			mBG.color = newColor;
			
			// Finish Fade Out
			if(mFadeCountdown <= 0)
			{
				// StartGame runs only after the fade has finished; StartIntro was already called
				// at the tap.
				mState = LoadingState.STATE_PLAYING;
				
				gameDirector.StartGame();
				
				Destroy(mUIRoot);
			}
				
		}
		else if(mState == LoadingState.STATE_PLAYING)
		{
			//we should have already been destroyed
			Debug.LogError("This should be destroyed by now");
		}
	}
	
	// Called when GameObject is created, start loading
	public void DoLoad()
	{
		NAppProfile appProfile = NAppProfile.GetInstance();
		mLevelName = appProfile.NextStageName;
		
		// An empty name from the profile aborts the load and leaves the screen in STATE_ERROR.
		if(mLevelName == string.Empty)
		{
			Debug.LogError("Unable to get loading level from profile");
			mState = LoadingState.STATE_ERROR;
			return;
		}
		
		mIsLoadingToMainMenu = mLevelName == "P9_NMenu";
		
		mLoadingProgress = 0.0f;
		mState = LoadingState.STATE_LOADING;	
		
		mStatusLabel.text = "Loading";
		
		mProgressSlider.sliderValue = mLoadingProgress;
		
		// Layout per destination: the main menu shows neither tips nor tutorial; P9_Stage1 shows
		// the tutorial and moves the loading widgets 125 units down; any other stage shows a
		// random tip.
		if( mIsLoadingToMainMenu )
		{
			NGUITools.SetActive(mTipLabel.gameObject, false);
			NGUITools.SetActive(mTutorial, false);
			
			mLoadingTransform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		}
		else if( mLevelName == "P9_Stage1" )
		{
			NGUITools.SetActive(mTipLabel.gameObject, false);
			NGUITools.SetActive(mTutorial, true);
			mLoadingTransform.localPosition = new Vector3(0.0f, -125.0f, 0.0f);
		}
		else
		{
			NGUITools.SetActive(mTutorial, false);
			mLoadingTransform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			
			SetRandomTip();
			NGUITools.SetActive(mTipLabel.gameObject, true);
		}
		
		// The profile's next-stage info is cleared only after mLevelName holds its own copy, just
		// before the load starts.
		NAppProfile.GetInstance().LevelLoadCallbackToClearNextStageInfo();
		
		// Loading additively keeps this loading scene alive alongside the new stage until mUIRoot
		// is destroyed.
		mAsyncOperation = Application.LoadLevelAdditiveAsync(mLevelName);
	}
	
	private void SetupTips()
	{
		mTips = new List<string>();
		
		if(NAppProfile.GetInstance() != null)
		{
			NLocalize localize = NAppProfile.GetInstance().Localize;
			
			mTips.Add(localize.GetText("tip1"));   
			mTips.Add(localize.GetText("tip2"));   
			mTips.Add(localize.GetText("tip3"));   
			mTips.Add(localize.GetText("tip4")); 
			
			mTips.Add(localize.GetText("tip5"));   
			mTips.Add(localize.GetText("tip6"));   
			mTips.Add(localize.GetText("tip7"));   
			mTips.Add(localize.GetText("tip8")); 
			
			mTips.Add(localize.GetText("tip9"));   
			mTips.Add(localize.GetText("tip10"));   
		}
	}
	
	private void SetRandomTip()
	{
		// mTips is empty when no profile existed during SetupTips; the label then keeps its
		// current text.
		if(mTips.Count == 0)
			return;
		
		int randStart = 0;
		int randEnd = 7;

		//Hack - fortress levels
		if(mLevelName == "P9_Stage4")
		{
			randStart = 8;		
			randEnd = 9;
		}
		
		// Random.Range with ints excludes its upper bound, hence randEnd + 1. Normal stages pick
		// indices 0-7 (tip1-tip8); P9_Stage4 picks 8-9 (tip9, tip10).
		mTipLabel.text = mTips[Random.Range(randStart, randEnd + 1)];
	}
}

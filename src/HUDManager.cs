/*
 * Runs the in-game HUD: it listens for game-state broadcasts on Messenger, keeps its own current
 * and previous state, and shows, hides or fades HUD widgets every tick. Gameplay code calls
 * setters that store each panel's requested visibility in a flag even while the HUD is hidden. A
 * hide request takes effect at once, but a show request only activates objects while mHUDVisible
 * is true. ShowStartingHUD later replays the stored flags, which is how the HUD comes back after a
 * pause. NInitialize must run before use, because it finds the UI camera, fills the reticule pool
 * and creates the warning audio source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles all operations of the HUD (Score, Status, PlayerHP, Objects)
/// </summary>
public class HUDManager : NManager
{
	/// <summary>
	/// Sets the length of both armor arrays and the largest value SetArmor accepts; a larger
	/// armorVal or armorMax is logged as an error and ignored.
	/// </summary>
	private const int MAX_ARMOR = 6;
	
	/// <summary>
	/// True from ShowStartingHUD until HideHUDForPause or HideAllHUD; the setters check it to
	/// decide whether a show request may activate objects now or is only recorded.
	/// </summary>
	private bool mHUDVisible = false;
	public string mReticulePrefab = null;
	public int mNumPoolReticules = 20;
	/// <summary>
	/// Holds the last score written to the label, so UpdateScore touches the label only when the
	/// value changes.
	/// </summary>
	private int mInternalScore = 0;
	
	//current and previous state of the game.
	private GameDirector.GAMESTATE mState = GameDirector.GAMESTATE.GS_NONE;
	/// <summary>
	/// Holds the state before the latest transition; OnLevelUnpaused swaps it back into mState.
	/// </summary>
	private GameDirector.GAMESTATE mPrevState = GameDirector.GAMESTATE.GS_NONE;
	
	public UIRoot mUIRoot = null;
	
	public UILabel mUILabelScore = null;
	public GameObject mUIPauseButton = null;
	public GameObject mUIEJIcon = null;
	public UILabel mUILabelCredits = null;
	public UILabel mUILabelFPS = null;
	
	public UILabel mUILabelShield = null;
	
	public GameObject mBossHPPanel = null;
	public NUISliderAnimate mUISliderBossHP = null;
	public UILabel mBossHPLabel = null;
	
	public GameObject mSliderParent = null;
	public NUISliderAnimate mUISliderShield = null;
	public UILabel mUILabelArmor = null;
	public GameObject mArmorParent = null;
	
	public GameObject mMultiplierGO = null;
	public UILabel mUILabelPointsMultiplier = null;
	
	public HUDTouchTarget mHUDTouchTarget = null;
	public DPadLogic mDPad = null;
	public ButtonInputLogic mButtonInput = null;
	
	[System.Serializable]
	public class HUDWeaponInfo
	{
		public GameObject mGameObject;
		public UISprite mIconSprite;
		public bool mVisible;
	}

	/// <summary>
	/// Three slots, indexed 0 to 2 by SetWeaponSprite and SetWeaponVisibility; mVisible is kept so
	/// ShowStartingHUD can restore each slot.
	/// </summary>
	public HUDWeaponInfo[] mWeaponInfos = new HUDWeaponInfo[3];
	
	public GameObject mUIShockwaveButton = null;
	public UILabel mUILabelShockwave = null;
	
	/// <summary>
	/// Found in NInitialize from the touch target's layer, and stays null when there is no touch
	/// target; UpdateTouchTarget and GetWorldPosFromUIPos project through it.
	/// </summary>
	private Camera mUICam= null;
	public Camera UICam 
	{ 
		get { return mUICam; } 
	}
	
	private Camera mGameCam = null;
	
	public CinematicIntro mCinematicIntro = null;
	
	/// <summary>
	/// SetArmor colors every active block with mArmorColors[armorVal-1], so all visible blocks
	/// share the color chosen by the current count.
	/// </summary>
	public UISprite[] mArmorBlocks = new UISprite[MAX_ARMOR];
	public UnityEngine.Color[] mArmorColors = new UnityEngine.Color[MAX_ARMOR];

	/// <summary>
	/// These flags keep the last requested visibility of the shield slider, armor blocks and boss
	/// panel, so ShowStartingHUD can replay it after the HUD was hidden.
	/// </summary>
	private bool mShieldVisible = false;
	private bool mArmorVisible = false;
	private bool mPrimaryFireVisible = false;
	private bool mBossPanelVisible = false;
	private bool mEJVisible = false;
	
	
	public NMenu mMenuRoot = null;
	
	public NAchievementPopup mAchievementPopup = null;

	public UISprite mWarningSprite = null;
	/// <summary>
	/// While true, NTick counts mWarningFlashCountdown down and uses its fractional part as the
	/// sprite alpha; mWarningSound is created once in NInitialize and reused.
	/// </summary>
	public bool mWarningOn = false;
	public float mWarningFlashCountdown = 0.0f;
	AudioSource mWarningSound = null;

	public GameObject mReticulePanel;

	public string mTargetReticulePrefab = null;
	
	
	public UILabel mCheckpointLabel = null;
	/// <summary>
	/// Set to 4 seconds by ShowCheckpoint(true); NTick fades the label in during the first 2
	/// seconds and out during the last 2.
	/// </summary>
	public float mCheckpointCountdown = 0.0f;
	
	//-------------------------------------------------------------------------
	//STANDARD FUNCTIONS
	//-------------------------------------------------------------------------
	
	void Awake()
	{
		//Subscribe to state changes.
		Messenger.AddListener("Start Intro Wait", OnStartIntroWait);
		// Unpause is registered through the float-typed Messenger, so it must also be removed
		// through Messenger<float> in OnDestroy.
		Messenger.AddListener("Start Intro Play", OnStartIntroPlay);
		Messenger.AddListener("Start Level", OnLevelStarted);
		Messenger.AddListener("Pause Level", OnLevelPaused);
		Messenger<float>.AddListener("Unpause Level", OnLevelUnpaused);
		Messenger.AddListener("Level Ended", OnLevelEnded);	
		
		// The intro object is switched on here, and only HideHUDForPause or HideAllHUD switch it
		// off again.
		NGUITools.SetActive(mCinematicIntro.gameObject, true);
	}
	
	void OnDestroy()
	{
		// Each handler added in Awake is removed here with the same delegate and signature, so a
		// destroyed HUD gets no more broadcasts.
		Messenger.RemoveListener("Start Intro Wait", OnStartIntroWait);
		Messenger.RemoveListener("Start Intro Play", OnStartIntroPlay);
		Messenger.RemoveListener("Start Level", OnLevelStarted);
		Messenger.RemoveListener("Pause Level", OnLevelPaused);
		Messenger<float>.RemoveListener("Unpause Level", OnLevelUnpaused);
		Messenger.RemoveListener("Level Ended", OnLevelEnded);
	}
	
	/// <summary>
	/// Safe to repeat in the sense that the pool is filled only when no pool exists for the prefab
	/// yet, and the warning source is added only while null; the warning clip is reassigned on
	/// every call.
	/// </summary>
	public override void NInitialize()
	{
		base.NInitialize();
		
		mState = GameDirector.GAMESTATE.GS_NONE;
		mPrevState = GameDirector.GAMESTATE.GS_NONE;
		
		if(!NPool.GetInstance().HasPoolObject(mReticulePrefab))
		{
			NPool.GetInstance().PreInstantiate(mReticulePrefab, mNumPoolReticules);	
		}
		
		if(mHUDTouchTarget)
		{
			mUICam = NGUITools.FindCameraForLayer(mHUDTouchTarget.CachedGameObject.layer);
			
			mHUDTouchTarget.Init();
		}
		
		mInternalScore = 0;
		
		// EJ visibility returns to true on every initialization, whatever SetEJVisible last set.
		mEJVisible = true;
		
		mCheckpointCountdown = 0.0f;
		
		mWarningOn = false;
		AudioManager audioMgr = GameDirector.GetInstance().NAudioManager;
		if(mWarningSound == null)
		{
			mWarningSound = audioMgr.AddSoundSource(gameObject);
		}
		
		mWarningSound.clip = audioMgr.mSoundWarning;
	}
	
	/// <summary>
	/// Returns early when already visible, so repeat calls are harmless. Only campaign and survival
	/// modes replay the stored weapon, shield, armor, boss, multiplier, shockwave and warning
	/// flags; other modes just get the pause button and the checkpoint label. Menus are
	/// force-closed and the achievement popup is opened in every mode.
	/// </summary>
	public void ShowStartingHUD()
	{
		//already handled.
		if(mHUDVisible)
		{
			return;
		}
		
		mHUDVisible = true;
		
		NGUITools.SetActive(mUIPauseButton, true);
		NGUITools.SetActive(mUILabelFPS.gameObject, false);
		// The label comes back only while its countdown still runs; for example, unpausing with
		// 1.5 s left shows it, and it fades out from there.
		NGUITools.SetActive(mCheckpointLabel.gameObject, mCheckpointCountdown > 0.0f);
		
		NStageProfile.NStageMode gmode = GameDirector.GetInstance().mGameInstance.StageMode;
		if(gmode == NStageProfile.NStageMode.NSTAGE_MODE_CAMPAIGN ||
			gmode == NStageProfile.NStageMode.NSTAGE_MODE_SURVIVAL)
		{
			NGUITools.SetActive(mUILabelScore.gameObject, true);
			
			NGUITools.SetActive(mReticulePanel.gameObject, true);
			Reticule[] reticules = mReticulePanel.GetComponentsInChildren<Reticule>();
			if(reticules != null && reticules.Length > 0)
			{
				int numChildren = reticules.Length;
				for(int ichild=0;ichild<numChildren;ichild++)
				{
					// A pooled reticule whose IsDestroyed flag is set stays inactive; every other
					// reticule is reactivated.
					NGUITools.SetActive(reticules[ichild].gameObject, !reticules[ichild].IsDestroyed);
				}
			}
			
			NGUITools.SetActive(mWeaponInfos[0].mGameObject, mWeaponInfos[0].mVisible);
			NGUITools.SetActive(mWeaponInfos[1].mGameObject, mWeaponInfos[1].mVisible);
			NGUITools.SetActive(mWeaponInfos[2].mGameObject, mWeaponInfos[2].mVisible);
			
			NGUITools.SetActive(mUIEJIcon, mEJVisible);
			NGUITools.SetActive(mUILabelCredits.gameObject, mEJVisible);
			
			NGUITools.SetActive(mSliderParent, mShieldVisible);
			NGUITools.SetActive(mArmorParent, mArmorVisible);
			NGUITools.SetActive(mBossHPPanel, mBossPanelVisible);
			NGUITools.SetActive(mUISliderBossHP.gameObject, mBossPanelVisible);
			NGUITools.SetActive(mBossHPLabel.gameObject, mBossPanelVisible);
			
			NGUITools.SetActive(mMultiplierGO, mPointsMultiplierVisible);
			NGUITools.SetActive(mUIShockwaveButton, mShockwaveVisibile);
			
			NGUITools.SetActive(mWarningSprite.cachedTransform.parent.gameObject, mWarningOn);
			
			// Re-reads Credits from the game instance, so the label matches the current value
			// after a pause.
			UpdatePlayerCredits(GameDirector.GetInstance().mGameInstance.Credits);
			
			// The EJ icon and credits label are put back at these fixed local positions each time
			// the HUD is shown.
			mUIEJIcon.transform.localPosition = new Vector3(3.5f, -72.0f, 0.0f);
			mUILabelCredits.transform.localPosition = new Vector3(7, -70.25f, 0.0f);
		}
		
		if(mMenuRoot != null)
		{
			mMenuRoot.ForceCloseAllChildMenus();
		}
		
		mAchievementPopup.OpenIt();
	}
	
	/// <summary>
	/// Clears mHUDVisible and deactivates widgets, but leaves every stored visibility flag
	/// unchanged, so a later ShowStartingHUD restores exactly what was shown. Unlike HideAllHUD, it
	/// leaves the menu tree as it is.
	/// </summary>
	public void HideHUDForPause()
	{
		mHUDVisible = false;
		
		NGUITools.SetActive(mUILabelScore.gameObject, false);
		NGUITools.SetActive(mCheckpointLabel.gameObject, false);
		
		NGUITools.SetActive(mWeaponInfos[0].mGameObject, false);
		NGUITools.SetActive(mWeaponInfos[1].mGameObject, false);
		NGUITools.SetActive(mWeaponInfos[2].mGameObject, false);
		
		NGUITools.SetActive(mUIPauseButton, false);
		NGUITools.SetActive(mUIEJIcon, false);
		NGUITools.SetActive(mUILabelCredits.gameObject, false);
		NGUITools.SetActive(mUILabelFPS.gameObject, false);
		
		NGUITools.SetActive(mSliderParent, false);
		NGUITools.SetActive(mArmorParent, false);
		NGUITools.SetActive(mBossHPPanel, false);
		NGUITools.SetActive(mUISliderBossHP.gameObject, false);
		NGUITools.SetActive(mBossHPLabel.gameObject, false);
		
		NGUITools.SetActive(mMultiplierGO, false);
		NGUITools.SetActive(mUIShockwaveButton, false);
		
		NGUITools.SetActive(mCinematicIntro.gameObject, false);
		
		NGUITools.SetActive(mWarningSprite.cachedTransform.parent.gameObject, false);
		
		mAchievementPopup.CloseIt();
	}
	
	/// <summary>
	/// Same hiding as HideHUDForPause, and it also force-closes all child menus of the root menu.
	/// </summary>
	public void HideAllHUD()
	{
		mHUDVisible = false;
		
		NGUITools.SetActive(mUILabelScore.gameObject, false);
		NGUITools.SetActive(mCheckpointLabel.gameObject, false);
		
		NGUITools.SetActive(mWeaponInfos[0].mGameObject, false);
		NGUITools.SetActive(mWeaponInfos[1].mGameObject, false);
		NGUITools.SetActive(mWeaponInfos[2].mGameObject, false);
		
		NGUITools.SetActive(mUIPauseButton, false);
		NGUITools.SetActive(mUIEJIcon, false);
		NGUITools.SetActive(mUILabelCredits.gameObject, false);
		NGUITools.SetActive(mUILabelFPS.gameObject, false);
		
		NGUITools.SetActive(mSliderParent, false);
		NGUITools.SetActive(mArmorParent, false);
		NGUITools.SetActive(mBossHPPanel, false);
		NGUITools.SetActive(mUISliderBossHP.gameObject, false);
		NGUITools.SetActive(mBossHPLabel.gameObject, false);
		
		NGUITools.SetActive(mMultiplierGO, false);
		NGUITools.SetActive(mUIShockwaveButton, false);
		
		NGUITools.SetActive(mCinematicIntro.gameObject, false);
		
		NGUITools.SetActive(mWarningSprite.cachedTransform.parent.gameObject, false);
		
		if(mMenuRoot != null)
		{
			mMenuRoot.ForceCloseAllChildMenus();
		}
		
		mAchievementPopup.CloseIt();
	}
	
	/// <summary>
	/// Hides the same widgets but leaves mHUDVisible, the cinematic intro, the menus and the
	/// achievement popup untouched. Because mHUDVisible can stay true, a later setter call with
	/// true still activates its object, and ShowStartingHUD returns early.
	/// </summary>
	public void ShowEndGameHUD()
	{
		NGUITools.SetActive(mUILabelScore.gameObject, false);
		NGUITools.SetActive(mCheckpointLabel.gameObject, false);
		
		NGUITools.SetActive(mWeaponInfos[0].mGameObject, false);
		NGUITools.SetActive(mWeaponInfos[1].mGameObject, false);
		NGUITools.SetActive(mWeaponInfos[2].mGameObject, false);
		
		NGUITools.SetActive(mUIPauseButton, false);
		NGUITools.SetActive(mUIEJIcon, false);
		NGUITools.SetActive(mUILabelCredits.gameObject, false);
		NGUITools.SetActive(mUILabelFPS.gameObject, false);
		
		NGUITools.SetActive(mSliderParent, false);
		NGUITools.SetActive(mArmorParent, false);
		NGUITools.SetActive(mBossHPPanel, false);
		NGUITools.SetActive(mUISliderBossHP.gameObject, false);
		NGUITools.SetActive(mBossHPLabel.gameObject, false);
		
		NGUITools.SetActive(mMultiplierGO, false);
		NGUITools.SetActive(mUIShockwaveButton, false);
		
		NGUITools.SetActive(mWarningSprite.cachedTransform.parent.gameObject, false);
	}
	
	/// <summary>
	/// The root menu is opened on the first tick where it is in its none state, and ticked
	/// afterwards until it is closed. The intro is ticked only in GS_INTRO_PLAY until it finishes.
	/// The warning and checkpoint fades advance only in GS_PLAYING using GameDeltaTime, so they
	/// freeze while paused.
	/// </summary>
	public override void NTick()
	{
		if(mMenuRoot != null)
		{
			if(mMenuRoot.IsMenuNone)
			{
				mMenuRoot.NOpen();
			}
			else if(!mMenuRoot.IsMenuClosed)
			{
				mMenuRoot.Tick();
			}
		}
		
		if(mState == GameDirector.GAMESTATE.GS_INTRO_PLAY)
		{
			if(mCinematicIntro != null)
			{
				if(!mCinematicIntro.IsIntroFinished)
				{
					mCinematicIntro.Tick();
				}
			}
		}
		else if(mState == GameDirector.GAMESTATE.GS_PLAYING)
		{
			if(mWarningOn)
			{
				mWarningFlashCountdown -= GameDirector.GameDeltaTime;
				
				if(mWarningFlashCountdown <= 0.0f)
				{
					mWarningOn = false;
					NGUITools.SetActive(mWarningSprite.cachedTransform.parent.gameObject, false);
					mWarningSound.Stop();
				}
				else
				{
					// The alpha is the fractional part of the countdown, so the sprite fades from
					// 1 to 0 once per second: 3.25 gives 0.25, and just below 3.0 it jumps back to
					// about 0.99, giving four flashes from the starting 4.0.
					float decnum = mWarningFlashCountdown - (int)(mWarningFlashCountdown);
					Color color = mWarningSprite.color;
					color.a = decnum;
					mWarningSprite.color = color;
					
					// In the last half second looping is turned off, so the AudioSource stops at
					// the end of its current pass of the clip.
					if(mWarningFlashCountdown < 0.5f && mWarningSound.loop)
					{
						mWarningSound.loop = false;
					}
				}
			}
			
			// From 4 down to 2 the alpha is 1 - (c - 2) / 2, so it fades in (c = 3.5 gives 0.25, c
			// = 2 gives 1); below 2 it is c / 2 (c = 1 gives 0.5). At zero, ShowCheckpoint(false)
			// hides the label.
			if(mCheckpointCountdown > 0.0f)
			{
				mCheckpointCountdown -= GameDirector.GameDeltaTime;
				if(mCheckpointCountdown <= 0.0f)
				{
					mCheckpointCountdown = 0.0f;
					ShowCheckpoint(false);
				}
				else if(mCheckpointCountdown >= 2.0f)
				{
					Color color = mCheckpointLabel.color;
					color.a = 1.0f - (mCheckpointCountdown - 2.0f)/2.0f;
					mCheckpointLabel.color = color;
				}
				else
				{
					Color color = mCheckpointLabel.color;
					color.a = mCheckpointCountdown/2.0f;
					mCheckpointLabel.color = color;
				}
			}
		}
	}
	
	/// <summary>
	/// State changes only when a cinematic intro exists; without one this only logs a warning.
	/// </summary>
	public void OnStartIntroWait()
	{
		if(mCinematicIntro != null)
		{
			mPrevState = mState;
			mState = GameDirector.GAMESTATE.GS_INTRO_WAIT;
			mCinematicIntro.ShowBlackBarsOnly();
		}
		else
		{
			Debug.LogWarning("No CinematicIntro found.");
		}
	}
	
	/// <summary>
	/// Without an intro, broadcasting "Intro Finished" directly lets the level flow continue as if
	/// the intro had played.
	/// </summary>
	public void OnStartIntroPlay()
	{
		if(mCinematicIntro != null)
		{
			mPrevState = mState;
			mState = GameDirector.GAMESTATE.GS_INTRO_PLAY;
			mCinematicIntro.PlayIntro();
		}
		else
		{
			Debug.LogWarning("No CinematicIntro found. Just starting game.");
			Messenger.Broadcast("Intro Finished");
		}
	}
	
	public void OnLevelStarted()
	{
		mPrevState = mState;
		mState = GameDirector.GAMESTATE.GS_PLAYING;
	}
	
	/// <summary>
	/// The sound is stopped but mWarningFlashCountdown is kept, so OnLevelUnpaused can restart the
	/// warning where it left off.
	/// </summary>
	public void OnLevelPaused()
	{
		mPrevState = mState;
		mState = GameDirector.GAMESTATE.GS_PAUSED;
		
		if(mWarningSound != null && mWarningSound.isPlaying)
		{
			mWarningSound.loop = false;
			mWarningSound.Stop();
		}
		
		HideHUDForPause();
	}
	
	/// <summary>
	/// Swapping instead of assigning leaves the paused state in mPrevState: PLAYING then PAUSED
	/// becomes mState PLAYING and mPrevState PAUSED. The warning sound loops again only if the game
	/// is playing and countdown time remains.
	/// </summary>
	public void OnLevelUnpaused(float pauseTime)
	{
		GameDirector.GAMESTATE tempState = mState;
		mState = mPrevState;
		mPrevState = tempState;
		
		GameDirector gd = GameDirector.GetInstance();
		if(gd.IsGamePlaying)
		{
			if(mWarningSound != null && mWarningFlashCountdown > 0)
			{
				mWarningSound.loop = true;
				GameDirector.GetInstance().NAudioManager.PlaySoundSource(mWarningSound, 0.5f);
			}
		}
		
		ShowStartingHUD();
	}
	
	public void OnLevelEnded()
	{
		mPrevState = mState;
		mState = GameDirector.GAMESTATE.GS_ENDED;
	}
	
	/// <summary>
	/// Takes a free object from the pool for mReticulePrefab and spawns it on the reticule panel;
	/// it returns null when the pool gives nothing, so callers must check the result.
	/// </summary>
	public Reticule CreateReticule(DamagebleTarget inTarget, uint inMissileNID)
	{
		Reticule returnVal = null;
		NPool pm = NPool.GetInstance();
		NPoolGameObj bgo = pm.GetFreeObject(mReticulePrefab, true);
		if(bgo != null)
		{
			returnVal = bgo.CachedGameObject.GetComponent<Reticule>();
			returnVal.Spawn(mReticulePanel, 0, inTarget, inMissileNID);
		}
		
		return returnVal;
	}
	
	/// <summary>
	/// Unlike CreateReticule, the spawned TargetReticule is not returned, and the pool request
	/// passes false.
	/// </summary>
	public void CreateTargetReticule(DamagebleTarget inTarget)
	{
		TargetReticule tr = null;
		
		NPool pm = NPool.GetInstance();
		NPoolGameObj bgo = pm.GetFreeObject(mTargetReticulePrefab, false);
		if(bgo != null)
		{
			tr = bgo.CachedGameObject.GetComponent<TargetReticule>();
			tr.Spawn(mReticulePanel, 0, inTarget, 3.0f);
		}
	}
	
	/// <summary>
	/// A coroutine that has to be started with StartCoroutine; WaitForSeconds counts scaled time
	/// before the reticule is created.
	/// </summary>
	public IEnumerator DelayedCreateTargetReticule(DamagebleTarget inTarget, float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		
		CreateTargetReticule(inTarget);
	}
	
	public void OnShockwave()
	{
		PlayerController player = GameDirector.GetInstance().Player;
		if(player != null)
		{
			player.OnShockwave();
		}
	}
	
	/// <summary>
	/// Because mInternalScore is reset to 0 in NInitialize, a call with 0 right after
	/// initialization leaves the label text unchanged.
	/// </summary>
	public void UpdateScore(int newValue)
	{
		if(newValue != mInternalScore)
		{
			mInternalScore = newValue;
			
			mUILabelScore.text = newValue.ToString();
		}
	}
	
	public void UpdatePlayerCredits(int newValue)
	{
		mUILabelCredits.text = newValue.ToString();
	}
	
	// callback from the fire button's NButtonMessage, on press and on release
	public void OnFireButton(GameObject button)
	{
		// The player gets the sender's current mPressed value, so one handler serves both edges of
		// the press.
		PlayerController player = GameDirector.GetInstance().Player;
		if(player != null)
		{
			player.OnPrimaryFire(button.GetComponent<NButtonMessage>().mPressed);
		}
	}
	
	public void OnWeaponButtonPrimary()
	{
		PlayerController player = GameDirector.GetInstance().Player;
		if(player != null)
		{
			player.SwitchToWeaponType(WeaponSystem.WeaponType.WEAPON_TYPE_PRIMARY);
		}
	}
	
	public void OnWeaponButtonSecondary()
	{
		PlayerController player = GameDirector.GetInstance().Player;
		if(player != null)
		{
			player.SwitchToWeaponType(WeaponSystem.WeaponType.WEAPON_TYPE_SECONDARY);
		}
	}
	
	public void OnWeaponButtonTertiary()
	{
		PlayerController player = GameDirector.GetInstance().Player;
		if(player != null)
		{
			player.SwitchToWeaponType(WeaponSystem.WeaponType.WEAPON_TYPE_TERTIARY);
		}
	}
	
	/// <summary>
	/// Each Set...Visible method stores the request first; a hide request applies at once, while a
	/// show request applies only if the HUD is visible, otherwise ShowStartingHUD applies it later.
	/// </summary>
	private bool mShockwaveVisibile = false;
	public void SetShockwaveVisible(bool bVisible)
	{
		mShockwaveVisibile = bVisible;
		if(mUIShockwaveButton != null)
		{
			if(bVisible == false || mHUDVisible)
			{
				NGUITools.SetActive(mUIShockwaveButton, bVisible);
			}
		}
	}
	
	public void SetShockwaveCount(int val)
	{
		mUILabelShockwave.text = val.ToString();
	}
	
	/// <summary>
	/// weaponIndex must be 0, 1 or 2 to match the three mWeaponInfos slots.
	/// </summary>
	public void SetWeaponSprite(int weaponIndex, string spriteName)
	{
		mWeaponInfos[weaponIndex].mIconSprite.spriteName = spriteName;
	}
	
	public void SetWeaponVisibility(int weaponIndex, bool bVisible)
	{
		mWeaponInfos[weaponIndex].mVisible = bVisible;
		
		if(bVisible == false || mHUDVisible)
		{
			NGUITools.SetActive(mWeaponInfos[weaponIndex].mGameObject, bVisible);
		}
	}
	
	public void SetShieldHealth(float newValue, float animRate)
	{
		if(mUISliderShield)
		{
			mUISliderShield.AnimateTo(newValue, animRate);
		}
	}
	
	public void SetShieldHealthHard(float newValue)
	{
		if(mUISliderShield)
		{
			mUISliderShield.HardSet(newValue);
		}
	}
	
	/// <summary>
	/// The percentage text is written even when the slider is being hidden, so it is already
	/// current when the slider is shown again.
	/// </summary>
	public void SetShieldHealthState(bool bEnable, int percent)
	{
		mShieldVisible = bEnable;
		if(bEnable == false || mHUDVisible)
		{
			NGUITools.SetActive(mSliderParent, bEnable);
		}
		
		mUILabelShield.text = "Shield " + percent + "%";
	}
	
	public void SetShieldInstanceNum(int percent)
	{
		mUILabelShield.text = "Shield " + percent + "%";
	}
	
	public void SetArmorVisible(bool bVisible)
	{
		mArmorVisible = bVisible;
		if(mArmorVisible == false || mHUDVisible)
		{
			NGUITools.SetActive(mArmorParent, mArmorVisible);
		}
	}
	
	/// <summary>
	/// For armorVal 3, blocks 0 to 2 are activated and colored with mArmorColors[2], and blocks 3
	/// to 5 are deactivated; armorVal 0 skips the first loop and hides all six. armorMax is only
	/// range-checked.
	/// </summary>
	public void SetArmor(int armorVal, int armorMax)
	{
		if(armorVal > MAX_ARMOR || armorMax > MAX_ARMOR)
		{
			Debug.LogError("Armor or Armor Max is greater than " + MAX_ARMOR);
			return;
		}
		
		for(int i=0;i<armorVal;i++)
		{
			mArmorBlocks[i].gameObject.SetActive(true);
			mArmorBlocks[i].color = mArmorColors[armorVal-1];
		}
		
		for(int i=armorVal;i<MAX_ARMOR;i++)
		{
			mArmorBlocks[i].gameObject.SetActive(false);
		}
	}
	
	public void SetPointsMultiplier(int newValue)
	{
		mUILabelPointsMultiplier.text = newValue.ToString();
	}
	
	/// <summary>
	/// Starts as true, unlike the other stored visibility flags.
	/// </summary>
	private bool mPointsMultiplierVisible = true;
	public void SetPointsMultiplierVisible(bool bVisible)
	{
		mPointsMultiplierVisible = bVisible;
		if(bVisible == false || mHUDVisible)
		{
			NGUITools.SetActive(mMultiplierGO, bVisible);
		}
	}
	
	/// <summary>
	/// Applies at once whatever mHUDVisible is, so the icon and credits can appear while the rest
	/// of the HUD is hidden.
	/// </summary>
	public void SetEJVisible(bool bVisible)
	{
		mEJVisible = bVisible;
		
		NGUITools.SetActive(mUIEJIcon, mEJVisible);
		NGUITools.SetActive(mUILabelCredits.gameObject, mEJVisible);
	}
	
	/// <summary>
	/// The slider is hard-set to 0 so later SetBossHP calls animate from empty. Only the panel root
	/// is activated here; ShowStartingHUD also activates the slider and the label directly.
	/// </summary>
	public void ShowBossHP(string bossName)
	{
		mBossPanelVisible = true;
		
		if(mBossHPPanel != null)
		{
			mBossHPLabel.text = bossName;
			mUISliderBossHP.HardSet(0.0f);
			
			//might be called before initial ShowStartingHUD()
			if(mHUDVisible)
			{
				NGUITools.SetActive(mBossHPPanel, true);
			}
		}
	}
	
	public void HideBossHP()
	{
		mBossPanelVisible = false;
		
		if(mBossHPPanel != null)
		{
			NGUITools.SetActive(mBossHPPanel, false);
		}
	}
	
	public void SetBossHP(float v, float animRate)
	{
		if(mUISliderBossHP != null)
		{
			mUISliderBossHP.AnimateTo(v, animRate);
		}
	}
	
	public void SetFPS(int newValue)
	{
		if(mUILabelFPS != null)
		{
			mUILabelFPS.text = newValue.ToString();
		}
	}
	
	/// <summary>
	/// Enables the target if it is inactive, but moves it only while mouse button 0 is held,
	/// converting the screen position through the UI camera and keeping the target's own z.
	/// </summary>
	public void UpdateTouchTarget(Vector3 touchPos)
	{
		if(mHUDTouchTarget != null)
		{
			if(!mHUDTouchTarget.Active)
			{
				mHUDTouchTarget.EnableTarget();
			}
		
			if(Input.GetMouseButton(0))
			{
				Vector3 ppos = mUICam.camera.ScreenToWorldPoint(touchPos);
		
				mHUDTouchTarget.transform.position = new Vector3(ppos.x,  ppos.y, mHUDTouchTarget.transform.position.z);
			}
		}
	}
	
	public void ShowTouchTarget()
	{
		if(mHUDTouchTarget != null && !mHUDTouchTarget.Active)
		{
			mHUDTouchTarget.EnableTarget();
		}
	}
	
	public void HideTouchTarget()
	{
		if(mHUDTouchTarget != null && mHUDTouchTarget.Active)
		{
			mHUDTouchTarget.DisableTarget();
		}
	}
	
	/// <summary>
	/// Turning it on restarts the 4-second countdown with alpha 0, so NTick fades the label in from
	/// invisible.
	/// </summary>
	public void ShowCheckpoint(bool bEnable)
	{
		NGUITools.SetActive(mCheckpointLabel.gameObject, bEnable);
		if(bEnable)
		{
			mCheckpointCountdown = 4.0f;
			mCheckpointLabel.color = new Color(1f, 1f, 1f, 0.0f);
		}
		else
		{
			mCheckpointCountdown = 0.0f;
		}
	}
	
	/// <summary>
	/// The warning starts 3 seconds later through a coroutine started on this component.
	/// </summary>
	public void StartBossWarningFlash()
	{
		StartCoroutine(DelayedStartBossWarningFlash(3.0f));
	}
	
	private IEnumerator DelayedStartBossWarningFlash(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		
		mWarningOn = true;
		NGUITools.SetActive(mWarningSprite.cachedTransform.parent.gameObject, mWarningOn);
		mWarningFlashCountdown = 4.0f;
		
		Color color = mWarningSprite.color;
		color.a = 1.0f;
		mWarningSprite.color = color;
		
		GameDirector gd = GameDirector.GetInstance();
		// When paused or ended, only the visuals are set; OnLevelUnpaused starts the sound later
		// because the countdown is above zero.
		if(!gd.IsPaused && !gd.IsGameEnded)
		{
			mWarningSound.loop = true;
			GameDirector.GetInstance().NAudioManager.PlaySoundSource(mWarningSound, 0.5f);
		}
	}
	
	/// <summary>
	/// Converts a UI-space world position to a viewport point with the UI camera, then back to
	/// world space with the main camera, and forces z to PLAYER_Z.
	/// </summary>
	public Vector3 GetWorldPosFromUIPos(Vector3 vUIPos)
	{
		Vector3 returnVal = mUICam.WorldToViewportPoint(vUIPos);
		returnVal = Camera.mainCamera.ViewportToWorldPoint(returnVal);
		
		returnVal.z = GameDirector.PLAYER_Z;
		
		return returnVal;
	}
	
	/// <summary>
	/// Ignored unless the root menu exists and is opened; CloseMenu follows the same rule.
	/// </summary>
	public void OpenMenu(string name, bool bCloseActive)
	{
		if(mMenuRoot != null && mMenuRoot.IsMenuOpened)
		{
			mMenuRoot.OpenChildMenu(name, bCloseActive);
		}
	}
	
	public void CloseMenu(string name)
	{
		if(mMenuRoot != null && mMenuRoot.IsMenuOpened)
		{
			mMenuRoot.CloseChildMenu(name);
		}
	}
	
	public NMenu GetRootChildMenu(string name)
	{
		if(mMenuRoot != null)
		{
			return mMenuRoot.GetChildMenu(name);
		}
		
		return null;
	}
	
	/// <summary>
	/// Acts as a toggle: it does nothing unless the game is playing or paused, closes the pause
	/// menu while it is opening or opened, and otherwise opens it and closes the active menu.
	/// </summary>
	public void LaunchPauseMenu()
	{
		GameDirector gd = GameDirector.GetInstance();
		if(!gd.IsGamePlaying && !gd.IsPaused)
		{
			return;
		}
		
		Debug.Log("LaunchPauseMenu called");
		GameDirector.GetInstance().NAudioManager.PlayMenuButtonConfirm();
		
		NMenu someMenu = GetRootChildMenu("NMenuPause");
		if(someMenu.IsMenuOpening || someMenu.IsMenuOpened)
		{
			CloseMenu(someMenu.MenuName);
		}
		else
		{
			OpenMenu(someMenu.MenuName, true);
		}
	}
	
	public void LaunchEndCampaignMenu()
	{
		if(mWarningSound != null && mWarningSound.isPlaying)
		{
			mWarningSound.loop = false;
			mWarningSound.Stop();
		}
		
		// Opens the end menu only when it is closed, so repeated calls don't open it again;
		// LaunchEndGameMenu and LaunchProfileErrorPopup follow the same rule.
		NMenu gcMenu = GetRootChildMenu("NMenuEndCampaign");
		if(gcMenu.IsMenuClosed)
		{
			OpenMenu(gcMenu.MenuName, true);
		}
	}
	
	public void LaunchEndGameMenu()
	{
		if(mWarningSound != null && mWarningSound.isPlaying)
		{
			mWarningSound.loop = false;
			mWarningSound.Stop();
		}
		
		NMenu neMenu = GetRootChildMenu("NMenuEndGame");
		if(neMenu.IsMenuClosed)
		{
			OpenMenu(neMenu.MenuName, true);
		}
	}
	
	public void LaunchProfileErrorPopup()
	{
		NMenu errMenu = GetRootChildMenu("NMenuProfileError");
		if(errMenu.IsMenuClosed)
		{
			OpenMenu(errMenu.MenuName, true);
		}
	}
	
	public void ShowAchievementPopup(NAchievementsProfile.NAchievement achievement)
	{
		mAchievementPopup.AddPendingAchievement(achievement);
	}
	
	
	public void OnObjectivesOpenButton()
	{
		GameDirector gd = GameDirector.GetInstance();
		gd.NAudioManager.PlayMenuButtonConfirm();
		
		// Opening the objectives closes the pause menu, which must leave the game paused.
		OpenMenu("NMenuObjectives", true);
		
		NMenuPause nmPause = GetRootChildMenu("NMenuPause") as NMenuPause;
		nmPause.mUnpauseWhenClosed = false;
	}
	
	public void OnObjectivesCloseButton()
	{
		GameDirector gd = GameDirector.GetInstance();
		gd.NAudioManager.PlayMenuButtonConfirm();
		
		OpenMenu("NMenuPause", true);
		
		NMenuPause nmPause = GetRootChildMenu("NMenuPause") as NMenuPause;
		// Reopening the pause menu restores the flag, so closing it normally resumes the game
		// again.
		nmPause.mUnpauseWhenClosed = true;
	}
}

/*
 * Runs one level as a scene singleton, as a state machine that moves from load-complete through
 * intro wait, intro play, a starting countdown, playing, pause, end and restart. Callers never
 * switch state directly: they queue a request in mNextState, and Update applies that pending
 * request once per frame, runs the work for the current state, then ticks the registered managers
 * and the object pool. Awake finds the scene's managers by GameObject name and subscribes to
 * messenger events, and DoPostLoadSetup initialises those managers and spawns the player once
 * before play. The class also owns Time.timeScale, with an eased slow-motion ramp, and sends save,
 * load, enemy and target queries to the campaign or survival managers according to the stage mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameDirector : MonoBehaviour
{
    /// <summary>
    /// SaveGame stores the state as its integer value and LoadGame casts it back, so reordering or
    /// inserting members changes what saved values mean.
    /// </summary>
    public enum GAMESTATE
    {
        GS_NONE,
        GS_LOADCOMPLETED,                    // Level that has total loading complete
        GS_INTRO_WAIT,                 // Intro starts with some period of waiting for scrolling effects
        GS_INTRO_PLAY,                        // Intro may have in-game animation cutscene 
        GS_STARTING,                        // gameplay starts with vehicle flying in
        GS_PLAYING,                          // Player has control
        GS_PAUSED,
        GS_ENDED,                             // Level ended. Game should proceed to win/lose and NGUI panel
        GS_PENDING_RESTART,
        GS_RESTARTING                       // restarting the same level
    }

    /// <summary>
    /// Assigned in Awake, so GetInstance returns null before any GameDirector has awoken, and the
    /// most recent Awake wins if there are several.
    /// </summary>
    private static GameDirector ThisInstance;
    private PlayerController        mPlayer;
    private EventDirector           mEventDirector;
    private NLevelData              mLevelData;                 // best place I could think of for storing level data
    private HUDManager              mHUDManager;
    private AudioManager            mAudioManager;
    private ItemManager             mItemManager;
    private WaveManager             mWaveManager;
    private SurvivalManager         mSurvivalManager;
    private NControllerManager      mControllerManager;
    private TrainingDirector        mTrainingDirector;
    /// <summary>
    /// Built by FindManagers. Managers are initialised in DoPostLoadSetup, ticked every Update and
    /// shut down in OnDestroy, each time in list order.
    /// </summary>
    private List<NManager>          mManagers;

    public GameInstance mGameInstance;

    /// <summary>
    /// The state StartIntro queues first; when it is GS_INTRO_WAIT, StartIntro also broadcasts
    /// "Start Intro Wait".
    /// </summary>
    public GAMESTATE mStartState = GAMESTATE.GS_INTRO_WAIT;
    /// <summary>
    /// mState is the current state, and mNextState is a pending request that Update consumes, where
    /// GS_NONE means none. mPrevState is recorded by SetStateInternal and is where
    /// DoUnpauseInternal returns to.
    /// </summary>
    GAMESTATE mState;
    GAMESTATE mNextState;
    GAMESTATE mPrevState;
    public Transform mPlayerSpawnPoint;
    public float     mGameStartTime = 1.0f;                         // delay between wait state and play state

    public float mGameSpeed;
    /// <summary>
    /// Multiplies Time.deltaTime into GameDeltaTime in LateUpdate; StartIntro and StartLevel set it
    /// to 1.
    /// </summary>
    private float mGameSpeedScale;
    public float mGameSpeedScaleIncrease;
    public float mGameSpeedScaleMax;

    private float mGameStartCountdown;
    /// <summary>
    /// Eased time scale: current is written to Time.timeScale, Update steps it toward target by
    /// increment per frame, and once the target is reached the target snaps back to 1.
    /// </summary>
    private float mGameTimeCurrent;
    private float mGameTimeTarget;
    private float mGameTimeIncrement;
    private float mPauseTime;
    private bool mGameVictory;
    private bool mGameTouchAllowed;
    /// <summary>
    /// Computed in LateUpdate, so code that reads GameDeltaTime during Update sees the value from
    /// the previous frame's LateUpdate.
    /// </summary>
    private static float mGameDeltaTime;            

    public Camera  mNGUICamera;
    /// <summary>
    /// Low-pass filtered tilt reading, updated in Update only while the tilt input type is active.
    /// </summary>
    public static float mInputAccelerationZ;

    // FPS
    float updateInterval = 0.5F;
    float accum = 0; // FPS accumulated over the interval
    int frames = 0; // Frames drawn over the interval
    float timeleft; // Left time for current interval



    bool mStartedFromCheckpoint;
    bool mPostLoadSetupDone = false;           // do stuff once after game load

    public static GameDirector GetInstance()
    {
        return ThisInstance;
    }


    public static float PLAYER_Z = -40.0f;
    public static float ITEM_Z = -40.0f;
    public static float ENEMY_Z = -40.0f;
    public static float EXPLOSION_Z = -125.0f;
    public static float PLAYER_HIGH_Y = 30.0f;
    public static float PLAYER_LOW_Y = -30.0f;

    public static float ENERJULE_KILL_X = -125.0f;

    /// <summary>
    /// Filled by SetupLayers in Awake. LayerMask.NameToLayer returns -1 for a name that is not
    /// defined in the project.
    /// </summary>
    public static int LayerTouchTarget;
    public static int LayerPlayerTarget;
    public static int LayerPlayerShield;
    public static int LayerEnemyTarget;
    public static int LayerItems;
    public static int LayerProjectile;
    public static int LayerNGUILayer;


    /// <summary>
    /// Awake copies one of these three into TOUCH_SENSITIVITY_MAGIC, depending on market and screen
    /// height.
    /// </summary>
    public static float IPHONE_SENSITIVITY = 20000f;
    public static float IPAD_SENSITIVITY = 7000f;
    public static float ANDROID_SENSITIVITY = 700f;
    public static float TOUCH_SENSITIVITY_MAGIC = 5000f;

    static float mScreenSizeInInches;

    public PlayerController Player
    {
        get { return mPlayer; }
    }

    public NLevelData LevelData
    {
        get { return mLevelData; }
    }
    

    public HUDManager NHUD
    {
        get { return mHUDManager; }
    }

    public AudioManager NAudioManager
    {
        get { return mAudioManager; }
    }

    public ItemManager NItemManager
    {
        get { return mItemManager; }

    }

    public WaveManager NWaveManager
    {
         get { return mWaveManager; }
    }

    public SurvivalManager NSurvivalManager
    {
        get { return mSurvivalManager; }
    }

    public NControllerManager ControllerManager
    {
        get { return mControllerManager; }
    }

    public TrainingDirector NTrainingDirector
    {
        get { return mTrainingDirector; }
    }

    /// <summary>
    /// Routes the query by stage mode: the wave manager in campaign, the survival manager in
    /// survival, and null in any other mode.
    /// </summary>
    public DamagebleTarget GetClosestAIDamageTarget( Vector3 inPos, float maxRange )
    {
        if ( mGameInstance.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_CAMPAIGN )
        {
            return mWaveManager.GetClosestAIDamageTarget( inPos, maxRange);
        }
        else if ( mGameInstance.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_SURVIVAL )
        {
            return mSurvivalManager.GetClosestAIDamageTarget( inPos, maxRange );
        }
        return null;
    }


    /// <summary>
    /// Returns 0 outside campaign, and also before DoPostLoadSetup has looked up the event
    /// director.
    /// </summary>
    public int GetTotalStageEnemies()
    {
        if ( mGameInstance.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_CAMPAIGN && mEventDirector != null )
        {
            return mEventDirector.GetTotalEnemies();
        }
        return 0;
    }

    /// <summary>
    /// Does nothing outside campaign mode.
    /// </summary>
    public void AddNeutralController(NeutralController nc)
    {
        if ( mGameInstance.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_CAMPAIGN)
        {
            mWaveManager.AddNeutralController( nc );
        }
    }

    public float GameTimeCurrent
    {
        get { return mGameTimeCurrent; }
    }

    public float GameSpeedScale
    {
        get { return mGameSpeedScale; }
    }

    public static float GameDeltaTime
    {
        get { return mGameDeltaTime; }
    }

    public bool IsVictory
    {
        get { return mGameVictory;}
    }

    public bool IsPaused
    {
        get { return mState == GAMESTATE.GS_PAUSED; }
    }

    public bool IsGameEnded
    {
        get { return mState == GAMESTATE.GS_ENDED; }
    }

    public bool IsGamePlaying
    {
        get { return mState == GAMESTATE.GS_PLAYING; }
    }

    /// <summary>
    /// Reads true only while playing and the flag is set, but the setter stores the flag in any
    /// state. For example, setting it true while paused still reads false until the state returns
    /// to GS_PLAYING.
    /// </summary>
    public bool GameTouchAllowed
    {
        get { return mState == GAMESTATE.GS_PLAYING && mGameTouchAllowed; }
        set { mGameTouchAllowed = value; }
    }

    public bool IsLoadCompleted()
    {
        return mState == GAMESTATE.GS_LOADCOMPLETED;
    }

    public bool StartedFromCheckpoint
    {
        get { return mStartedFromCheckpoint; }
    }

    
    void SetupLayers( )
    {
        LayerTouchTarget = LayerMask.NameToLayer( "TouchTarget" );
        LayerPlayerTarget = LayerMask.NameToLayer( "LayerPlayerTarget" );
        LayerPlayerShield = LayerMask.NameToLayer("LayerPlayerShield");
        LayerEnemyTarget = LayerMask.NameToLayer( "LayerEnemyTarget" );
        LayerItems = LayerMask.NameToLayer( "LayerItems" );
        LayerProjectile = LayerMask.NameToLayer( "LayerProjectile" );
        LayerNGUILayer = LayerMask.NameToLayer( "NGUILayer" );
    }


    /// <summary>
    /// The director's own state goes under key + "GD_ST", managers get the raw key, and the player
    /// gets key + "PLAYER_". For example, key "slot1" gives "slot1GD_ST" and the player prefix
    /// "slot1PLAYER_". Campaign saves the event director and wave manager, survival saves the
    /// survival manager, and items and the player are saved in either mode; null managers are
    /// skipped.
    /// </summary>
    public void SaveGame( NProfileTable profile, string key )
    {
        String headKey = key + "GD_";

        profile.SetInt( headKey + "ST", (int) mState );

        if ( mGameInstance.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_CAMPAIGN )
        {
            if ( mEventDirector != null )
            {
                mEventDirector.SaveGame( profile, key );
            }

            if ( mWaveManager != null )
            {
                mWaveManager.SaveGame( profile, key );
            }
        }
        else if ( mGameInstance.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_SURVIVAL )
        {
            if ( mSurvivalManager != null )
            {
                mSurvivalManager.SaveGame( profile, key );
            }
        }

        if ( mItemManager != null )
        {
            mItemManager.SaveGame( profile, key );
        }

        if (mPlayer != null )
        {
            mPlayer.SaveGame( profile, key + "PLAYER_" );
        }
    }

    /// <summary>
    /// Mirrors SaveGame's order. After the first part that returns false, the later parts are not
    /// loaded and false is returned. The state is restored before any part loads, and it stays
    /// restored even if a later part fails.
    /// </summary>
    public bool LoadGame( NProfileTable profile, string key )
    {
        bool bSuccess = true;
          
        String headKey = key + "GD_";

        // If the key is missing, the current state is kept as the default.
        mState = (GAMESTATE) profile.GetInt(headKey + "ST", (int) mState);

        if ( mGameInstance.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_CAMPAIGN )
        {
            if ( mEventDirector != null )
            {
                bSuccess = mEventDirector.LoadGame( profile, key );
            }

            if ( mWaveManager != null && bSuccess )
            {
                bSuccess = mWaveManager.LoadGame( profile, key );
            }
        }
        else if ( mGameInstance.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_SURVIVAL )
        {
            if ( mSurvivalManager != null )
            {
                bSuccess = mSurvivalManager.LoadGame( profile, key );
            }
        }

        if (mItemManager != null && bSuccess )
        {
            bSuccess = mItemManager.LoadGame( profile, key );
        }

        if ( mPlayer != null && bSuccess )
        {
            bSuccess = mPlayer.LoadGame( profile, key + "PLAYER_" );
        }

        return bSuccess;
    }

    /// <summary>
    /// The singleton is set first so that code reached from here can call GetInstance. FindManagers
    /// runs here, before Start, because Start uses mHUDManager.
    /// </summary>
    void Awake()
    {
        ThisInstance = this;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
            
        SetupLayers( );
        // Asks Unity to free assets no longer referenced, such as those left from the previous
        // scene.
        Resources.UnloadUnusedAssets( );

        timeleft = updateInterval;

        // Both listeners are removed again in OnDestroy.
        Messenger.AddListener( "Intro Finished", OnIntroFinished );
        Messenger<uint>.AddListener( "Player Killed", OnPlayerKilled );

        NAppProfile.InitializeNAppProfile( true );

        FindManagers( );


        if ( NPlatform.GetInstance().Market == NPlatform.NMARKET.NPLATFORM_APPSTORE )
        {
            // Any height that is a multiple of 768 picks the iPad value: 1536 % 768 = 0 gives
            // iPad, while 1136 % 768 = 368 gives iPhone.
            TOUCH_SENSITIVITY_MAGIC = ( Screen.height % 768 ) == 0 ? IPAD_SENSITIVITY : IPHONE_SENSITIVITY ;
        }
        else
        {
            TOUCH_SENSITIVITY_MAGIC = ANDROID_SENSITIVITY;
        }
    }

    /// <summary>
    /// Resetting here sets Time.timeScale back to 1 so the next scene does not inherit a
    /// slow-motion or ramp value. Managers are then shut down in list order.
    /// </summary>
    void OnDestroy()
    {
        ResetTimeScale( );

        mHUDManager = null;
        for ( int i = 0, l = mManagers.Count; i < l; i++ )
        {
            mManagers[ i ].NShutdown( );
        }
        mManagers = null;

        Messenger<uint>.RemoveListener( "Player Killed", OnPlayerKilled );
        Messenger.RemoveListener( "Intro Finished", OnIntroFinished );
    }
    

    /// <summary>
    /// With no LevelLoadManager the intro starts at once. Otherwise the director waits in
    /// GS_LOADCOMPLETED, where Update returns before ticking anything, until StartIntro is called.
    /// </summary>
    void Start()
    {
        mPostLoadSetupDone = false;

        ResetTimeScale();

        if ( mHUDManager != null )
        {
            mHUDManager.HideAllHUD();
        }

        mNextState = GAMESTATE.GS_NONE;

        LevelLoadManager levelLoadManager = LevelLoadManager.GetInstance();
        if ( levelLoadManager == null )
        {
            Debug.LogWarning("LevelLoadManager is not found! Manually calling LoadLevelStartIntro");
            StartIntro();
        }
        else
        {
            mState = GAMESTATE.GS_LOADCOMPLETED;
        }


        // Makes sure the pool holds at least one instance of each pickup and the screen blast
        // before play, so their first use can be served from the pool.
        NPool pool = NPool.GetInstance( );
        pool.PreInstantiateWithMin( "Prefab/Items/PFPickupShockwave", 1 );
        pool.PreInstantiateWithMin( "Prefab/Items/PFPickupMultiplier", 1 );
        pool.PreInstantiateWithMin( "Prefab/Items/PFPickupWeaponTertiary", 1 );
        pool.PreInstantiateWithMin( "Prefab/Items/PFPickupWeaponSecondary", 1 );
        pool.PreInstantiateWithMin( "Prefab/Weapons/PFScreenBlast", 1 );
        pool.PreInstantiateWithMin( "Prefab/Items/PFPickupShield", 1 );
    }


    /// <summary>
    /// Queues mStartState, resets the speed scale, countdown and stats, and keeps touch off until
    /// StartLevel turns it on.
    /// </summary>
    public void StartIntro()
    {
        mPrevState = GAMESTATE.GS_NONE;
        mNextState = mStartState;

        mGameSpeedScale = 1.0f;
        mGameStartCountdown = mGameStartTime;
        mGameTouchAllowed = false;  // wait for intro start

        mGameInstance.ResetStats();

        if ( mNextState == GAMESTATE.GS_INTRO_WAIT)
        {
            Messenger.Broadcast("Start Intro Wait");
        }

        Messenger.Broadcast("Start Level Scroll");

        LevelLoadManager levelLoadManager = LevelLoadManager.GetInstance();
        if ( levelLoadManager == null )
        {
            // The state is applied immediately so that StartGame sees GS_INTRO_WAIT. Queued alone,
            // it would not be applied until the next Update, and StartGame would do nothing.
            SetStateInternal( mNextState );
            StartGame( );
        }
    }

    /// <summary>
    /// Acts only in GS_INTRO_WAIT. A call made after StartIntro queued the wait state, but before
    /// Update applied it, does nothing.
    /// </summary>
    public void StartGame()
    {
        if ( mState == GAMESTATE.GS_INTRO_WAIT )
        {
            mNextState = GAMESTATE.GS_INTRO_PLAY;

            Messenger.Broadcast("Start Intro Play");
        }
    }

    void LateUpdate()
    {
        mGameDeltaTime = mGameSpeedScale*Time.deltaTime;
    }

    void Update()
    {
        // The block runs while current differs from target or target differs from 1. Trace of
        // SetGameTimeScale(0.2, 0.2, 0.05): delta is 0, so current stays 0.2. Target now equals
        // current and is not 1, so target becomes 1 with increment 0.02, and later frames ramp
        // 0.22, 0.24 and so on, reaching 1 after about 40 frames.
        if (mGameTimeCurrent != mGameTimeTarget || mGameTimeTarget != 1)
        {
            float delta = mGameTimeTarget - mGameTimeCurrent;

            // Snaps to the target when it is within one step, so the ramp cannot overshoot.
            if (Mathf.Abs(delta) < mGameTimeIncrement)
            {
                mGameTimeCurrent = mGameTimeTarget;
            }
            else
            {	
                mGameTimeCurrent = mGameTimeCurrent + mGameTimeIncrement*Mathf.Sign(delta);
            }

            if ( mGameTimeTarget == mGameTimeCurrent && mGameTimeTarget != 1f )
            {	
                mGameTimeTarget = 1f;
                mGameTimeIncrement = 0.02f;
            }

            Time.timeScale = mGameTimeCurrent;
        }

        if ( NAppProfile.GetInstance( ).InputType == NAppProfile.STEERING_INPUT_TYPE.INPUT_TILT )
        {
            float zaxis = Input.acceleration.z - NAppProfile.GetInstance( ).InputTiltCalibrateZ;

            // Exponential moving average weighting each new sample by 0.25. From 0 with a steady
            // reading of 1, it gives 0.25, then 0.4375, then about 0.578.
            mInputAccelerationZ = 0.75f * mInputAccelerationZ + 0.25f * zaxis;
        }


        // update game stage
        if ( mNextState != GAMESTATE.GS_NONE )
        {
            // Leaving pause for any state other than playing or paused goes through UnpauseLevel
            // first. That call declines when the pending state is GS_ENDED or GS_PENDING_RESTART,
            // and RequestToEndLevel resets sprite pause and time scale itself.
            if ( mState == GAMESTATE.GS_PAUSED && 
                 (mNextState != GAMESTATE.GS_PLAYING && mNextState != GAMESTATE.GS_PAUSED ))
            {
                UnpauseLevel( );
            }

            if ( mNextState == GAMESTATE.GS_INTRO_WAIT )
            {
                SetStateInternal( mNextState );
            }
            else if ( mNextState == GAMESTATE.GS_INTRO_PLAY )
            {
                SetStateInternal( mNextState );
            }
            else if ( mNextState == GAMESTATE.GS_PLAYING )
            {
                // A GS_PLAYING request is honoured only from GS_STARTING; from any other state it
                // is dropped when mNextState is cleared below.
                if ( mState == GAMESTATE.GS_STARTING )
                {
                    StartLevel(  );
                }
            }
            else if ( mNextState == GAMESTATE.GS_PAUSED )
            {
                if ( mState != GAMESTATE.GS_PAUSED )
                {
                    DoPauseInternal( );
                }
            }
            else if ( mNextState == GAMESTATE.GS_STARTING )
            {
                // Set directly rather than through SetStateInternal, so mPrevState is left
                // unchanged. The countdown restarts.
                mState = GAMESTATE.GS_STARTING;
                mGameStartCountdown = mGameStartTime;
            }
            else if ( mNextState == GAMESTATE.GS_ENDED )
            {
                // Uses the result stored by RequestToEndLevel.
                EndLevel( mGameVictory );
            }
            else if ( mNextState == GAMESTATE.GS_RESTARTING )
            {
                RestartLevel( );
            }

            // Cleared so each request is acted on once. Requests raised later in this same Update,
            // such as the countdown finishing or the player being destroyed, are applied on the
            // next frame. GS_PENDING_RESTART has no branch above, so it is simply cleared here.
            mNextState = GAMESTATE.GS_NONE;
        }

        // Returning here also skips manager ticks, the pool tick and the Android back key until
        // the intro starts.
        if ( mState == GAMESTATE.GS_LOADCOMPLETED )
        {
            return;
        }
        else if ( mState == GAMESTATE.GS_INTRO_WAIT )
        {
        
        }
        else if ( mState == GAMESTATE.GS_INTRO_PLAY )
        {
        }
        else if ( mState == GAMESTATE.GS_STARTING )
        {
            // Counts down with scaled Time.deltaTime, so the default 1.0 lasts about one second at
            // time scale 1.
            mGameStartCountdown -= Time.deltaTime;
            if ( mGameStartCountdown <= 0 )
            {
                mNextState = GAMESTATE.GS_PLAYING;
            }
        }
        else if ( mState == GAMESTATE.GS_PLAYING )
        {
            if ( mPlayer != null && mPlayer.IsDestroyed )
            {
                // Ends the level as a loss.
                RequestToEndLevel( false );
            }

            mGameInstance.Tick( Time.deltaTime );

            if ( mGameInstance.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_CAMPAIGN && mEventDirector != null )
            {
                mEventDirector.Tick( );        // event director must always tick near the start
            }

            if ( mTrainingDirector != null )
            {
                mTrainingDirector.Tick( );
            }
        }
        else if ( mState == GAMESTATE.GS_ENDED )
        {

        }
        else if ( mState == GAMESTATE.GS_RESTARTING)
        {
            Debug.LogWarning( "Should not be in GS_RESTARTING" ); 
        }
        else if ( mState == GAMESTATE.GS_PAUSED )
        {
        }
        else if ( mState == GAMESTATE.GS_NONE )
        {
            Debug.LogWarning("GS_NONE gamestate!");
        }
        else
        {
            Debug.LogWarning( "Unknown gamestate: " + mState );
        }


        {
            // Runs in every state except GS_LOADCOMPLETED, including pause.
            for ( int i = 0, l = mManagers.Count; i < l; i++ )
            {
                mManagers[ i ].NTick( );
            }
        }

        // pool can handle it's own paused objects
        if ( !IsPaused )
        {
            NPool.GetInstance( ).Tick( );
        }

        // Android back key: while paused with the pause menu open it aborts the mission; while
        // paused otherwise it clears the checkpoint and leaves for the main menu after one second;
        // when not paused it opens the pause menu.
        if ( Application.platform == RuntimePlatform.Android )
        {
            if ( Input.GetKeyDown( KeyCode.Escape ) )
            {
                if ( IsPaused )
                {
                    NMenuPause pauseMenu = mHUDManager.GetRootChildMenu( "NMenuPause" ) as NMenuPause;
                    if ( pauseMenu != null && pauseMenu.IsMenuOpened )
                    {
                        pauseMenu.OnAbortMissionButton( );
                    }
                    else
                    {
                        NAppProfile.GetInstance( ).mStartingEventID = -1;	// force reset
                        RequestToMainMenu(1.0f);
                    }
                }
                else
                {
                    this.mHUDManager.LaunchPauseMenu( );
                }
            }
        }
    }

    /// <summary>
    /// Returns at once when already playing. Otherwise it runs post-load setup if needed, clears
    /// the time ramp, enters GS_PLAYING, flies the player in, and starts the mode's content.
    /// </summary>
    public void StartLevel( )
    {
        if ( mState == GAMESTATE.GS_PLAYING )
        {
            return; // lets assume if playing already we done
        }

        if ( mPostLoadSetupDone == false )
        {
            DoPostLoadSetup( );
        }

        ResetTimeScale( );

        SetStateInternal( GAMESTATE.GS_PLAYING );
        mGameTouchAllowed = true;

        if ( mPlayer != null )
        {
            mPlayer.DoFlyIn( );
            mPlayer.InputControlAllowed = true;
        }

        mGameInstance.ResetStats();

        if ( mGameInstance.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_CAMPAIGN )
        {
            int startingEventID = -1;

            // The checkpoint id is read once and cleared, so a later StartLevel starts from the
            // beginning. Any id above -1 counts as a checkpoint start.
            startingEventID = NAppProfile.GetInstance( ).mStartingEventID;
            NAppProfile.GetInstance( ).mStartingEventID = -1;		// no need to keep it anymore

            if ( startingEventID > -1 )
            {
                mStartedFromCheckpoint = true;
            }

            // mEventDirector is only found in DoPostLoadSetup, which has already run above.
            mEventDirector.Spawn( 0u, startingEventID );
        }
        else if ( mGameInstance.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_SURVIVAL )
        {
            mSurvivalManager.StartLevel( );
        }

        // A training scene's director takes over the player's input once the player is in.
        if ( mTrainingDirector != null )
        {
            mTrainingDirector.Spawn( 0u );
        }

        Messenger.Broadcast( "Start Level" );

        mGameSpeedScale = 1.0f;

        NPlayerProfile playerProfile = NAppProfile.GetInstance( ).ActivePlayerProfile;
        playerProfile.AchievementsProfile.OnPlayStage( playerProfile );
    }

    /// <summary>
    /// A second call after the level has ended does nothing. The end-campaign menu is chosen in
    /// demo mode, or the first time all campaign stages are complete and that message has not been
    /// shown; otherwise the normal end-game menu opens.
    /// </summary>
    void EndLevel( bool bVictory )
    {
        if ( mState == GAMESTATE.GS_ENDED)
        {
            return;
        }

        if ( mPlayer != null )
        {
            mPlayer.InputControlAllowed = false;
        }


        SetStateInternal( GAMESTATE.GS_ENDED );
        Messenger.Broadcast( "Level Ended" );

        if ( mGameInstance.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_CAMPAIGN )
        {
            // Campaign tears down its event director, while survival hands off to its own manager.
            mEventDirector.Destroy( );
        }
        else if ( mGameInstance.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_SURVIVAL )
        {
            mSurvivalManager.EndLevel( );
        }

        mGameInstance.SetEndState( bVictory );
        mGameInstance.EndGameSession();

        if ( mHUDManager != null )
        {
            NPlayerProfile playerProfile = NAppProfile.GetInstance().ActivePlayerProfile;

            if ( NAppProfile.DEMO_MODE ||
                 ( !playerProfile.EndCampaignMessageDisplayed && playerProfile.AreAllCampaignStagesCompleted()  )
               )            
            {
                mHUDManager.LaunchEndCampaignMenu();
            }
            else
            {
                mHUDManager.LaunchEndGameMenu();
            }
        }
        else
        {
            // Without a HUD no end menu can be shown, so it returns to the main menu after 0.1
            // seconds.
            Debug.LogError("No HUDManager for launching EndGameMenu. Gonna just quit to main menu");
            RequestToMainMenu(0.1f);
        }
    }

    public void RequestToEndLevel( bool bVictory )
    {
        // Checking both the pending and the current state rejects repeats before and after Update
        // applies the end.
        if ( mNextState == GAMESTATE.GS_ENDED || mState == GAMESTATE.GS_ENDED )
        {
            Debug.LogWarning( "Already requested to end level");
            return;
        }

        // Sprite pause and the time ramp are cleared here, because Update's unpause path declines
        // while GS_ENDED is pending.
        tk2dAnimatedSprite.g_paused = false;
        ResetTimeScale( );

        mGameVictory = bVictory;
        mNextState = GAMESTATE.GS_ENDED;

        // A player who has not been killed is made permanently invulnerable while the level winds
        // down.
        if (!mPlayer.IsKilled)
        {
            mPlayer.MakePermanentInvulnerability();
        }
    }

    /// <summary>
    /// Reloads the same stage and difficulty through the loading scene and counts the restart in
    /// the app profile.
    /// </summary>
    void RestartLevel( )
    {
        tk2dAnimatedSprite.g_paused = false;
        ResetTimeScale( );
        mGameInstance.EndGameSession();
        
        NAppProfile appProfile = NAppProfile.GetInstance( );
        appProfile.SetNextStageNameDifficulty( appProfile.CurrentStageIndex, appProfile.CurrentStageDifficulty );
        appProfile.mNumRestartLevels++;
        Application.LoadLevel( LevelLoadManager.LoadingLevelScene );
    }

    /// <summary>
    /// Runs as a coroutine started by RequestToRestartLevel. After the wait it queues
    /// GS_RESTARTING, which Update passes to RestartLevel.
    /// </summary>
    IEnumerator DelayRestartlevel(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        mGameVictory = false;
        mNextState = GAMESTATE.GS_RESTARTING;
    }

    /// <summary>
    /// After the wait it ends the session, saves all profiles, and routes the loading scene to the
    /// main menu at difficulty 1 with "NMenuPlay" as the first menu. OnDestroy then resets the time
    /// scale when the scene unloads.
    /// </summary>
    IEnumerator DelayMainMenu(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        tk2dAnimatedSprite.g_paused = false;
        mGameInstance.EndGameSession();
        NAppProfile.GetInstance().SaveAll( true );

        NAppProfile appProfile = NAppProfile.GetInstance();
        appProfile.SetNextStageNameDifficulty(NStageProfile.NStageIndex.NSTAGE_MAINMENU, 1);
        appProfile.mMainMenuFirstMenuName = "NMenuPlay";
        Application.LoadLevel( LevelLoadManager.LoadingLevelScene );    // LevelLoadManager will set it up
    }

    /// <summary>
    /// The pending value makes an UnpauseLevel call made before the next Update decline. The
    /// restart itself is queued only when the coroutine's wait ends.
    /// </summary>
    public void RequestToRestartLevel( float waitTime )
    {
        mNextState = GAMESTATE.GS_PENDING_RESTART;
        StartCoroutine( DelayRestartlevel( waitTime ) );
    }

    public void RequestToMainMenu(float waitTime)
    {
        StartCoroutine( DelayMainMenu( waitTime ) );            
    }

    /// <summary>
    /// Update applies this only if the state is not already paused.
    /// </summary>
    public void PauseLevel( )
    {
        mNextState = GAMESTATE.GS_PAUSED;
    }

    /// <summary>
    /// Acts immediately rather than through mNextState. It is a no-op unless paused, and also while
    /// an end or restart is pending.
    /// </summary>
    public void UnpauseLevel( )
    {
        if ( mState != GAMESTATE.GS_PAUSED )
        {
            return;
        }

        if ( mNextState == GAMESTATE.GS_ENDED || mState == GAMESTATE.GS_ENDED || mNextState == GAMESTATE.GS_PENDING_RESTART )
        {
            return ;
        }

        DoUnpauseInternal( );
    }

    /// <summary>
    /// Guarded so it runs once per scene load; StartLevel also calls it lazily. Until it has run,
    /// mEventDirector is null, so GetTotalStageEnemies returns 0 and campaign ticks are skipped.
    /// </summary>
    public void DoPostLoadSetup()
    {
        if ( mPostLoadSetupDone )
        {
            return;
        }

        mPostLoadSetupDone = true;
        


        // do managers setup. AFTER POST_LOAD_DONE
        for ( int i = 0, l = mManagers.Count; i < l; i++ )
        {
            mManagers[ i ].NInitialize( );
        }



        if ( mGameInstance.StageMode == NStageProfile.NStageMode.NSTAGE_MODE_CAMPAIGN )
        {
            GameObject obj = GameObject.Find( "EventDirector" );
            if ( obj != null )
            {
                mEventDirector = obj.GetComponent<EventDirector>( );
            }
        }

       
        // Spawns only when there is no player yet or the existing one is not spawned, so a player
        // restored earlier is reused.
        if ( mPlayer == null || mPlayer.IsSpawned == false )
        {
            SpawnPlayer();
        }
    }

    /// <summary>
    /// Each missing profile is logged and returns false before anything is spawned. An existing
    /// mPlayer is reused; otherwise the vehicle comes from the inventory manager by the active
    /// vehicle's info and is spawned at mPlayerSpawnPoint.
    /// </summary>
    bool SpawnPlayer()
    {
        NAppProfile profileApp = NAppProfile.GetInstance( );
        if ( profileApp == null )
        {
            Debug.LogError( "Unable to get NAppProfile" );
            return false;
        }

        NPlayerProfile profilePlayer = NAppProfile.GetInstance( ).ActivePlayerProfile;
        if ( profilePlayer == null )
        {
            Debug.LogError( "Unable to get NPlayerProfile" );
            return false;
        }

        NInventoryVehicleProfile profileVehicle = profilePlayer.ActiveVehicleProfile;
        if ( profileVehicle == null )
        {
            Debug.LogError( "Unable to get NInventoryVehicleProfile" );
            return false;
        }



        if ( mPlayer == null )
        {
            mPlayer = NInventoryManager.GetInstance( ).GetExistingVehicle( profileVehicle.VehicleInfo );
        }
        if ( mPlayer == null )
        {
            Debug.LogError("Unable to get PlayerController");
            return false;
        }

        mPlayer.Spawn( 0u, profileVehicle, mPlayerSpawnPoint );

        return true;
    }

    public void OnPlayerKilled( uint inPlayerNID )
    {
    }

    /// <summary>
    /// Averages timeScale / deltaTime over 0.5 game seconds. At 60 fps and scale 1, each frame adds
    /// about 60, so 30 frames give 1800 / 30 = 60. At scale 0.5, deltaTime halves as well, so the
    /// ratio still gives real frames per second.
    /// </summary>
    void UpdateFPS()
    {
        timeleft -= Time.deltaTime;
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if ( timeleft <= 0.0 )
        {
            if (mHUDManager != null)
            {
                mHUDManager.SetFPS( (int) (accum/frames) );
            }

            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }
    }



    // Start Player
    public void OnIntroFinished()
    {
        if ( mState == GAMESTATE.GS_INTRO_PLAY )
        {
            mNextState = GAMESTATE.GS_STARTING;
        }
    }


    /// <summary>
    /// Records the pause start in level time, enters GS_PAUSED (so mPrevState keeps the state that
    /// was paused), and freezes animated sprites and pooled objects.
    /// </summary>
    void DoPauseInternal()
    {
        // pause all the things
        Time.timeScale = 1.0f;
        mPauseTime = Time.timeSinceLevelLoad;
        
        SetStateInternal( GAMESTATE.GS_PAUSED );
        Messenger.Broadcast("Pause Level");     // managers should handle their own pausing

        tk2dAnimatedSprite.g_paused = true;
        NPool.GetInstance( ).PausePoolObjects();
    }

    void DoUnpauseInternal()
    {
        // unpause all things
        Time.timeScale = mGameTimeCurrent;

        // Time.timeSinceLevelLoad advances at scale 1 while paused, so this is the paused duration
        // in seconds. For example, paused at 42.0 and unpaused at 47.5 broadcasts 5.5.
        float unpauseTime = Time.timeSinceLevelLoad - mPauseTime;        
        NPool.GetInstance().UnpausePoolObjects();
        // mPrevState holds the state from before pausing, for example PLAYING, PAUSED and back to
        // PLAYING.
        SetStateInternal(mPrevState);           // restore to previous state         
        Messenger<float>.Broadcast("Unpause Level", unpauseTime);
        tk2dAnimatedSprite.g_paused = false;
    }

    // state changes
    void SetStateInternal( GAMESTATE newState )
    {
        // Every transition except the direct GS_STARTING assignment and LoadGame's restore goes
        // through here, so mPrevState tracks the state that was left.
        mPrevState = mState;
        mState = newState;
    }

    public GAMESTATE GameState
    {
        get { return mState; }
    }


    /// <summary>
    /// Fixed world rectangle, x from -140 to 140 and y from -90 to 100, independent of the camera.
    /// </summary>
    public float WorldMinY
    {
        get { return -90f; }
    }

    public float WorldMaxY
    {
        get { return 100f; }
    }

    public float WorldMinX
    {
        get { return -140f; }
    }

    public float WorldMaxX
    {
        get { return 140f; }
    }


    /// <summary>
    /// Picks a screen point to the right of centre and converts it through the main camera. On a
    /// 1024x768 screen, x lies in 512 to 742.4 and y in 211.2 to 556.8; the result's z is then set
    /// to -40.
    /// </summary>
    public static Vector3 GetRandomPositionAtRightHalfOfWorld()
    {
        float halfWidth = Camera.mainCamera.GetScreenWidth( ) * 0.5f;
        float halfHeight = Camera.mainCamera.GetScreenHeight( ) * 0.5f;

        float x = halfWidth + UnityEngine.Random.Range( 0, halfWidth * 0.45f );
        float y = halfHeight + UnityEngine.Random.Range( -halfHeight * 0.45f, halfHeight * 0.45f );

        Vector3 worldPos = Camera.mainCamera.ScreenToWorldPoint( new Vector3( x, y, 0 ) );
        worldPos.z = -40f;

        return worldPos;
    }

    /// <summary>
    /// x lies within 48% of the half width right of centre. y is placed in the vertical half
    /// opposite the current position: with a half height of 384 and a current screen y of 500, y
    /// lands in 211.2 to 384.
    /// </summary>
    public static Vector3 GetRandomPositionAtRightHalfOfWorldOppositeCurrent( Vector3 vCurrentWorldPos )
    {
        Vector3 screenPos = Camera.mainCamera.WorldToScreenPoint( vCurrentWorldPos );

        float halfWidth  = Camera.mainCamera.GetScreenWidth( ) * 0.5f;
        float halfHeight = Camera.mainCamera.GetScreenHeight( ) * 0.5f;

        float x = halfWidth  + UnityEngine.Random.Range( 0 ,  halfWidth * 0.48f );

        float y = UnityEngine.Random.Range( 0,  halfHeight * 0.45f );
        if ( screenPos.y >= halfHeight )
        {
            y = halfHeight - y;
        }
        else
        {
            y = halfHeight + y;
        }

        Vector3 worldPos = Camera.mainCamera.ScreenToWorldPoint( new Vector3( x, y, 0 ) );
        worldPos.z = -40f;

        return worldPos;
    }

  
    /// <summary>
    /// Returns false when a ray from the NGUI camera through the point hits a collider on the NGUI
    /// layer, that is when the touch lands on UI. The layer index is shifted into a one-bit mask
    /// for the raycast.
    /// </summary>
    public bool IsTouchValid( Vector2 pos )
    {
        Ray inputRay = mNGUICamera.ScreenPointToRay( pos );
        RaycastHit hitInfo;
        int ngui_layer = 1 << GameDirector.LayerNGUILayer;
        if (Physics.Raycast(inputRay.origin, inputRay.direction, out hitInfo, Mathf.Infinity, ngui_layer))
        {
            return false; // check ray cast
        }

        return true;
    }


    /// <summary>
    /// Each manager is looked up by its exact GameObject name, and a missing object or component
    /// leaves its field null and keeps it out of mManagers. The training director is also kept out
    /// of the list; Update ticks it directly, only while playing.
    /// </summary>
    void FindManagers()
    {
        GameObject obj = GameObject.Find( "LevelData" );
        if ( obj != null )
        {
            mLevelData = obj.GetComponent<NLevelData>( );
        }

        if ( mLevelData == null )
        {
            Debug.LogError( "LevelData not found in level" );
        }


        // List order is the tick, initialise and shutdown order: audio, wave, AI, survival, item, HUD.
        // The controller manager is not in the list and is never ticked.
        mManagers = new List<NManager>( );

        obj = GameObject.Find( "PFAudioManager" );
        if ( obj != null )
        {
            mAudioManager = obj.GetComponent<AudioManager>( );
            if ( mAudioManager != null )
            {
                mManagers.Add( mAudioManager );
            }
        }

        obj = GameObject.Find( "WaveManager" );
        if ( obj != null )
        {
            mWaveManager = obj.GetComponent<WaveManager>();
            if ( mWaveManager != null )
            {
                mManagers.Add(mWaveManager);
            }
        }
        obj = GameObject.Find( "AIDirector" );
        if ( obj != null && obj.GetComponent<AIDirector>( ) != null )
        {
            mManagers.Add( obj.GetComponent<AIDirector>( ) );
        }
        obj = GameObject.Find( "SurvivalManager" );
        if ( obj != null )
        {
            mSurvivalManager = obj.GetComponent<SurvivalManager>( );
            if ( mSurvivalManager != null )
            {
                mManagers.Add( mSurvivalManager );
            }
        }
        obj = GameObject.Find( "PFItemManager" );
        if ( obj != null )
        {
            mItemManager = obj.GetComponent<ItemManager>( );
            if ( mItemManager != null )
            {
                mManagers.Add( mItemManager );
            }
        }
        obj = GameObject.Find( "HUDManager" );
        if ( obj != null )
        {
            mHUDManager = obj.GetComponent<HUDManager>( );
            if ( mHUDManager != null )
            {
                mManagers.Add( mHUDManager );
            }
        }

        obj = GameObject.Find( "ControllerManager" );
        if ( obj != null )
        {
            mControllerManager = obj.GetComponent<NControllerManager>( );
        }

        obj = GameObject.Find( "TrainingDirector" );
        if ( obj != null )
        {
            mTrainingDirector = obj.GetComponent<TrainingDirector>( );
        }
    }

    /// <summary>
    /// Does nothing when the pool returns no object. The explosion's z is forced to -30 whatever
    /// the input position.
    /// </summary>
    public void SpawnExplosion(string explosionPrefab, Vector3 position, float explosionScale)
    {
        NPool pool = NPool.GetInstance();
        NPoolGameObj poolGameObj = pool.GetFreeObject( explosionPrefab, true );
        if ( poolGameObj != null )
        {
            FXExplosion explosionFX = poolGameObj.CachedGameObject.GetComponent<FXExplosion>();
            Vector3 explPosition = position;
            explPosition.z = -30f;
            explosionFX.Spawn( 0u, explPosition, explosionScale );
        }
    }


    public void SetAllowPlayerInput( bool enabled )
    {
        if (mPlayer != null)
        {
            mPlayer.InputControlAllowed = enabled;
        }
    }

    public void ShakeCamera( Vector3 amount, float time )
    {
        // Uses iTween to shake the main camera's position by the given amount over the given time.
        iTween.ShakePosition( Camera.mainCamera.gameObject, amount, time );
    }

    public void zoomCamera( float fov )
    {
        // The value is written to the main camera's orthographicSize.
        Camera.mainCamera.orthographicSize = fov;
    }

    // Do NOT manage Time.timeScale outside of GameDirector
    public void SetGameTimeScale( float newValue, float targetValue, float increment )
    {
        // Ignored unless playing. The scale applies immediately, then Update ramps it toward the
        // target and afterwards back to 1, as traced in Update.
        if ( !IsGamePlaying )
        {
            return;
        }

        mGameTimeCurrent = newValue;
        mGameTimeTarget = targetValue;
        mGameTimeIncrement = increment;
        Time.timeScale = mGameTimeCurrent;
    }

    // reset time scale to 1
    // Do NOT manage Time.timeScale outside of GameDirector
    public void ResetTimeScale( )
    {
        // Current and target both become 1, so Update's ramp block stops running.
        mGameTimeCurrent = 1f;
        mGameTimeTarget = 1f;
        mGameTimeIncrement = 0.01f;
        Time.timeScale = mGameTimeCurrent;
    }

    void OnApplicationPause(bool bPause)
    {
        // Unity calls this when the app is suspended or resumed. During play it opens the pause
        // menu on suspend.
        if ( bPause && IsGamePlaying && !IsPaused )
        {
            mHUDManager.LaunchPauseMenu();
        }
    }

    void OnApplicationFocus(bool bFocus)
    {
        // Losing focus during play opens the pause menu, just as suspending does.
        if ( !bFocus && IsGamePlaying && !IsPaused )
        {
            mHUDManager.LaunchPauseMenu();
        }
    }

}

/*
 * Runs every child parallax layer from level messages. On level start (or intro wait) it measures
 * the screen edges in world space at the near clip plane. It then gives each layer a scroll ratio
 * from its z distance and spawns it. On each unpaused frame Update eases a 0 to 1 scroll speed up
 * while scrolling is on and down while it is off, and passes mMasterHorizontalScroll times the
 * frame delta times that speed to every layer. mLevelStarted keeps the layers from being spawned
 * twice when both intro-wait and start messages arrive, and level end clears it.
 */
using UnityEngine;

public class NParallaxManager : NGameObject
{
    private bool mLevelStarted;
    
    public float mMasterHorizontalScroll;

    private NParallaxLayer[] mLayers;
    private int mLayerCount;

    public float mMaxDepth;
    
    private float mLeftEdge;
    private float mRightEdge;
    
    private bool mLevelScrollOn;
    private float mScrollSpeed;

    public override void Awake()
    {
        base.Awake();
        
        Messenger.AddListener("Start Intro Wait", new Callback(OnStartIntroWait));
        Messenger.AddListener("Start Level", new Callback(OnStartLevel));
        Messenger.AddListener("Level Ended", new Callback(OnEndLevel));
        Messenger.AddListener("Start Level Scroll", new Callback(OnStartLevelScroll));
        Messenger.AddListener("Stop Level Scroll", new Callback(OnStopLevelScroll));

        mLevelStarted = false;
        mLevelScrollOn = false;
        mScrollSpeed = 0.0f;
    }

    void OnDestroy()
    {
        Messenger.RemoveListener("Start Intro Wait", new Callback(OnStartIntroWait));
        Messenger.RemoveListener("Start Level", new Callback(OnStartLevel));
        Messenger.RemoveListener("Level Ended", new Callback(OnEndLevel));
        Messenger.RemoveListener("Start Level Scroll", new Callback(OnStartLevelScroll));
        Messenger.RemoveListener("Stop Level Scroll", new Callback(OnStopLevelScroll));
    }

    public void OnStartIntroWait()
    {
        OnStartLevel();
    }

    public void OnStartLevel()
    {
        // Layers are already spawned for this level, so nothing is measured or spawned again until
        // OnEndLevel clears the flag.
        if (mLevelStarted == true)
        {
            return;
        }
        
// Screen world boundaries
        Vector3 screenLeft = Camera.mainCamera.ScreenToWorldPoint(new Vector3(0,0,Camera.mainCamera.nearClipPlane));
        Vector3 screenRight = Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width,0,Camera.mainCamera.nearClipPlane));
        
        mLeftEdge = screenLeft.x;
        mRightEdge = screenRight.x;
        
        // Parallax effect
        float zPos = transform.position.z;
        mLayers = gameObject.GetComponentsInChildren<NParallaxLayer>();
        
        mLayerCount = mLayers.Length;
        
        for (int i = 0; i < mLayerCount; ++i)
        {
            // The ratio falls linearly with depth, clamped at mMaxDepth. With mMaxDepth 100, a
            // layer 25 away gets 0.75, and one 100 or more away gets 0 and stands still.
            float dist = Mathf.Abs(zPos - mLayers[i].transform.position.z);
            dist = Mathf.Min(dist, mMaxDepth);
            float scrollRatio = 1.0f - dist/mMaxDepth;
            mLayers[i].Spawn(NID, scrollRatio, mLeftEdge, mRightEdge);
        }
        
        mLevelStarted = true;
    }

    public void OnEndLevel()
    {
        mLevelStarted = false;
    }
    
    // Execute this to start scrolling the parallax
    public void OnStartLevelScroll()
    {
        mLevelScrollOn = true;
        // Resetting to 0 makes scrolling ramp up from rest.
        mScrollSpeed = 0.0f;
    }
    
    public void OnStopLevelScroll()
    {
        mLevelScrollOn = false;
        // Stopping sets speed to 1 so Update eases it down to 0 after a total of 1 unit of
        // GameDeltaTime.
        mScrollSpeed = 1.0f;
    }
    
    // Update is called once per frame
    void Update ()
    {
        if (mLevelStarted == false)
        {
            return;
        }

        if (GameDirector.GetInstance().IsPaused == true)
        {
            return;
        }

        if(mLevelScrollOn == true)
        {
            if(mScrollSpeed < 1.0f)
            {
                // Speed rises by the frame's game delta, capped at 1, so a full ramp takes 1 unit
                // of game time.
                mScrollSpeed = Mathf.Min(mScrollSpeed + GameDirector.GameDeltaTime, 1.0f);     
            }
        }
        else
        {
            if(mScrollSpeed > 0.0f)
            {
                mScrollSpeed = Mathf.Max(mScrollSpeed - GameDirector.GameDeltaTime, 0.0f);     
            }
            else
            {
                // Once stopped and at rest, layers are not updated at all, so tile effects driven
                // by layer ticks also pause.
                return;
            }
        }
        
        float deltaScrollX = GameDirector.GameDeltaTime * mScrollSpeed;

        for (int i = 0; i < mLayerCount; ++i)
        {
            // With a master scroll of 20, a delta of 0.016 and speed 0.5, each layer receives 0.16
            // before applying its own ratio.
            mLayers[i].UpdateScroll(mMasterHorizontalScroll * deltaScrollX);
        }
    }
}

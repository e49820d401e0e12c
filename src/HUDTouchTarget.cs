/*
 * Drives a spinning on-screen touch marker that shows a free look (green, larger arrows) or a
 * locked look (red, smaller arrows). Init caches references and hides the object. EnableTarget
 * shows it, starts a shrinking scale tween and forces the free look. DisableTarget stops the tween
 * and hides it. Locking is a per-frame request: RequestLockedState sets a flag that LateUpdate
 * applies and then clears, so the marker returns to free on any frame without a fresh request.
 */
using UnityEngine;

[AddComponentMenu( "Touch Target Scale" )]
public class HUDTouchTarget : MonoBehaviour 
{
    public float scaleAmount = 0.05f;
    public float rotateAmount = 360.0f;
    public float duration = 0.5f;
    public Transform tweenTarget;

    private Vector3 mScale;
    private Vector3 mTargetScale;
    private TweenScale mTweenScale;
    private Quaternion mRot;

    public UISprite mUISpriteCircle;	
    public UISprite mUISpriteArrows;
    private Transform mUISpriteArrowsTransform;
    /// <summary>
    /// Tracks which look is applied, so the state setters only rewrite colour and scale when the
    /// state actually changes.
    /// </summary>
    private bool mLockedState;
    private bool mPendingLockedState;

    private Transform mTransform;
    public Transform transform
    {
        get
        {
            if( mTransform == null )
            {
                mTransform = GetComponent<Transform>();
            }

            return mTransform;
        }
    }

    private GameObject mCachedGameObject;
    public GameObject CachedGameObject
    {
        get
        {
            if( mCachedGameObject == null )
            {
                mCachedGameObject = gameObject;
            }

            return mCachedGameObject;
        }
    }

    public bool Active
    {
        get
        {
            return CachedGameObject.activeSelf;
        }
    }

    public void Init()
    {
        // Init must run before EnableTarget, because the state setters rely on this cached
        // transform.
        mUISpriteArrowsTransform = mUISpriteArrows.transform;

        if( tweenTarget == null )
        {
            tweenTarget = transform;
        }

        mScale = tweenTarget.localScale;
        // With scaleAmount 0.05, a starting scale of (1,1,1) gives a tween goal of
        // (0.05,0.05,0.05).
        mTargetScale = mScale * scaleAmount;

        CachedGameObject.SetActive( false );
    }

    public void EnableTarget()
    {
        CachedGameObject.SetActive( true );
        StartAnim();
        // Marking it locked first lets the guard in SetTargetFreeState pass, which forces the free
        // look even if it was already showing.
        mLockedState = true;
        mPendingLockedState = false;
        SetTargetFreeState();
    }
	
    public void DisableTarget()
    {
        StopAnim();
        CachedGameObject.SetActive( false );
    }

    void StartAnim()
    {
        mTweenScale = TweenScale.Begin( tweenTarget.gameObject, duration, mTargetScale );
        mTweenScale.method = UITweener.Method.EaseOut;
    }

    void StopAnim()
    {
        if( mTweenScale != null )
        {
            mTweenScale.Reset();
            mTweenScale = null;
        }

        // Restores the scale captured in Init.
        transform.localScale = mScale;
    }

    void SetTargetFreeState()
    {
        if( mLockedState )
        {
            Vector3 uiLocalScale = mUISpriteArrowsTransform.localScale;
            uiLocalScale.x = 65.0f;
            uiLocalScale.y = 65.0f;		
            mUISpriteArrowsTransform.localScale = uiLocalScale;
            mUISpriteArrows.color = Color.green;
            mUISpriteCircle.color = Color.green;
            mLockedState = false;
        }
    }

    void SetTargetLockedState()
    {
        if( !mLockedState )
        {
            Vector3 uiLocalScale = mUISpriteArrowsTransform.localScale;
            uiLocalScale.x = 50.0f;
            uiLocalScale.y = 50.0f;		
            mUISpriteArrowsTransform.localScale = uiLocalScale;
            mUISpriteArrows.color = Color.red;
            mUISpriteCircle.color = Color.red;
            mLockedState = true;
        }
    }

	// Update is called once per frame
	void Update() 
    {
        if( CachedGameObject.activeSelf ) 
        {
            // One full turn per second about z.
            transform.Rotate( 0, 0, Time.deltaTime * 360.0f );
        }
    }

    void LateUpdate()
    {
        if( mPendingLockedState )
        {
            SetTargetLockedState();
        }
        else
        {
            SetTargetFreeState();
        }

        // Clearing here means the lock lasts only while RequestLockedState is called again each
        // frame before LateUpdate.
        mPendingLockedState = false;
    }

    public void RequestLockedState()
    {
        mPendingLockedState = true;
    }
}

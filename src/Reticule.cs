/*
 * Places a pooled marker over a moving target. Each Tick maps the target's world position through
 * the game camera's viewport into the UI camera's space. Spawn parents the marker, subscribes to
 * target and missile destruction messages, and plays a half-second shrink-and-unspin intro.
 * Destroy stops the tweens and unsubscribes, so each Spawn needs a matching Destroy. Tick returns
 * false once either message has cleared the target.
 */
using UnityEngine;

public class Reticule : NPoolGameObj
{
    
    private DamagebleTarget mTarget;
    private uint mMissileNID;
    private Vector3 mMaxScale;
    private Vector3 mMinScale;
    private TweenScale mTweenScale;
	private TweenRotation mTweenRotation;
    private Camera mGameCam;
    private Camera mUICam;
    private float mLifeCountdown;

    public uint MissileNID
    {
        get
        {
            return mMissileNID;
        }
        set
        {
            mMissileNID = value;
        }
    }

    public override void Awake() 
    {
        base.Awake();
        mMinScale = CachedGameObject.transform.localScale;
        // Spawn starts at five times the prefab scale and tweens down to it; for example, a scale
        // of 2 opens at 10.
        mMaxScale = mMinScale * 5.0f;
    }

    public virtual void Spawn( GameObject parentGO, uint inParentNID, DamagebleTarget inDamageableTarget, uint inMissileNID )
    {
        base.Spawn( inParentNID );

        mTarget = inDamageableTarget;
        mMissileNID = inMissileNID;

        // Listeners are added on each spawn and removed in Destroy; without Destroy, a pooled
        // instance would keep reacting to later messages.
        Messenger<uint>.AddListener( "Target Destroyed", OnTargetDestroyed );
        Messenger<uint, uint>.AddListener( "Missile Destroyed", OnMissileDestroyed );

        mGameCam = NGUITools.FindCameraForLayer( mTarget.CachedGameObject.layer );
        mUICam = NGUITools.FindCameraForLayer( CachedGameObject.layer );

        transform.parent = parentGO.transform;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.Euler( 0.0f, 0.0f, 180.0f );
        transform.localScale = mMaxScale;
        mTweenScale = TweenScale.Begin( CachedGameObject, 0.5f, mMinScale );
        mTweenScale.method = UITweener.Method.EaseOut;
		mTweenRotation = TweenRotation.Begin( CachedGameObject, 0.5f, Quaternion.identity );
		mTweenRotation.method = UITweener.Method.EaseOut;
        UpdateWithTargetPosition();
        // A negative countdown skips the timer branch in Tick, so only losing the target or the
        // missile ends the reticule.
        mLifeCountdown = -1.0f;
    }

    public override void Destroy()
    {
        if( mTweenScale != null )
        {
            mTweenScale.Reset();
            mTweenScale = null;
        }
		
		if( mTweenRotation != null )
		{
			mTweenRotation.Reset();
			mTweenRotation = null;
		}

        Messenger<uint>.RemoveListener( "Target Destroyed", OnTargetDestroyed );
        Messenger<uint, uint>.RemoveListener( "Missile Destroyed", OnMissileDestroyed );

        mTarget = null;
        mMissileNID = 0;
        base.Destroy();
    }

    public override bool Tick()
    {
        if( mTarget != null )
        {
            UpdateWithTargetPosition();

            if( mLifeCountdown > 0.0f )
            {
                mLifeCountdown -= GameDirector.GameDeltaTime;
                // For example, 0.3 left with a 0.5 step gives -0.2 and returns false.
                return mLifeCountdown > 0.0f;
            }

            return true;
        }

        return false;
    }

    void UpdateWithTargetPosition()
    {
        Vector3 newPos = mGameCam.WorldToViewportPoint( mTarget.transform.position );
        newPos = mUICam.ViewportToWorldPoint( newPos );
        // Keeping the current z preserves the reticule's depth in the UI; only x and y follow the
        // target.
        newPos.z = transform.position.z;
        transform.position = newPos;
    }

    void OnTargetDestroyed( uint inTargetNID )
    {
        if( mTarget != null )
        {
            if( mTarget.NID == inTargetNID )
            {
                mTarget = null;
            }
        }
    }

    void OnMissileDestroyed( uint inMissileNID, uint inParentNID )
    {
        // Only the missile id is compared; the parent id is ignored.
        if( inMissileNID == mMissileNID )
        {
            mTarget = null;
            mMissileNID = 0;
        }
    }

    void SetLifeTimer( float lifeTimer )
    {
        mLifeCountdown = lifeTimer;
    }
}

/*
 * Places a pooled marker over a target. Each Tick maps the target's world position through the
 * game camera's viewport into the UI camera's space. Spawn plays a half-second shrink-and-unspin
 * intro and starts a life timer. Tick keeps the marker alive until a destruction message clears
 * the target or the timer runs out, and it fades the sprite over the last four seconds.
 */
using UnityEngine;

public class TargetReticule : NPoolGameObj
{
    private DamagebleTarget mTarget;
    private Vector3 mMaxScale;
    private Vector3 mMinScale;
    private TweenScale mTweenScale;
	private TweenRotation mTweenRotation;
    private Camera mGameCam;
    private Camera mUICam;
    private float mLifeCountdown;
    public UISprite mSpriteReticule;

    public override void Awake() 
    {
        base.Awake();
        mMinScale = CachedGameObject.transform.localScale;
        mMaxScale = mMinScale * 5.0f;
    }

    public virtual void Spawn( GameObject parentGO, uint inParentNID, DamagebleTarget inDamageableTarget, float lifeTimer )
    {
        base.Spawn( inParentNID );

        mTarget = inDamageableTarget;

        Messenger<uint>.AddListener( "Target Destroyed", OnTargetDestroyed );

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
        // A lifeTimer of zero or less disables the timeout, leaving only target destruction to end
        // the reticule.
        mLifeCountdown = lifeTimer;
        Color col = mSpriteReticule.color;
        // Restores full opacity, since a reused instance may still carry the faded alpha from its
        // last life.
        col.a = 1.0f;
        mSpriteReticule.color = col;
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

        // Unsubscribing here pairs with the listener added in Spawn.
        Messenger<uint>.RemoveListener( "Target Destroyed", OnTargetDestroyed );

        mTarget = null;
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

                // Alpha is the remaining fraction of the final four seconds: 2.0 left gives 0.5,
                // and anything above 4.0 leaves the sprite untouched.
                if( mLifeCountdown > 0.0f && mLifeCountdown <= 4.0f )
                {
                    Color col = mSpriteReticule.color;
                    col.a = mLifeCountdown / 4.0f;
                    mSpriteReticule.color = col;                
                }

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
        // Keeps the reticule's own z so only x and y follow the target.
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
}

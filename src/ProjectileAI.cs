/*
 * Base life cycle for pooled projectiles: Spawn puts one into the live state, and Tick ages it and
 * calls the subclass's UpdateLiveState each frame. Once age reaches the lifetime, or a subclass
 * ends it early, it waits mStateWait seconds in dead-wait, then becomes disabled with its collider
 * switched off.
 */
using UnityEngine;

public class ProjectileAI : NPoolGameObj
{
    public enum ProjectileState
    {
        PS_DISABLED,
        PS_LIVE,
        PS_DEADWAIT,
    }

    public enum DAMAGE_AFFECTS
    {
        DA_PLAYER,
        DA_ALIENS,
        DA_ALL,
    }
	
	protected int mDamage;
    protected float mSpeed;
    protected float mLifeTime;
    protected float mAge;
    protected DAMAGE_AFFECTS mDamageAffects;
    protected ProjectileState mState;
	
	public float mStateWait;
	protected float mStateWaitTime;
	
	protected bool mIsPlayerWeapon;
	protected bool mHitTarget;
	
    public override void Awake()
    {
        base.Awake();
    }
	
    public virtual void Spawn(uint inParentNID, Vector3 inPos, int inDamage, float inSpeed, float inLifeTime,
            DAMAGE_AFFECTS inDamageAffects, bool inIsPlayerWeapon )
    {
        transform.position = inPos;
        base.Spawn(inParentNID);

        mDamageAffects = inDamageAffects;
		mDamage = inDamage;
        mSpeed = inSpeed;
        mLifeTime = inLifeTime;
        mAge = 0.0f;
		mHitTarget = false;
        
        mState = ProjectileState.PS_LIVE;
		mStateWaitTime = mStateWait;
		
		mIsPlayerWeapon = inIsPlayerWeapon;
		
		if ( collider != null )
		{
			collider.enabled = true;
		}
    }
	
	public override void Destroy()
	{
		mState = ProjectileState.PS_DISABLED;
		mStateWaitTime = 0.0f;
		base.Destroy();
	}
    

    public override bool Tick()
    {
        // Tick returns false on the frame the dead-wait countdown runs out and whenever it is
        // called while disabled. For example, with mStateWait at 1.5, that frame comes about 1.5
        // seconds of Time.deltaTime after dead-wait starts.
        if ( mState == ProjectileState.PS_DEADWAIT )
		{
			mStateWaitTime -= Time.deltaTime;
			if ( mStateWaitTime <= 0.0f )
			{
				GoToDisabledState();
				return false;
			}
		}
		else if ( mState == ProjectileState.PS_LIVE )
        {
            mAge += Time.deltaTime;
            if( mAge >= mLifeTime )
            {
				GoToDeadWait();
                return true;
            }
			
			return UpdateLiveState();						
        }
		else if( mState == ProjectileState.PS_DISABLED )
		{
			Debug.LogError( "Projectile should not be Ticked in this state" );
			return false;
		}
		
		return true;
    }
	
	protected virtual bool UpdateLiveState()
	{
		return true;
	}
	
	
	protected virtual void GoToDeadWait()
	{
		mState = ProjectileState.PS_DEADWAIT;
		// Subclasses set mStateWait before calling this, because the countdown is copied from it
		// here.
		mStateWaitTime = mStateWait;
	}
	

	protected virtual void GoToDisabledState()
	{
		mState = ProjectileState.PS_DISABLED;
		if ( collider != null )
		{
			collider.enabled = false;
		}
	}
}

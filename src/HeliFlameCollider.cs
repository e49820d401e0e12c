/*
 * Switches the flame's trigger volume on and off for a helicopter flamethrower and reports each
 * collider it overlaps back to that flamethrower. Spawn must come first: it records the parent and
 * finds the BoxCollider, leaving it disabled. TurnOnFlame activates the object and grows the
 * collider from a small box to a long one over half a second. TurnOffFlame hides the object and
 * disables the collider again.
 */
using UnityEngine;

public class HeliFlameCollider : MonoBehaviour
{
	private	HeliFlameThrower	mParentFlameThrower = null;
	private	bool			mFlameOn = false;

	private Vector3 mColliderStartScale = new Vector3(1.0f, 1.0f, 1.0f);
	private Vector3 mColliderEndScale = new Vector3(5.0f, 45.0f, 10.0f);
	private Vector3 mColliderStartPos = new Vector3(0.0f, -0.3231694f, 0.05696119f);
	private Vector3 mColliderEndPos = new Vector3(0.0f, -2.325752f, -0.03204532f);

	private BoxCollider
		mCollider = null;

	private	Transform	mTransform		= null;
	private	GameObject	mCachedGameObject	= null;

	public bool
		FlameOn
	{
		get { return mFlameOn; }
	}

	/// <summary>
	/// Caches the Transform lookup on first access and hides the inherited transform property.
	/// </summary>
	public new Transform transform
	{
		get
		{
			if ( mTransform == null )
				mTransform	= GetComponent<Transform>();
			return( mTransform );
		}
	}

	public GameObject
		CachedGameObject
	{
		get
		{
			if ( mCachedGameObject == null )
				mCachedGameObject	= gameObject;

			return( mCachedGameObject );
		}
	}
	public void Spawn( HeliFlameThrower inParent )
	{
		mParentFlameThrower	= inParent;

		mFlameOn		= false;

		mCollider		= GetComponent<BoxCollider>();
		if ( mCollider != null )
			this.mCollider.enabled	= false;
	}

	public void TurnOnFlame()
	{
		// Calls made while the flame is already on do nothing, so the grow tween is not restarted.
		if ( mFlameOn == false )
		{
			mFlameOn = true;

			NGUITools.SetActive( CachedGameObject, true );
			if ( mCollider != null )
			{
				this.mCollider.enabled	= true;
				Transform colliderTransform = this.mCollider.transform;
				colliderTransform.localScale	= mColliderStartScale;
				colliderTransform.localPosition	= mColliderStartPos;
				TweenScale ts	= TweenScale.Begin(this.mCollider.gameObject, 0.5f, mColliderEndScale);
				ts.method	= UITweener.Method.EaseIn;
				TweenPosition tp	= TweenPosition.Begin(this.mCollider.gameObject, 0.5f, mColliderEndPos);
				tp.method	= UITweener.Method.EaseIn;
			}
		}
	}

	public void TurnOffFlame()
	{
		mFlameOn	= false;

		NGUITools.SetActive( CachedGameObject, false );
		if ( mCollider != null )
			this.mCollider.enabled	= false;
	}

	private void OnTriggerStay ( Collider other )
	{
		// For each physics step an overlap lasts, the parent runs its targetting with a zero
		// vector.
		if ( mParentFlameThrower != null )
			mParentFlameThrower.DoManualTargetting( other, Vector3.zero );	// because we manage firing manually for the heli flame..
	}
}

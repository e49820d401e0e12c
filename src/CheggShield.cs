/*
 * Grows or shrinks the boss shield with a scale tween and marks each listed special damage target
 * as shielded while active. Activate grows from mMinScale to mMaxScale. Deactivate shrinks to a
 * quarter of mMinScale, and EndDepleteShield turns the object off when that tween ends. The state
 * guard makes repeat calls do nothing. The first call of either method always runs, because the
 * state starts as SHIELD_NONE.
 */
using UnityEngine;
using System.Collections.Generic;

public class CheggShield : MonoBehaviour
{
	private enum CHEGG_SHIELD_STATE {
		SHIELD_NONE,
		SHIELD_DISABLED,
		SHIELD_ACTIVE,
	};
	
	// Local Static things
	private TweenScale mTweenScale;
	public Vector3 mMinScale;
	public Vector3 mMaxScale;
	public float mScaleDuration;
	private CHEGG_SHIELD_STATE mShieldState;
	
	// Cached fields
	private Transform mTransform;
	private GameObject mCachedGameObject;
	
	// Have to exposed this for swapping activation and deactivation
	public GameObject mShieldObject;
	
	/// <summary>
	/// Hides the inherited transform with a cached lookup.
	/// </summary>
	public Transform transform {
		get {
			if (mTransform == null) {
				mTransform = GetComponent<Transform>();
			}
			return mTransform;
		}
	}
	
	public GameObject CachedGameObject {
		get {
			if (mCachedGameObject == null) {
				mCachedGameObject = gameObject;
			}
			return mCachedGameObject;
		}
	}
	
	public List<SpecialDamageableTarget> mSpecialDamageTargets = new List<SpecialDamageableTarget>();
	public void Activate()
	{
		if (mShieldState == CHEGG_SHIELD_STATE.SHIELD_ACTIVE)
			return;
		mShieldState = CHEGG_SHIELD_STATE.SHIELD_ACTIVE;
		NGUITools.SetActive(gameObject, true);
		transform.localScale = mMinScale;
		// The previous tween is reset before a new one begins, so growing and shrinking do not
		// overlap.
		if (mTweenScale != null)
			mTweenScale.Reset();
		mTweenScale = TweenScale.Begin(CachedGameObject, mScaleDuration, mMaxScale);
		mTweenScale.method = UITweener.Method.EaseOut;
		mTweenScale.eventReceiver = CachedGameObject;
		mTweenScale.callWhenFinished = "StartDepleteShield";
		mShieldObject.SetActive(true);
		for (int i = 0, c = mSpecialDamageTargets.Count; i < c; ++i) {
			mSpecialDamageTargets[i].mShielded = true;
		}
	}
	
	public void Deactivate()
	{
		if (mShieldState == CHEGG_SHIELD_STATE.SHIELD_DISABLED)
			return;
		mShieldState = CHEGG_SHIELD_STATE.SHIELD_DISABLED;
		if (mTweenScale != null)
			mTweenScale.Reset();
		// With mMinScale (1,1,1), this shrinks to (0.25,0.25,0.25) before the object is turned
		// off.
		mTweenScale = TweenScale.Begin(CachedGameObject, mScaleDuration, mMinScale * 0.25f);
		mTweenScale.method = UITweener.Method.EaseOut;
		mTweenScale.eventReceiver = CachedGameObject;
		mTweenScale.callWhenFinished = "EndDepleteShield";
		for (int i = 0, c = mSpecialDamageTargets.Count; i < c; ++i) {
			mSpecialDamageTargets[i].mShielded = false;
		}
		mShieldObject.SetActive(false);
	}
	
	private void EndDepleteShield()
	{
		NGUITools.SetActive(gameObject, false);
	}
	
	public void Tick()
	{
		
	}
}

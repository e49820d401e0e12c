/*
 * Acts as an on-screen analog stick. Presses and drags become a direction and strength clamped to
 * mMaxRadius, and the inner knob is moved to follow. Unlike the vertical button, it uses both
 * axes, and the knob is recentered on release.
 */
using UnityEngine;

public class DPadLogic : MonoBehaviour
{
	public GameObject mInner;
	public float mMaxRadius;
	public int mLastTouchID;
	public float mTouchTime;
	
	bool mTouchStarted = false;
	float mMagnitude = 0.0f;
	Vector2 mOffsetDir = new Vector2();
	float mOffsetRatio = 0.0f;
	
	public bool IsPressed { get { return mTouchStarted; } }
	public float OffsetRatio { get { return mOffsetRatio; } }
	public Vector2 OffsetDir { get { return mOffsetDir; } }
	
	// Use this for initialization
	void Start ()
	{
		ResetTouch();
	}
	
	public void ResetTouch()
	{	
		mLastTouchID = -1;
		mTouchTime = 0.0f;
		mTouchStarted = false;
		mMagnitude = 0.0f;
		mOffsetDir.x = 0.0f;
		mOffsetDir.y = 0.0f;
		mOffsetRatio = 0.0f;
		mInner.transform.localPosition = Vector3.zero;
	}
	
	protected void OnPress(bool isPressed)
    {
		mTouchStarted = isPressed;
		
		if (mTouchStarted == false)
		{
			ResetTouch();
			return;
		}
		else
		{
			UpdateTouchPos(UICamera.currentTouch.pos);
			
			mLastTouchID = UICamera.currentTouchID;
		}
    }
	
	protected void OnDrag(Vector2 delta)
	{
        if (mTouchStarted == true)
		{
			UpdateTouchPos(UICamera.currentTouch.pos);
			
			mLastTouchID = UICamera.currentTouchID;
		}
	}
	
	/// <summary>
	/// Example: with mMaxRadius 40 and a touch at local (60, 80, 0), the magnitude 100 is clamped
	/// to 40 and the ratio is 1. OffsetDir becomes (0.6, 0.8) and the knob sits at (24, 32).
	/// </summary>
	void UpdateTouchPos(Vector2 touchPos)
	{
		Vector3 scrPos = new Vector3(touchPos.x,touchPos.y,0.0f);
		// UI space - world space
		Vector3 worldPos = GameDirector.GetInstance().NHUD.UICam.camera.ScreenToWorldPoint(scrPos);
		// UI space to world any parent space
		Vector3 localPos = gameObject.transform.worldToLocalMatrix.MultiplyPoint(worldPos);
		
		mMagnitude = localPos.magnitude;
		
		if (mMagnitude > mMaxRadius)
		{
			mMagnitude = mMaxRadius;
			mOffsetRatio = 1.0f;
		}
		else
		{
			mOffsetRatio = mMagnitude / mMaxRadius;
		}
		
		localPos.Normalize();
		mOffsetDir = localPos * mOffsetRatio;
		
		// The knob moves by the clamped magnitude, so it stays within mMaxRadius of the center.
		mInner.transform.localPosition = localPos * mMagnitude;
	}
}

/*
 * Turns presses and drags on a vertical button into a clamped up/down offset and tints its up or
 * down sprite to match. NGUI's UICamera sends OnPress and OnDrag; both pass the current touch
 * position to UpdateTouchPos. OnPress(false) clears all state through ResetTouch. Other code reads
 * IsPressed, OffsetRatio and OffsetDir.
 */
using UnityEngine;

public class ButtonInputLogic : MonoBehaviour
{
	public float mMaxRadius;
	public GameObject mInner;
	public UISprite mInnerUp;
	public UISprite mInnerDown;
	
	private Vector2 mStartingTouchPos;
	private bool mTouchStarted = false;
	private float mMagnitude = 0.0f;
	private Vector2 mOffsetDir = new Vector2();
	private float mOffsetRatio = 0.0f;
	public int mLastTouchID;
	public float mTouchTime = 0.0f;
	
	public float OffsetRatio { get { return mOffsetRatio; } }
	public Vector2 OffsetDir { get { return mOffsetDir; } }
	public bool IsPressed { get { return mTouchStarted; } }
	
	// Use this for initialization
	void Start ()
	{
		ResetTouch();
	}
	
	/// <summary>
	/// Returns to the idle state: no touch ID (-1), zero offsets and both sprites in the untinted
	/// color.
	/// </summary>
	public void ResetTouch()
	{	
		mTouchStarted = false;
		mMagnitude = 0.0f;
		mOffsetDir.x = 0.0f;
		mOffsetDir.y = 0.0f;
		mOffsetRatio = 0.0f;
		mTouchTime = 0.0f;
		mLastTouchID = -1;
		
		mInnerUp.color = new Color(1.0f,1.0f,1.0f,0.69411767f);
		mInnerDown.color = new Color(1.0f,1.0f,1.0f,0.69411767f);
	}
	
	protected void OnPress(bool isPressed)
    {
		mTouchStarted = isPressed;
		
		if (mTouchStarted == false)
		{
			ResetTouch();
			return;
		}
		
		UpdateTouchPos(UICamera.currentTouch.pos);
		mLastTouchID = UICamera.currentTouchID;
    }
	
	/// <summary>
	/// Maps the screen touch into this object's local space, then scales the direction by how far
	/// the touch is from the origin relative to mMaxRadius.
	/// </summary>
	void UpdateTouchPos(Vector2 touchPos)
	{
		Vector3 scrPos = new Vector3(touchPos.x,touchPos.y,0.0f);
		// UI space - world space
		Vector3 worldPos = GameDirector.GetInstance().NHUD.UICam.camera.ScreenToWorldPoint(scrPos);
		// UI space to world any parent space
		Vector3 localPos = gameObject.transform.worldToLocalMatrix.MultiplyPoint(worldPos);
		
		// Only use horz component
		localPos.x = 0.0f;
		
		mMagnitude = localPos.magnitude;
		
		// Beyond mMaxRadius the ratio is held at 1. Example: with a radius of 50, a touch 25 units
		// straight up gives a ratio of 0.5 and an OffsetDir of (0, 0.5).
		if (mMagnitude > mMaxRadius)
		{
			mMagnitude = mMaxRadius;
			mOffsetRatio = 1.0f;
		}
		else
		{
			mOffsetRatio = mMagnitude / mMaxRadius;
		}
		
		// Normalizing a zero vector leaves it at zero, so a touch exactly at the origin gives a
		// zero OffsetDir.
		localPos.Normalize();
		mOffsetDir = localPos * mOffsetRatio;
		
		// Up lights above 0.2 and down below -0.2; between them the previous tint stays.
		if (mOffsetDir.y > 0.2f)
		{
			mInnerUp.color = new Color(1.0f,1.0f,0.0f,0.69411767f);
			mInnerDown.color = new Color(1.0f,1.0f,1.0f,0.69411767f);
		}
		else if (mOffsetDir.y < -0.2f)
		{
			mInnerUp.color = new Color(1.0f,1.0f,1.0f,0.69411767f);
			mInnerDown.color = new Color(1.0f,1.0f,0.0f,0.69411767f);
		}
	}
	
	/// <summary>
	/// Drags only count while a press is active, so a drag with no press changes nothing.
	/// </summary>
	protected void OnDrag(Vector2 delta)
	{
        if (mTouchStarted == true)
		{
			UpdateTouchPos(UICamera.currentTouch.pos);
			mLastTouchID = UICamera.currentTouchID;
		}
	}
}

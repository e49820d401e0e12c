/*
 * Eases a float from a start value to an end value over a duration, using the circular easing (in,
 * out or in-out) chosen at construction. Activate records the start time and must come before
 * CalculateValue. CalculateValue derives progress from Time.time and clears the active flag once
 * the duration has passed.
 */
using UnityEngine;

public class NEaser
{	
	private float startTime;
	private float duration;
	
	private float startValue;
	private float endValue;
	
	private bool active;
	
	public enum NEASE_TYPE
	{
		NEASE_IN,
		NEASE_OUT,
		NEASE_INOUT
	}
	private NEASE_TYPE mEaseType;
	
	public NEaser( NEASE_TYPE inEaseType )
	{
		active = false;
		mEaseType = inEaseType;
		
	}
	
	public void Activate(float inDuration, float inStart, float inEnd)
	{
		active = true;
		
		duration = inDuration;
		startTime = Time.time;
		
		startValue = inStart;
		endValue = inEnd;
		
	}
	
	public float CalculateValue()
	{
		// With duration 2, one second after Activate t is 0.5, and the easing curve reshapes it
		// before the lerp. After the duration, t stays at 1 and the end value is returned.
		float t = Mathf.Clamp01( (Time.time - startTime) / duration );
		
		//assume that the value is done
		if( t >= 1.0f )
			active = false;
		
		float destValue = 0.0f;
		if( mEaseType == NEASE_TYPE.NEASE_IN)
		    destValue = Easing.Circular.easeIn(t);
		else if( mEaseType == NEASE_TYPE.NEASE_OUT)
		    destValue = Easing.Circular.easeOut(t);
		else
		    destValue = Easing.Circular.easeInOut(t);
		
		return Mathf.Lerp(startValue, endValue, destValue);
	}
	
	public bool IsActive()
	{
		return active;
	}
	
	public void Deactivate()
	{
		active = false;
	}
}

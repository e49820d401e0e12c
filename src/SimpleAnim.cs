/*
 * Bobs a transform around its spawn position, on x and y independently. Spawn records the current
 * local position as each axis's centre. Each Tick moves the value by direction times speed times
 * frame time, and reverses at either end of the range. An axis with a range of zero or less never
 * moves.
 */
using UnityEngine;

public class SimpleAnim : MonoBehaviour 
{
	[System.Serializable]
	public class AnimInfo
	{
		public float  mRange;
		public float  mValue;
		public float  mDir;
		public float  mSpeed;
		public float  mStart;

		public void Update()
		{
			mValue += ( mDir * mSpeed * Time.deltaTime );
			
			// Clamps and reverses. With start 0, range 10, speed 20, direction 1 and a 0.6 s
			// frame, the value reaches 12, which becomes 10 with direction -1. A direction of 0
			// leaves the value still.
			if( mValue < mStart - mRange )
			{
				mValue = mStart - mRange;
				mDir   = 1.0f;
			}
			else if( mValue > mStart + mRange )
			{
				mValue = mStart + mRange;
				mDir   = -1.0f;
			}
		}
	}

	public AnimInfo mHorizontalInfo;
	public AnimInfo mVerticalInfo;

	protected Transform mTransform;

	public Transform transform 
	{
		get 
		{
			if ( mTransform == null )
			{
				 mTransform	= GetComponent<Transform>();
			}
			
			return mTransform;
		}
	}
	
	public void Spawn()
	{
		// Must run before Tick, or the axes swing around whatever start value was serialized.
		mHorizontalInfo.mValue = mHorizontalInfo.mStart = transform.localPosition.x;
		mVerticalInfo.mValue   = mVerticalInfo.mStart   = transform.localPosition.y;
	}
	
	public void Tick()
	{
		Vector3 newPosiiton = transform.localPosition;
		
		if( mHorizontalInfo.mRange > 0.0f ) 
		{
			mHorizontalInfo.Update();
			newPosiiton.x = mHorizontalInfo.mValue;
		}
		
		if( mVerticalInfo.mRange > 0.0f ) 
		{
			mVerticalInfo.Update();
			newPosiiton.y = mVerticalInfo.mValue;
		}
		
		transform.localPosition = newPosiiton;		
	}	
}

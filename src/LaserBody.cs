/*
 * Records the object's world rotation in Awake so that ResetRotation can restore it and undo any
 * rotation applied since.
 */
using UnityEngine;

public class LaserBody : MonoBehaviour
{
	Quaternion	mStartRotation;

	Transform mTransform;
	public Transform transform
	{
		get
		{
			if (mTransform == null)
			{
				mTransform = GetComponent<Transform>();
			}
			return mTransform;
		}
	}

	void	Awake()
	{
		mStartRotation = transform.rotation;
	}

	public void	ResetRotation()
	{
		transform.rotation = mStartRotation;
	}
}

/*
 * Forwards trigger entries on this collider to the linked NGameObject, passing itself along.
 */
using UnityEngine;

public class NColliderCallback: MonoBehaviour
{
	public NGameObject mNGameObject;
	
	private void OnTriggerEnter(Collider other)
	{
		if(mNGameObject != null )
		{
			mNGameObject.OnNCollisionCallback( this, other );
		}
	}
}

/*
 * Trigger volume that calls WarnPlayer when an enemy target or projectile enters during play, then
 * blocks further warnings for 10 seconds of game time, counted down in Update.
 */
using UnityEngine;

public class VehicleWarner : MonoBehaviour
{
	public PlayerController mPlayerController;
	private float mWarnDelay = 0.0f;
	
	void Update ()
	{
		if(mWarnDelay>0.0f)
		{
			mWarnDelay -= GameDirector.GameDeltaTime;
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(mWarnDelay > 0.0f || mPlayerController == null || mPlayerController.IsKilled || mPlayerController.IsDestroyed)
		{
			return;
		}
		if(!GameDirector.GetInstance().IsGamePlaying)
		{
			return;
		}
	
		if(other != null)
		{
			if(other.tag == "EnemyTarget" || other.tag == "EnemyProjectile")
			{
				mPlayerController.WarnPlayer();
				mWarnDelay = 10.0f;
			}
		}
	}
}

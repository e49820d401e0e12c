/*
 * Moves a pooled boss fireball in a straight line, growing and spinning it, and damages unarmored
 * player targets it touches. Spawn resets the aim, starting scale, facing and particles for each
 * reuse; UpdateLiveState moves it every frame and reports false once it is off screen to the left;
 * Destroy stops the particles.
 */
using UnityEngine;

public class WormFireball : ProjectileAI
{	
	public ParticleSystem	mParticleSystem;
	
	public float			mScaleStart;
	public float			mScaleMax;
	public float			mScaleGrowRate;
	
	private float			mScaleValue;
	
	private Vector3			mAimDirection;
	
	public float			mRotationRate;
	
	public virtual void Spawn(uint inParentNID, Vector3 inPos, int inDamage, float inSpeed, float inLifeTime, Vector3 inAimDirection)
	{
		base.Spawn(inParentNID, inPos, inDamage, inSpeed, inLifeTime, DAMAGE_AFFECTS.DA_PLAYER, false);
		
		mAimDirection	= inAimDirection;
		mScaleValue		= mScaleStart;
		
		transform.rotation = Quaternion.LookRotation(mAimDirection);
		
		mParticleSystem.Play();
	}
	
	public override void Destroy()
	{
		mParticleSystem.Stop();
		
		base.Destroy ();
	}
		
	protected override bool UpdateLiveState()
	{
		float deltaTime 	= GameDirector.GameDeltaTime;
		Vector3 pos			= transform.position + mAimDirection * mSpeed * deltaTime;
				
		transform.position	= pos;
		
		if(mScaleValue < mScaleMax)
		{
			// Grows by mScaleGrowRate per second up to mScaleMax; start 1, rate 2 and max 3 reach
			// full size after one second.
			mScaleValue = Mathf.Min(mScaleValue + deltaTime * mScaleGrowRate, mScaleMax);
			
			transform.localScale = new Vector3(mScaleValue, mScaleValue, mScaleValue);
		}
		
		if(mRotationRate != 0)
		{
			transform.Rotate(0, 0, deltaTime * mRotationRate); 
		}
		
		// Tests a point shifted left by the current scale, reporting false once its screen x falls
		// below minus half the screen width.
		pos.x -= transform.localScale.x;
		
		Vector3	 projection = Camera.mainCamera.WorldToScreenPoint(pos);
        float	 cameraWidth = Camera.mainCamera.GetScreenWidth() * -0.5f;
		
        if (projection.x < cameraWidth)
        {
        	return false;
        }
		
		return true;
	}
	
	private void OnTriggerEnter(Collider other)
	{
		DamagebleTarget result = null;		
		
		/////////////////
		// PLAYER TARGETS
		if(other.tag == "PlayerTarget")
		{
			result = other.GetComponent<DamagebleTarget>();
			
            // Armored targets take no damage.
            if (result != null && result.mArmor == false)
            {
				result.TakeDamage(ParentNID, mDamage, mIsPlayerWeapon, 1);
            }
		}
	}
}

/*
 * A falling projectile that hurts only the player, playing particles and a falling sound while it
 * drops. It fires a random camera shake and an explosion sound once, either on reaching ground
 * height in Tick or in Destroy if that comes first. mShakeCamera is the once-only flag both paths
 * share.
 */
using UnityEngine;
using System;

public class Meteor : RocketAI
{
	public ParticleSystem mParticleSystem;
	public Transform mBallTransform;
	
	private bool mShakeCamera;
	private AudioSource mMeteorFlameSound;

	public void Spawn ( uint inParentNID, Vector3 inPos, int inDamage, float inSpeed, float inLifeTime, Vector3 vDir )
	{
		base.Spawn( inParentNID, inPos, inDamage, inSpeed, inLifeTime, DAMAGE_AFFECTS.DA_PLAYER, false, vDir );
		mParticleSystem.Play();
		
		mShakeCamera = true;
		
		AudioManager NAudioManager = GameDirector.GetInstance().NAudioManager;
		// The audio source is created on the first Spawn and reused when this object is spawned
		// again.
		if( mMeteorFlameSound == null )
		{
			mMeteorFlameSound = NAudioManager.AddSoundSource( CachedGameObject );
			mMeteorFlameSound.clip = NAudioManager.GetAudioClip("mSoundMeteorFalling");
		}
		
		if( mMeteorFlameSound != null && NAudioManager.SoundEnabled == true )
		{
			mMeteorFlameSound.Play();
		}
	}
	
	public override bool Tick()
	{
		if( mState == ProjectileState.PS_DEADWAIT )
		{
			UpdateLiveState();
		}
		else if( mShakeCamera == true )
		{
			// Crossing y = -75 counts as hitting the ground. Clearing the flag before GoToDeadWait
			// stops Destroy from repeating the effect.
			if( transform.position.y <= -75.0f )
			{
				DoGroundHitEffect();
				
				mShakeCamera = false;
				
				GoToDeadWait();
				
				mAimDirection = Vector3.left;
				
			}
		}
		
		return base.Tick();
	}
	
	void DoGroundHitEffect()
	{
		GameDirector gameDirector = GameDirector.GetInstance();
		// The shake uses the same random amount (1 to 4) on x and y, with 0.6 passed as the second
		// argument.
		float shakeAmount = UnityEngine.Random.Range( 1.0f, 4.0f );
		gameDirector.ShakeCamera( new Vector3(shakeAmount,shakeAmount,0.0f), 0.6f );
		AudioManager naudio = gameDirector.NAudioManager;
		naudio.PlaySoundEffect( naudio.GetAudioClip("meteorExplosion"), 1.0f );
	}
	
	public override void Destroy ()
	{
		
		if( mShakeCamera == true )
		{
			DoGroundHitEffect();
			mShakeCamera = false;
		}
		
		if( mMeteorFlameSound != null )
		{
			mMeteorFlameSound.Stop();
		}
		
		mParticleSystem.Stop();
		mParticleSystem.Clear();
		base.Destroy ();
	}
	
	/// <summary>
	/// Left empty with no base call, so the base class explosion does not run for meteors.
	/// </summary>
	public override void DoExplosion ()
	{
	}
	
}

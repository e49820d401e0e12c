/*
 * Drives a helicopter player vehicle. Spawn sets up its skin, its rotor and dying sounds, and its
 * first weapon. While live, Tick kills the heli once its damageable target has no hit points left,
 * reads input only when no animation is playing, eases the tilt back to level and ticks the active
 * weapon. After Kill, Tick drops and spins the heli until the death countdown ends, then returns
 * false. Skins are applied as one texture to every listed mesh and passed on to the weapons.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HeliController : PlayerController
{
	public float
		mDeathSpiralRotateRate;
	public Vector3
		mDeathSpiralFallSpeedMax,
		mDeathSpiralFallAcceleration;

	private Vector3
		mHeliSpeed = new Vector3( 0.0f, 0.0f, 0.0f );
	private AudioSource
		mAudioSourceRotator	= null,
		mAudioSourcePlayerDying	= null;

	public List<MeshRenderer>
		mHeliMeshRendererList	= new List<MeshRenderer>();


	#region Init

	public override void Spawn( uint inParentID, NInventoryVehicleProfile vehicleProfile, Transform spawnPoint )
	{
		base.Spawn( inParentID, vehicleProfile, spawnPoint );

		SetSkin( vehicleProfile.EquippedSkin.SkinInfo, vehicleProfile );

		// AngleAxis with 0 degrees is the identity rotation, so any rotation left from a previous
		// life is cleared.
		transform.rotation = Quaternion.AngleAxis(0.0f, new Vector3(1.0f, 0.0f, 0.0f));

		mHeliSpeed		= new Vector3( 0.0f, 0.0f, 0.0f );

		// Sounds..
		AudioManager audioManager	= GameDirector.GetInstance().NAudioManager;

		mAudioSourcePlayerDying 	= AddSoundSource( audioManager, mAudioSourcePlayerDying, audioManager.mSoundJetDying );
		mAudioSourcePlayerDying.volume	= 0.25f;

		// note: rotator needs to be added after jet dying
		mAudioSourceRotator		= AddSoundSource( audioManager, mAudioSourceRotator, audioManager.mSoundHeliRotator );
		mAudioSourceRotator.volume	= 0.35f;
		// The rotor loops from spawn until Kill or Destroy clears loop, which lets the current
		// pass finish.
		mAudioSourceRotator.loop	= true;
		mAudioSourceRotator.Play();

		// init weapons..
		mActiveWeaponIndex = -1;
		SwitchToNextWeapon();
	}

	public override void Destroy()
	{
		// Returns without doing anything when the heli is already destroyed or not yet spawned.
		if ( IsDestroyed == true || IsSpawned == false )
			return;

		if ( mAudioSourceRotator != null && mAudioSourceRotator.isPlaying == true )
			mAudioSourceRotator.loop	= false;

		base.Destroy();
	}

	#endregion Init

	#region Pause/Unpause

	public override void Kill( bool bPlayDeathAnim )
	{
		if ( IsKilled )
			return;

		if ( mAudioSourceRotator != null && mAudioSourceRotator.isPlaying == true )
			mAudioSourceRotator.loop	= false;

		// The dying sound starts and loops only when sound is enabled, while the rotor stops
		// looping.
		if ( mAudioSourcePlayerDying != null && GameDirector.GetInstance().NAudioManager.SoundEnabled == true )
		{
			mAudioSourcePlayerDying.loop	= true;
			mAudioSourcePlayerDying.Play();
		}

		// Shake camera .. do it before we call base.Kill
		GameDirector gameDirector = GameDirector.GetInstance();
		gameDirector.ShakeCamera( new Vector3( 5.0f, 5.0f, 0.0f ), 0.4f );

		gameDirector.SetGameTimeScale( 0.1f, 1, 0.005f );

		// Zeroing speed lets the death fall in Tick build up from rest.
		mHeliSpeed.x = 0.0f;
		mHeliSpeed.y = 0.0f;
		mHeliSpeed.z = 0.0f;

		base.Kill( bPlayDeathAnim );
	}

	public override void PauseEverything()
	{
		base.PauseEverything();

		// Pausing stops both sounds, but unpausing restarts only the rotor, so a dying sound
		// stopped by a pause stays silent.
		if ( mAudioSourcePlayerDying != null && mAudioSourcePlayerDying.isPlaying == true )
		{
			mAudioSourcePlayerDying.Stop();
		}
		if ( mAudioSourceRotator != null && mAudioSourceRotator.isPlaying == true )
		{
			mAudioSourceRotator.Stop();
		}
	}
	public override void UnpauseEverything()
	{
		base.UnpauseEverything();

		if ( mAudioSourceRotator != null && mAudioSourceRotator.isPlaying == false )
		{
			mAudioSourceRotator.loop	= true;
			mAudioSourceRotator.Play();
		}
	}

	#endregion Pause/Unpause

	// Update is called once per frame
	public	override bool Tick()
	{
		bool
			bResult = base.Tick();
		if ( bResult == false )
			return bResult;

		if ( mPlayerState == PLAYERSTATE.PS_LIVE )
		{
			// A live heli whose damageable target has reached zero hit points is killed here, and
			// the frame ends early.
			if ( mDamageableTarget != null && mDamageableTarget.IsLive() == false )
			{
				Kill( true );
				return( true );
			}

			// Input is read only when no animation, such as the fly-in or fly-out, is active.
			if ( mPlayerAnimation == PLAYER_ANIMATIONS.PA_NONE )
				ProcessInput();

			// Update highlight if active
			UpdateHighlight();

			if ( mTiltResetCountdown > 0.0f )
			{
				mTiltResetCountdown	-= Time.deltaTime;
				// The clamp to exactly 0 is needed because the decay branch below tests for
				// equality with 0. A negative leftover would keep the tilt from ever resetting.
				if ( mTiltResetCountdown <= 0.0f )
				{
					// ok should be zero by now..
					mTiltResetCountdown	= 0.0f;
				}
			}
			else if ( mTiltResetCountdown == 0.0f && mTiltAngle != 0.0f )
			{
				// calculate smooth reset..
				mTiltAngle	= mTiltAngle * 0.9f;
				// Each frame keeps 90% of the angle and snaps to level at 0.05 or less. Starting
				// from 10, this takes about 51 frames.
				if ( Mathf.Abs( mTiltAngle ) <= 0.05f )
					mTiltAngle	= 0.0f;

				TiltShip();
			}

			if ( mActiveWeapon )
				mActiveWeapon.Tick();
		}
		else if ( mPlayerState == PLAYERSTATE.PS_KILLED )
		{
			float deltaTime = GameDirector.GameDeltaTime;
			// Each axis accelerates until it passes its cap: x grows while below its cap, and y
			// changes while above its cap. With a y acceleration of -20 and a cap of -40, y goes
			// from 0 to -40 in two seconds.
			if ( mHeliSpeed.x < mDeathSpiralFallSpeedMax.x )
				mHeliSpeed.x += mDeathSpiralFallAcceleration.x * deltaTime;
			if ( mHeliSpeed.y > mDeathSpiralFallSpeedMax.y )
				mHeliSpeed.y += mDeathSpiralFallAcceleration.y * deltaTime;

			Vector3 pos = transform.position;
			pos	+= mHeliSpeed * deltaTime;
			transform.position = pos;

			// The heli spins about y at the full rate each frame and wobbles about x by a random
			// ±35% of that rate.
			transform.Rotate( mDeathSpiralRotateRate * deltaTime * UnityEngine.Random.Range( -0.35f, 0.35f ), mDeathSpiralRotateRate * deltaTime, 0.0f );

			mDeathCountdown -= deltaTime;
			if ( mDeathCountdown <= 0.0f )
			{
				Debug.Log( "Heli finished death countdown" );
				// Returning false tells the caller that this heli has finished dying.
				return( false );
			}
		}
		return( true );
	}

	#region Skin Management

	public override void UpdateSkin()
	{
		if ( mHeliMeshRendererList == null )
		{
			Debug.LogError( "MeshRenderer is not assigned" );
			return;
		}

			// Reapplies the equipped skin from VehicleProfile. Unlike SetSkin, it passes the skin
			// only to weapons already in mWeapons.
			NInventoryVehicleProfile vehicleProfile	= VehicleProfile;
			if ( vehicleProfile != null )
			{
				NInventorySkinProfile skinProfile	= vehicleProfile.EquippedSkin;
				if ( skinProfile != null )
				{
					NInventorySkinInfo skinInfo	= skinProfile.SkinInfo;

					// store off incase we need to upgrade weapon after this
					mActiveSkinInfo	= skinInfo;

					// then apply..
					Texture texture	= Resources.Load( skinInfo.ResourcePath ) as Texture;
					if ( texture != null )
					{
						// final apply..
						for ( int i = 0, numMesh = mHeliMeshRendererList.Count; i < numMesh; i++ )
						{
							mHeliMeshRendererList[i].material.mainTexture	= texture;
						}

						// now weapons..
						for ( int j = 0, numWeapons = mWeapons.Count; j < numWeapons; j++ )
						{
							mWeapons[j].SetSkin( skinInfo );
						}
					}
				}
			}
	}

	public override void SetSkin( NInventorySkinInfo newSkinInfo, NInventoryVehicleProfile vehicleProfile )
	{
		if ( mHeliMeshRendererList == null )
		{
			Debug.LogError( "MeshRenderer is not assigned" );
			return;
		}

		if ( newSkinInfo != null )
		{
			// store off incase we need to upgrade weapon after this
			mActiveSkinInfo	= newSkinInfo;

			// then apply..
			Texture texture	= Resources.Load( newSkinInfo.ResourcePath ) as Texture;
			if ( texture != null )
			{
				// final apply..
				for ( int i = 0, numMesh = mHeliMeshRendererList.Count; i < numMesh; i++ )
				{
					mHeliMeshRendererList[i].material.mainTexture	= texture;
				}

				// and weapon..
				int numWeapons = 0;
				if ( mWeapons != null && mWeapons.Count > 0 )
				{
					numWeapons = mWeapons.Count;
					for ( int j = 0; j < numWeapons; j++ )
					{
						mWeapons[j].SetSkin( newSkinInfo );	// same skin for all weapons
					}
				}
				// keep as else, mWeapons may be empty during first phase of spawn process..
				else if ( vehicleProfile != null )
				{
					// Here the weapons come from the profile's equipped slots, which are numbered
					// from 1, hence j + 1.
					numWeapons	= vehicleProfile.NumEquippedWeapons;
					for ( int j = 0; j < numWeapons; j++ )
					{
						NInventoryWeaponProfile	weaponProfile	= vehicleProfile.GetEquippedWeaponAt( j + 1 );
						if ( weaponProfile != null )
						{
							WeaponSystem weaponSystem	= GetWeaponFromWeaponProfile( weaponProfile );
							if ( weaponSystem != null )
							{
								weaponSystem.SetSkin( newSkinInfo );
							}
						}
					}
				}
			}
			else
			{
				Debug.Log( "Skin texture not found: " + newSkinInfo.ResourcePath );
			}
		}
	}


	#endregion Skin Management

	#region Animations

	public override void DoFlyIn()
	{
		ActivateInvulnerability( 2.0f );

		// Move heli offscreen.. then move it onscreen..
		GameDirector gDirector	= GameDirector.GetInstance();
		Vector3 newPosition	= gDirector.mPlayerSpawnPoint.position;
		// The fly-in starts 50 units left of the spawn point, with the spawn point as its target,
		// and gives 2 seconds of invulnerability.
		mPlayerAnimation	= PLAYER_ANIMATIONS.PA_FLY_IN;
		mAnimTargetPos		= newPosition;
		newPosition.x		-= 50.0f;
		transform.position	= newPosition;

		AudioManager audioManager	= gDirector.NAudioManager;
		audioManager.PlaySoundEffect( audioManager.mSoundJetFlyout, 1.0f );
	}

	public override void DoFlyOut()
	{
		// A killed heli does not fly out. Otherwise it heads for x 250 at the spawn point's height
		// and depth, invulnerable for 4 seconds.
		if ( IsKilled == false )
		{
			ActivateInvulnerability( 4.0f );

			GameDirector gDirector		= GameDirector.GetInstance();
			AudioManager audioManager	= gDirector.NAudioManager;
			mPlayerAnimation	= PLAYER_ANIMATIONS.PA_FLY_OUT;
			mAnimTargetPos		= gDirector.mPlayerSpawnPoint.position;
			mAnimTargetPos.x	= 250.0f;
			audioManager.PlaySoundEffect( audioManager.mSoundJetFlyout, 1.0f );
		}
	}

	#endregion Animations

	#region Input

	public override void OnPrimaryFire( bool bPressed )
	{
		// Fire presses and releases go straight to the active weapon; with none selected, they are
		// dropped.
		if ( mActiveWeapon != null )
			mActiveWeapon.OnFireButton( bPressed );
	}
	#endregion Input
}

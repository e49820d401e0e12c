/*
 * A player-flown jet that handles spawning with a skin, scripted fly-in and fly-out, and a death
 * spiral. Tick runs once per frame. While the jet is live, Tick reads input, decays the ship's
 * tilt and ticks the active weapon. Once it has been killed, Tick moves and spins the jet until
 * mDeathCountdown runs out. SetSkin and UpdateSkin load one texture and apply it to every jet mesh
 * and every weapon.
 */
using UnityEngine;
using System.Collections.Generic;

public class JetAttackController : PlayerController
{
	/// <summary>
	/// Every renderer in this list gets the same skin texture. A null list makes both skin methods
	/// log an error and do nothing.
	/// </summary>
	public List<MeshRenderer> mJetMeshRendererList = new List<MeshRenderer>();

	public float mVerticalThrust;
	public ParticleSystem mJetTrailSmoke;

	public float mDeathSpiralRotateRate;
	public Vector3 mDeathSpiralFallSpeedMax;
	public Vector3 mDeathSpiralFallAcceleration;
	/// <summary>
	/// Velocity of the death fall. It is zeroed on Spawn and on Kill, so each fall starts from
	/// rest.
	/// </summary>
	private Vector3 mJetSpeed;

	private AudioSource mAudioSourcePlayerDying;

	public override void SaveGame(NProfileTable profile, string key)
	{
		base.SaveGame(profile, key);
	}

	public override bool LoadGame(NProfileTable profile, string key)
	{
		return base.LoadGame(profile, key);
	}

	public override void Spawn(uint inParentID, NInventoryVehicleProfile vehicleProfile, Transform spawnPoint)
	{
		base.Spawn(inParentID, vehicleProfile, spawnPoint);

		NInventorySkinProfile equippedSkinProfile = vehicleProfile.EquippedSkin;
		SetSkin(equippedSkinProfile.SkinInfo, vehicleProfile);

		// An angle of 0 about X gives the identity rotation, which clears any spin left over from
		// an earlier death spiral.
		transform.rotation = Quaternion.AngleAxis(0.0f, new Vector3(1, 0, 0));

		mJetSpeed = new Vector3(0, 0, 0);

		AudioManager audioManager = GameDirector.GetInstance().NAudioManager;

		mAudioSourcePlayerDying = AddSoundSource(audioManager, mAudioSourcePlayerDying, audioManager.mSoundJetDying);
		mAudioSourcePlayerDying.volume = 0.25f;

		// The index is reset to -1 before SwitchToNextWeapon, so the weapon choice does not carry
		// over from a previous spawn.
		mActiveWeaponIndex = -1;
		SwitchToNextWeapon();
	}

	public override void Destroy()
	{
		// Runs base.Destroy only once, and only for a spawned jet; repeated calls do nothing.
		if (IsDestroyed == false && IsSpawned == true)
		{
			base.Destroy();
		}
	}

	public override void Kill(bool bPlayDeathAnim)
	{
		// Repeated kills return here, so the sound, camera shake and time-scale change happen only
		// once.
		if (IsKilled == true)
		{
			return;
		}

		if (mAudioSourcePlayerDying != null && GameDirector.GetInstance().NAudioManager.SoundEnabled)
		{
			mAudioSourcePlayerDying.loop = true;
			mAudioSourcePlayerDying.Play();
		}

		GameDirector gameDirector = GameDirector.GetInstance();
		gameDirector.ShakeCamera(new Vector3(5, 5, 0), 0.4f);
		gameDirector.SetGameTimeScale(0.1f, 1.0f, 0.005f);

		mJetSpeed.x = 0;
		mJetSpeed.y = 0;
		mJetSpeed.z = 0;

		base.Kill(bPlayDeathAnim);
	}

	public override void PauseEverything()
	{
		base.PauseEverything();

		mJetTrailSmoke.enableEmission = false;

		if (mAudioSourcePlayerDying != null && mAudioSourcePlayerDying.isPlaying == true)
		{
			mAudioSourcePlayerDying.Stop();
		}
	}

	public override void UnpauseEverything()
	{
		base.UnpauseEverything();

		mJetTrailSmoke.enableEmission = true;
	}

	public override bool Tick()
	{
		bool retVal = base.Tick();
		if (retVal == false)
		{
			return retVal;
		}

		if (mPlayerState == PLAYERSTATE.PS_LIVE)
		{
			//	Check for death
			if (mDamageableTarget != null && mDamageableTarget.IsLive() == false)
			{
				// Returning right after Kill skips input, tilt and weapon handling for the rest of
				// this frame.
				Kill(true);
				return true;
			}

			// Read touch input from the UI
			if (mPlayerAnimation == PLAYER_ANIMATIONS.PA_NONE)
			{
				ProcessInput();
			}

			UpdateHighlight();

			// Tilt reset process
			if (mTiltResetCountdown > 0.0f)
			{
				mTiltResetCountdown -= Time.deltaTime;
				if (mTiltResetCountdown <= 0.0f)
				{
					mTiltResetCountdown = 0.0f;
				}
			}
			else if ((mTiltResetCountdown == 0.0f) && (mTiltAngle != 0.0f))
			{
				// The tilt shrinks by 10% each frame, not by elapsed time. Starting from 1.0 it
				// falls to 0.9, then 0.81, and so on; after 29 frames it is at or below 0.05 and
				// snaps to 0.
				mTiltAngle *= 0.9f;

				if (Mathf.Abs(mTiltAngle) <= 0.05f)
				{
					mTiltAngle = 0.0f;
				}

				TiltShip();
			}

			// Process PRIMARY fire
			if (mActiveWeapon)
			{
				mActiveWeapon.Tick();
			}
		}
		else if (mPlayerState == PLAYERSTATE.PS_KILLED)
		{
			float dt = GameDirector.GameDeltaTime;

			// Update the FALL SPEED
			if (mJetSpeed.x < mDeathSpiralFallSpeedMax.x)
			{
				mJetSpeed.x += mDeathSpiralFallAcceleration.x * dt;
			}
			if (mJetSpeed.y > mDeathSpiralFallSpeedMax.y)
			{
				mJetSpeed.y += mDeathSpiralFallAcceleration.y * dt;
			}

			// Update the FALL POSITION
			Vector3 pos = transform.position;
			pos += mJetSpeed * dt;
			transform.position = pos;

			// Yaw turns at mDeathSpiralRotateRate. Pitch gets a random 35% share of that rate in
			// either direction, so the spin wobbles.
			transform.Rotate(mDeathSpiralRotateRate * dt * Random.Range(-0.35f, 0.35f), mDeathSpiralRotateRate * dt, 0);

			// Update death countdown
			mDeathCountdown -= dt;
			if (mDeathCountdown <= 0)
			{
				Debug.Log("Jet finished death countdown");
				// The jet returns false here, the same value it passes through when base.Tick
				// fails.
				return false;
			}
		}
		else if (mPlayerState == PLAYERSTATE.PS_DESTROYED)
		{
		}

		return true;
	}

	public override void UpdateSkin()
	{
		if (mJetMeshRendererList == null)
		{
			Debug.LogError("MeshRenderer is not assigned");
			return;
		}

		NInventoryVehicleProfile vehicleProfile = VehicleProfile;
		if (vehicleProfile != null)
		{
			NInventorySkinProfile newSkinProfile = vehicleProfile.EquippedSkin;
			if (newSkinProfile != null)
			{
				NInventorySkinInfo newSkinInfo = newSkinProfile.SkinInfo;
				// mActiveSkinInfo is set before the texture load, so it changes even if the
				// texture is missing.
				mActiveSkinInfo = newSkinInfo;

				Texture texture = Resources.Load(newSkinInfo.ResourcePath) as Texture;
				if (texture != null)
				{
					int jetMeshRendererListCount = mJetMeshRendererList.Count;
					for (int i = 0; i < jetMeshRendererListCount; i++)
					{
						mJetMeshRendererList[i].material.mainTexture = texture;
					}

					// Change all weapons specular cube map
					int weaponListCount = mWeapons.Count;
					for (int i = 0; i < weaponListCount; i++)
					{
						mWeapons[i].SetSkin(newSkinInfo);
					}
				}
			}
		}
	}

	public override void SetSkin(NInventorySkinInfo newSkinInfo, NInventoryVehicleProfile vehicleProfile)
	{
		if (mJetMeshRendererList == null)
		{
			Debug.LogError("MeshRenderer is not assigned");
			return;
		}

		if (newSkinInfo != null)
		{
			mActiveSkinInfo = newSkinInfo;

			Texture texture = Resources.Load(newSkinInfo.ResourcePath) as Texture;
			if (texture != null)
			{
				int jetMeshRendererListCount = mJetMeshRendererList.Count;
				for (int i = 0; i < jetMeshRendererListCount; i++)
				{
					mJetMeshRendererList[i].material.mainTexture = texture;
				}

				int weaponListCount = 0;
				// With no weapon instances in mWeapons, each equipped weapon is found through the
				// vehicle profile instead. The slots are queried as 1 to NumEquippedWeapons.
				if ((mWeapons != null) && (mWeapons.Count > 0))
				{
					// Change all weapons specular cube map
					weaponListCount = mWeapons.Count;
					for (int i = 0; i < weaponListCount; i++)
					{
						mWeapons[i].SetSkin(newSkinInfo);
					}
				}
				else if (vehicleProfile != null)
				{
					weaponListCount = vehicleProfile.NumEquippedWeapons;
					for (int i = 0; i < weaponListCount; i++)
					{
						NInventoryWeaponProfile weaponProfile = vehicleProfile.GetEquippedWeaponAt(i + 1);
						if (weaponProfile != null)
						{
							WeaponSystem weaponSystem = GetWeaponFromWeaponProfile(weaponProfile);
							if (weaponSystem != null)
							{
								weaponSystem.SetSkin(newSkinInfo);
							}
						}
					}
				}
			}
			else
			{
				Debug.Log("Skin texture not found: " + newSkinInfo.ResourcePath);
			}
		}
	}

	public override void DoFlyIn()
	{
		ActivateInvulnerability(2.0f);

		GameDirector gameDirector = GameDirector.GetInstance();

		Vector3 targetPos = gameDirector.mPlayerSpawnPoint.position;

		mPlayerAnimation = PLAYER_ANIMATIONS.PA_FLY_IN;
		mAnimTargetPos = targetPos;
		// The jet starts 50 units left of the spawn point and flies in toward it, protected by 2
		// seconds of invulnerability.
		targetPos.x -= 50;
		transform.position = targetPos;

		AudioManager audioManager = gameDirector.NAudioManager;
		audioManager.PlaySoundEffect(audioManager.mSoundJetFlyout, 1.0f);
	}

	public override void DoFlyOut()
	{
		// A killed jet does not fly out.
		if (IsKilled == true)
		{
			return;
		}

		ActivateInvulnerability(4.0f);

		GameDirector gameDirector = GameDirector.GetInstance();

		AudioManager audioManager = gameDirector.NAudioManager;

		mPlayerAnimation = PLAYER_ANIMATIONS.PA_FLY_OUT;
		mAnimTargetPos = gameDirector.mPlayerSpawnPoint.position;
		// The fly-out target keeps the spawn point's Y and Z and moves to X = 250.
		mAnimTargetPos.x = 250;

		audioManager.PlaySoundEffect(audioManager.mSoundJetFlyout, 1.0f);
	}

	public override void OnPrimaryFire(bool bPressed)
	{
		if (mActiveWeapon != null)
		{
			mActiveWeapon.OnFireButton(bPressed);
		}
	}
}

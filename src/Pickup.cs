/*
 * A pooled collectible that moves toward mDestination each Tick and is destroyed when it gets
 * there or leaves the world bounds. When the player's trigger touches it, ApplyToPlayer handles it
 * in one of two ways. Shield and training pickups take effect at once and destroy the pickup.
 * Energy, multiplier, weapon and shockwave pickups set mPickedUp, turn off their collider and fly
 * at speed 300 to a HUD element; their reward is granted only in Destroy, and only because
 * mPickedUp is set. Spawn registers a "Kill Game Elements" listener that Destroy removes.
 */
using UnityEngine;

public class Pickup : NPoolGameObj
{
	public enum PICKUP_TYPES
	{
		PICKUP_NONE = 0,

		PICKUP_TRAINING,

		PICKUP_ENERGY_SMALL,
		PICKUP_ENERGY_MEDIUM,
		PICKUP_ENERGY_LARGE,

		PICKUP_AMMO_TERTIARY,
		PICKUP_AMMO_SECONDARY,
		
		PICKUP_SHIELD,

		PICKUP_MULTIPLIER,
		PICKUP_WEAPON_SECONDARY,
		PICKUP_WEAPON_TERTIARY,
		PICKUP_SHOCKWAVE,

		PICKUP_MAX
	};

	/// <summary>
	/// The amount handed to the reward handler. Its meaning depends on mPickupType, and energy
	/// pickups cast it to int, so 2.7 credits 2.
	/// </summary>
	public float mGeneralValue;

	public tk2dSprite mSprite;
	private float mSpeed;
	private Vector3 mDestination;

	/// <summary>
	/// Half-size of the sprite, cached at Spawn and used for the world-boundary test.
	/// </summary>
	private float mExtentX, mExtentY;

	public PICKUP_TYPES mPickupType;

	public ParticleSystem mParticleSystem;
	public Collider mCollider;

	/// <summary>
	/// Set once the player has touched a deferred-reward pickup. It blocks further triggers and
	/// attraction, and it tells Destroy to grant the reward.
	/// </summary>
	private bool mPickedUp = false;

	public void SetDestination(Vector3 dest)
	{
		mDestination = dest;
	}

	bool IsEnerjule
	{
		get
		{
			return (((mPickupType == PICKUP_TYPES.PICKUP_ENERGY_SMALL) ||
					 (mPickupType == PICKUP_TYPES.PICKUP_ENERGY_MEDIUM) ||
					 (mPickupType == PICKUP_TYPES.PICKUP_ENERGY_LARGE)));
		}
	}

	public void Spawn(uint inParentNID, Vector3 vPos, Vector3 vDest, float inSpeed)
	{
		base.Spawn(inParentNID);

		transform.position = vPos;
		mDestination = vDest;
		mPickedUp = false;
		mSpeed = inSpeed;
		
		// The collider is turned back on because a pooled instance may have been disabled when it
		// was last collected.
		mCollider.enabled = true;

		mExtentX = mSprite.ExtentsX();
		mExtentY = mSprite.ExtentsY();

		if (mParticleSystem != null)
		{
			mParticleSystem.Play();
		}

		Messenger.AddListener("Kill Game Elements", new Callback(OnKillGameElements));
	}

	public override void Destroy()
	{
		// Shield and training pickups never set mPickedUp, so nothing is granted here for them.
		// Their effect was already applied in ApplyToPlayer.
		if (mPickedUp == true)
		{
			GameDirector gameDirector = GameDirector.GetInstance();

			PlayerController playerController = GameDirector.GetInstance().Player;
			if (IsEnerjule == true)
			{
				gameDirector.mGameInstance.AddEJGameCollected((int)mGeneralValue);
				if (gameDirector.NTrainingDirector != null)
				{
					gameDirector.NTrainingDirector.OnEJPickedUp();
				}
			}
			else if (mPickupType == PICKUP_TYPES.PICKUP_MULTIPLIER)
			{
				if (playerController != null)
				{
					playerController.AddMultiplierPickup(mGeneralValue);
				}
			}
			else if (mPickupType == PICKUP_TYPES.PICKUP_SHOCKWAVE)
			{
				if (playerController != null)
				{
					playerController.AddShockwavePickup();
				}
			}
			else if (mPickupType == PICKUP_TYPES.PICKUP_WEAPON_SECONDARY)
			{
				if (playerController != null)
				{
					playerController.NotifySecondaryWeaponPickup(mGeneralValue);
				}
			}
			else if (mPickupType == PICKUP_TYPES.PICKUP_WEAPON_TERTIARY)
			{
				if (playerController != null)
				{
					playerController.NotifyTertiaryWeaponPickup(mGeneralValue);
				}
			}
		}

		if (mParticleSystem != null)
		{
			mParticleSystem.Stop();
			mParticleSystem.Clear();
		}

		Messenger.RemoveListener("Kill Game Elements", new Callback(OnKillGameElements));

		base.Destroy();
	}

	public override bool Tick()
	{
		float gameDeltaTime = GameDirector.GameDeltaTime;

		// A speed of zero leaves the pickup still. It then never arrives and skips the boundary
		// check.
		if (mSpeed != 0)
		{
			Vector3 multipliedPos = transform.position;
			Vector3 directionToTarget = mDestination - multipliedPos;
			float magToTarget = directionToTarget.magnitude;

			float magMoved = mSpeed * gameDeltaTime;

			// The pickup arrives when it is within 1 unit or within one step of the target. For
			// example, at speed 300 and dt 0.02 a step is 6 units, so a pickup 5 units away is
			// destroyed instead of overshooting.
			if (magToTarget <= 1.0f || magToTarget <= magMoved)
			{
				SetDestroySelf();
			}
			else
			{
				Vector3 moveDelta = directionToTarget.normalized * magMoved;

				// This pickup is being attracted
				if ((mSpeed != 0) &&
					(mPickedUp == false) &&
					(mPickupType != PICKUP_TYPES.PICKUP_WEAPON_SECONDARY) &&
					(mPickupType != PICKUP_TYPES.PICKUP_WEAPON_TERTIARY))
				{
					PlayerController playerController = GameDirector.GetInstance().Player;
					if ((playerController != null) && (playerController.IsControllerAlive() == true))
					{
						AttractorItem attractorItem = playerController.GetAttractorItem();
						if (attractorItem != null)
						{
							float attractorRadius = attractorItem.AttractorRadius;

							directionToTarget = playerController.transform.position - transform.position;
							if (directionToTarget.magnitude <= attractorRadius)
							{
								moveDelta = directionToTarget.normalized * mSpeed * gameDeltaTime * 4.0f;
							}
						}
					}
				}

				multipliedPos += moveDelta;
				transform.position = multipliedPos;

				// Check for collision with game world boundaries
				GameDirector gameDirector = GameDirector.GetInstance();
				// The boundary test also runs for collected pickups on their way to the HUD.
				// Because mPickedUp stays true, Destroy still grants their reward if they are
				// removed here.
				if (multipliedPos.x - mExtentX < gameDirector.WorldMinX ||
					multipliedPos.x + mExtentX > gameDirector.WorldMaxX ||
					multipliedPos.y - mExtentY < gameDirector.WorldMinY ||
					multipliedPos.y + mExtentY > gameDirector.WorldMaxY)
				{
					SetDestroySelf();
				}
			}
		}

		return true;
	}

	void OnTriggerEnter(Collider other)
	{
		// A pickup already collected has its collider off, and this check also ignores any trigger
		// that still arrives.
		if (mPickedUp == true)
		{
			return;
		}

		if (other != null)
		{
			if (other.CompareTag("PlayerTarget") == true)
			{
				// A touch counts only while the game is playing, through a DamagebleTarget that
				// reports itself as a player target and whose controller is a PlayerController.
				if (GameDirector.GetInstance().IsGamePlaying == true)
				{
					DamagebleTarget damagebleTarget = other.GetComponent<DamagebleTarget>();
					if ((damagebleTarget != null) && (damagebleTarget.IsPlayerTarget() == true))
					{
						PlayerController playerController = (damagebleTarget.GetController() as PlayerController);
						if (playerController != null)
						{
							ApplyToPlayer(playerController);
						}
					}
				}
			}
		}
	}

	public virtual void ApplyToPlayer(PlayerController playerController)
	{
		GameDirector gameDirector = GameDirector.GetInstance();

		AudioManager audioManager = gameDirector.NAudioManager;

		HUDManager hudManager = gameDirector.NHUD;

		bool bDestroySelf = true;
		switch (mPickupType)
		{
			case PICKUP_TYPES.PICKUP_ENERGY_SMALL:
			case PICKUP_TYPES.PICKUP_ENERGY_MEDIUM:
			case PICKUP_TYPES.PICKUP_ENERGY_LARGE:
			{
				bDestroySelf = false;
				if (mPickedUp == false)
				{
					mPickedUp = true;
					mCollider.enabled = false;
					// The HUD icon's screen position is turned into a world target, and Z is
					// pinned to the pickup's own depth so the flight stays in its plane.
					mDestination = hudManager.GetWorldPosFromUIPos(hudManager.mUIEJIcon.transform.position);
					mDestination.z = gameObject.transform.position.z;
					// This speed sends the pickup toward the HUD; Tick destroys it on arrival,
					// which is when Destroy credits the energy.
					mSpeed = 300.0f;

					audioManager.PlaySoundEffect(audioManager.mSoundEnergyPickup, 0.15f);
				}
				break;
			}

			case PICKUP_TYPES.PICKUP_TRAINING:
			{
				// Training orbs are counted by the training step that laid them out.
				if (gameDirector.NTrainingDirector != null)
				{
					gameDirector.NTrainingDirector.AddNotificationCount();
				}
				break;
			}

			case PICKUP_TYPES.PICKUP_SHIELD:
			{
				playerController.AddShieldPickup(mGeneralValue);
				break;
			}

			case PICKUP_TYPES.PICKUP_MULTIPLIER:
			case PICKUP_TYPES.PICKUP_WEAPON_SECONDARY:
			case PICKUP_TYPES.PICKUP_WEAPON_TERTIARY:
			case PICKUP_TYPES.PICKUP_SHOCKWAVE:
			{
				bDestroySelf = false;
				if (mPickedUp == false)
				{
					mPickedUp = true;
					mCollider.enabled = false;

					if (mPickupType == PICKUP_TYPES.PICKUP_MULTIPLIER)
					{
						audioManager.PlaySoundEffect(audioManager.mSoundMultiplierPickup, 1.0f);
						mDestination = hudManager.GetWorldPosFromUIPos(hudManager.mMultiplierGO.transform.position);
					}
					else if (mPickupType == PICKUP_TYPES.PICKUP_WEAPON_SECONDARY)
					{
						audioManager.PlaySoundEffect(audioManager.mSoundWeaponPickup, 1.0f);
						mDestination = hudManager.GetWorldPosFromUIPos(hudManager.mWeaponInfos[(int)WeaponSystem.WeaponType.WEAPON_TYPE_SECONDARY].mGameObject.transform.position);
					}
					else if (mPickupType == PICKUP_TYPES.PICKUP_WEAPON_TERTIARY)
					{
						audioManager.PlaySoundEffect(audioManager.mSoundWeaponPickup, 1.0f);
						mDestination = hudManager.GetWorldPosFromUIPos(hudManager.mWeaponInfos[(int)WeaponSystem.WeaponType.WEAPON_TYPE_TERTIARY].mGameObject.transform.position);
					}
					else if (mPickupType == PICKUP_TYPES.PICKUP_SHOCKWAVE)
					{
						audioManager.PlaySoundEffect(audioManager.mSoundShockwavePickup, 1.0f);
						mDestination = hudManager.GetWorldPosFromUIPos(hudManager.mUIShockwaveButton.gameObject.transform.position);
					}

					// Whichever HUD target was chosen, Z keeps the pickup's current depth.
					mDestination.z = gameObject.transform.position.z;
					mSpeed = 300.0f;
				}
				break;
			}

			// Includes NONE and the ammo types, which have no handler and are destroyed
			// with only this warning.
			default:
			{
				Debug.LogWarning("Pickup type is NONE. Set to correct one");
				break;
			}
		}

		if (bDestroySelf == true)
		{
			SetDestroySelf();
		}
	}
}

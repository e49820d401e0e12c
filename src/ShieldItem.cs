/*
 * A vehicle shield with health, a small state machine and HUD and visual feedback. Spawn starts it
 * full and active. ShieldTakeDamage absorbs enemy hits only while the shield is active or
 * hit-invulnerable; a hit removes mShieldHitDamage and starts a 2 s invulnerable window. Tick then
 * moves the shield to active if health remains, or to disabled at zero. While disabled, Tick
 * regenerates at mRegenRate per second and reactivates the shield once it is full; AddShield
 * refills it in one step.
 */
using UnityEngine;

public class ShieldItem : VehicleItem
{
	enum SHIELD_STATE
	{
		SHIELD_DISABLED,
		SHIELD_ACTIVATING,
		SHIELD_ACTIVE,
		SHIELD_HIT_INVULNERABLE,
		SHIELD_DEPLETING,
	}

	public bool IsShieldActive
	{
		get { return mShieldState == SHIELD_STATE.SHIELD_ACTIVE; }
	}

	public ShieldEffect	mShieldEffect;

	public Vector3	mMinScale;
	public Vector3	mMaxScale;
	public float	mScaleDuration;

	SHIELD_STATE mShieldState;

	float	mShieldHealth;
	float	mShieldMax;
	float	mRegenRate;

	float	mShieldHitDamage;

	float	mHitInvulnerableTime;

	TweenScale	mTweenScale;

	public override void Spawn(uint inParentNID, PlayerController playerController, NInventoryModuleProfile moduleProfile)
	{
		if (IsSpawned)
		{
			return;
		}
		base.Spawn(inParentNID, playerController, moduleProfile);

		mShieldMax = 100.0f;
		mShieldHealth = mShieldMax;
		// Regeneration grows with the level: level 2 gives 2.7 per second, so refilling from 0 to
		// 100 takes about 37 s.
		mRegenRate = mModuleProfile.CurrentValue + 0.7f;
		float percentageToMax = mShieldHealth / mShieldMax;

		// This equals mShieldMax, so one hit empties a full shield.
		mShieldHitDamage = 100.0f;

		// Start with the shield disabled.
		mShieldState = SHIELD_STATE.SHIELD_DISABLED;

		if (mShieldEffect == null)
		{
			mShieldEffect = base.GetComponentInChildren<ShieldEffect>();
		}
		mShieldEffect.SetStrength(percentageToMax);
		HUDManager hudManager = GameDirector.GetInstance().NHUD;
		hudManager.SetShieldHealthState(true, 100);
		hudManager.SetShieldHealthHard(0.0f);
		hudManager.SetShieldHealth(percentageToMax, 0.5f);

		mHitInvulnerableTime = 0.0f;

		GameDirector.GetInstance().NHUD.SetShieldHealthHard(0.0f);

		// Sets the state to active and plays the expansion tween and the shield-on sound.
		ActivateShield();
	}

	public override void Destroy()
	{
		if (!IsSpawned)
		{
			return;
		}

		GameDirector.GetInstance().NHUD.SetShieldHealthState(false, 0);

		mShieldEffect.Deactivate();
		mShieldEffect = null;


		base.Destroy();
	}

	public override void Kill()
	{
		if (IsKilled)
		{
			return;
		}

		base.Kill();
	}

	public override bool	Tick()
	{
		if (IsSpawned && !IsKilled)
		{
			float	deltaTime = GameDirector.GameDeltaTime;
			if (mShieldState == SHIELD_STATE.SHIELD_HIT_INVULNERABLE)
			{
				if (mHitInvulnerableTime > 0)
				{
					mHitInvulnerableTime -= deltaTime;
					if (mHitInvulnerableTime <= 0)
					{
						mHitInvulnerableTime = 0.0f;
						// Because hit damage equals the maximum, a hit from full leaves 0 and this
						// branch ends in the disabled state.
						if (mShieldHealth > 0)
						{
							mShieldState = SHIELD_STATE.SHIELD_ACTIVE;
						}
						else
						{
							mShieldState = SHIELD_STATE.SHIELD_DISABLED;
						}
					}
				}
			}
			else if (mShieldState == SHIELD_STATE.SHIELD_DISABLED)
			{
				// Regeneration happens only in the disabled state; active and invulnerable shields
				// do not regenerate.
				AddShieldInternal(mRegenRate * deltaTime);
			}

			mShieldEffect.Tick();
		}
		return true;
	}

	public override void AttachToVehicle(Transform playerTransform)
	{
		base.AttachToVehicle(playerTransform);

		transform.localPosition = new Vector3(2.0f, 0.0f, 0.0f);
		transform.localRotation = new Quaternion(0.0f, -180.0f, 0.0f, 1.0f);
	}

	void ActivateShield()
	{
		mShieldState = SHIELD_STATE.SHIELD_ACTIVE;

		float percentageToMax = mShieldHealth / mShieldMax;
		GameDirector gameDirector = GameDirector.GetInstance();
		gameDirector.NHUD.SetShieldHealth(percentageToMax, 0.5f);
		gameDirector.NHUD.SetShieldInstanceNum(Mathf.FloorToInt(percentageToMax * 100.0f));

		mShieldEffect = base.GetComponentInChildren<ShieldEffect>();
		mShieldEffect.SetStrength(percentageToMax);
		mShieldEffect.Activate();

		// New method with smooth expansion animation.
		transform.localScale = mMinScale;
		if (mTweenScale != null)
		{
			mTweenScale.Reset();
		}
		mTweenScale = TweenScale.Begin(CachedGameObject, mScaleDuration, mMaxScale);
		mTweenScale.method = UITweener.Method.EaseOut;
		mTweenScale.callWhenFinished = string.Empty;

		GameDirector.GetInstance().NAudioManager.PlaySoundEffect(GameDirector.GetInstance().NAudioManager.mSoundShieldOn, 1.0f);
	}

	public bool ShieldTakeDamage(uint instigatorNID, int inDamage, bool isPlayerWeapon)
	{
		// Player weapons, and a shield that is unspawned or killed, never absorb damage.
		if (isPlayerWeapon || !IsSpawned || IsKilled)
		{
			return false;
		}

		if (mShieldState != SHIELD_STATE.SHIELD_ACTIVE && mShieldState != SHIELD_STATE.SHIELD_HIT_INVULNERABLE)
		{
			return false;
		}

		// Whenever the shield is active or invulnerable, the controller is notified and its answer
		// is returned. During the invulnerable window a hit is still absorbed but costs no health.
		bool	yesPower = mPlayerController.NotifyShieldAbsorbedDamage();

		if (yesPower && mShieldHealth > 0.0f && mHitInvulnerableTime <= 0)
		{
			GameDirector	director = GameDirector.GetInstance();
			// The result is clamped at 0: 100 - 100 gives 0.
			mShieldHealth = Mathf.Max(mShieldHealth - mShieldHitDamage, 0.0f);
			director.mGameInstance.ResetPointsMultiplier();

			director.ShakeCamera(new Vector3(5.0f, 5.0f, 0.0f), 0.75f);
			director.NAudioManager.PlaySoundEffect(GameDirector.GetInstance().NAudioManager.mSoundShieldHit, 0.7f);

			mHitInvulnerableTime = 2.0f;
			
			// Update the actor's shield graphic (the shader and alpha settings)
			float percentageToMax = mShieldHealth / mShieldMax;
			director.NHUD.SetShieldHealth(percentageToMax, 2.0f);
			mShieldEffect.SetStrength(percentageToMax);

			mShieldState = SHIELD_STATE.SHIELD_HIT_INVULNERABLE;

			director.NHUD.SetShieldInstanceNum(Mathf.FloorToInt(percentageToMax * 100.0f));
		}
		
		return yesPower;
	}

	/// <summary>
	/// The increment is ignored. The shield is refilled to full only when disabled, which also
	/// reactivates it.
	/// </summary>
	public void	AddShield(int increment)
	{
		if (mShieldState == SHIELD_STATE.SHIELD_DISABLED)
		{
			AddShieldInternal(100.0f);
		}
	}

	void AddShieldInternal(float val)
	{
		// Example: health 99 plus 2.7 gives 101.7, which is clamped to 100 and triggers
		// ActivateShield.
		if (mShieldHealth < mShieldMax)
		{
			mShieldHealth += val;
			if (mShieldHealth > mShieldMax)
			{
				mShieldHealth = mShieldMax;
			}

			float percentageToMax = mShieldHealth / mShieldMax;
			// The exact comparison works because the clamp assigns mShieldMax itself.
			if (mShieldHealth == mShieldMax)
			{
				ActivateShield();
				mShieldEffect.SetStrength(percentageToMax);
			}

			GameDirector gameDirector = GameDirector.GetInstance();
			gameDirector.NHUD.SetShieldHealth(percentageToMax, 2.0f);
			gameDirector.NHUD.SetShieldInstanceNum(Mathf.FloorToInt(percentageToMax * 100.0f));
		}
	}
}

/*
 * A tertiary flamethrower that damages targets through a flame collider rather than through
 * projectiles. Spawn sets the damage from the profile level, a looping flame sound and an empty
 * list of per-target records. It also subscribes to target-destroyed messages and passes this
 * weapon to the flame collider. A left or right touch turns the flame on through SetFlameState,
 * and a frame with no touch turns it off; every toggle clears the target records.
 * DoManualTargetting damages each target at most once per mDamageRate seconds, and ammo is flame
 * time capped at mTotalFlameTime.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeliFlameThrower : WeaponSystem
{
	public ParticleSystem mParticleSystem;
	public HeliFlameCollider mFlameCollider;

	AudioSource mSoundFlame;

	#region Internal classes

	/// <summary>
	/// Pairs a target's NID with the Time.time of its last damage, so that each target keeps its
	/// own damage interval.
	/// </summary>
	class TargetRecord
	{
		public uint mNID;
		public float mTime;
	}

	#endregion

	List<TargetRecord>	mTargetRecords;
	/// <summary>
	/// Minimum seconds between two damage hits on the same target; Spawn sets it to 0.15.
	/// </summary>
	float mDamageRate;

	/// <summary>
	/// Capacity of the flame time; AddAmmo clamps mFlameTime to this value.
	/// </summary>
	float mTotalFlameTime;
	float mFlameTime;

	bool mFlameOn;

	public override void InitializeWeapon()
	{
		mWeaponName = NInventoryManager.NITEM_WEAPON_HELI_FLAME_THROWER;
		mWeaponType = WeaponType.WEAPON_TYPE_TERTIARY;
		GameDirector.GetInstance().NHUD.SetWeaponSprite((int)mWeaponType, "AmmoFlamethrower");
		mTotalFlameTime = 10.0f;
		mFlameTime = mTotalFlameTime;
	}
	
	public override void Awake()
	{
		base.Awake();
		
		mWeaponName = NInventoryManager.NITEM_WEAPON_HELI_FLAME_THROWER;
		mWeaponType = WeaponType.WEAPON_TYPE_TERTIARY;
	}
	
	public override void Spawn(uint inParentNID, NController inController, NInventoryWeaponProfile weaponProfile)
	{
		base.Spawn(inParentNID, inController, weaponProfile);

		if (mParticleSystem.isPlaying)
		{
			mParticleSystem.Stop();
		}

		AudioManager audioManager = GameDirector.GetInstance().NAudioManager;
		if (mSoundFlame == null)
		{
			mSoundFlame = audioManager.AddSoundSource(CachedGameObject);
			mSoundFlame.loop = true;
		}

		mSoundFlame.clip = audioManager.mSoundHeliFlamethrower;

		int val = weaponProfile.CurrentValue;
		// Damage grows by 12 per level: level 1 gives 12 and level 3 gives 12 + 2 * 12 = 36.
		mDamage = 12 + (val - 1) * 12;
		mDamageRate = 0.15f;
		// HasAmmo and AddAmmo work on mFlameTime, not on this count.
		mAmmoCount = 0;
		
		mTotalFlameTime = 10.0f;
		mFlameTime = mTotalFlameTime;
		mFlameOn = false;

		// A new list drops any records left from an earlier spawn.
		mTargetRecords = new List<TargetRecord>();

		// Destroy removes this same listener, so the two calls must stay paired.
		Messenger<uint>.AddListener("Target Destroyed", OnTargetDestroyed);

		mFlameCollider.Spawn(this);
	}

	public override void Destroy()
	{
		Messenger<uint>.RemoveListener("Target Destroyed", OnTargetDestroyed);

		mFlameCollider.TurnOffFlame();
		if (mSoundFlame != null && mSoundFlame.isPlaying)
		{
			mSoundFlame.Stop();
		}
		mSoundFlame = null;

		base.Destroy();
	}

	/// <summary>
	/// Removes the first record with this NID. The break is required: the loop bound is cached, so
	/// continuing after a removal would index past the end of the list.
	/// </summary>
	void OnTargetDestroyed(uint inTargetNID)
	{
		int	num = mTargetRecords.Count;
		for (int i = 0; i < num; ++i)
		{
			if (mTargetRecords[i].mNID == inTargetNID)
			{
				mTargetRecords.Remove(mTargetRecords[i]);
				break;
			}
		}
	}

	public override void EnableSystem()
	{
		base.EnableSystem();

		SetFlameState(false);
	}

	public override bool ProcessTouch(Vector2 touchPos, TouchPhase touchPhase, ProjectileAI.DAMAGE_AFFECTS inDamageAffects, PlayerController.NTOUCHTYPE touchType)
	{
		// Any left or right touch is consumed, even in the Ended or Canceled phase. Those phases
		// do not turn the flame off; ProcessNoTouch does that.
		if (touchType == PlayerController.NTOUCHTYPE.NTOUCHTYPE_LEFT || touchType == PlayerController.NTOUCHTYPE.NTOUCHTYPE_RIGHT)
		{
			if (touchPhase == TouchPhase.Began || touchPhase == TouchPhase.Moved || touchPhase == TouchPhase.Stationary)
			{
				if (!mFlameOn)
				{
					SetFlameState(true);
				}
			}
			return true;
		}
		return false;
	}
	
	public override void ProcessNoTouch(ProjectileAI.DAMAGE_AFFECTS inDamageAffects)
	{
		if (mFlameOn)
		{
			SetFlameState(false);
		}
	}
	
	public override void OnFireButton(bool bPressed)
	{
	}

	/// <summary>
	/// Returns true for a targettable, unshielded enemy even when it is still within its damage
	/// interval. It returns false for anything else, including shielded targets.
	/// </summary>
	public override bool DoManualTargetting(Collider other, Vector3 hitPoint)
	{
		if (other != null && other.CompareTag("EnemyTarget"))
		{
			DamagebleTarget damageableTarget = other.GetComponent<DamagebleTarget>();
			if (damageableTarget != null && damageableTarget.IsTargettable())
			{
				if (damageableTarget.mShielded)
				{
					return false;
				}

				TargetRecord targetRecord = null;
				int	num = mTargetRecords.Count;
				for (int i = 0; i < num; ++i)
				{
					if (mTargetRecords[i].mNID == damageableTarget.NID)
					{
						targetRecord = mTargetRecords[i];
						break;
					}
				}

				// The first contact hits at once. Later contacts hit once the elapsed time reaches
				// mDamageRate: with a last hit at 3.00 s, contact at 3.10 s is skipped and contact
				// at 3.16 s hits.
				bool	fireAt = false;
				float time = Time.time;
				if (targetRecord == null)
				{
					targetRecord = new TargetRecord();
					targetRecord.mNID = damageableTarget.NID;
					targetRecord.mTime = time;
					mTargetRecords.Add(targetRecord);
					fireAt = true;
				}
				else if (time - targetRecord.mTime >= mDamageRate)
				{
					fireAt = true;
				}

				if (fireAt)
				{
					int damageDealt = mDamage;
					if (damageableTarget.IsBossTarget)
					{
						// Integer halving for bosses: 36 becomes 18 and 13 becomes 6.
						damageDealt /= 2;
					}
					bool killedTarget = damageableTarget.TakeDamage(NID, damageDealt, IsPlayerWeapon, 1);
					if (killedTarget)
					{
						// The stats are updated only when the hit kills the target, and they add
						// the full mDamage rather than the halved boss value.
						NAppProfile.GetInstance().ActivePlayerProfile.AddTotalFlamethrowerDamage(mDamage);
						GameDirector.GetInstance().mGameInstance.mFlamethrowerDamage += mDamage;
					}
					// The timestamp moves only on a hit, so the interval always counts from the
					// last damage dealt.
					targetRecord.mTime = time;
				}

				return true;
			}
		}
		return false;
	}

	void SetFlameState(bool bOn)
	{
		if (bOn)
		{
			// Turning on is refused when flame time is used up or the flame is already on. Turning
			// off always runs, so EnableSystem and ShowForMenu can force the flame off repeatedly.
			if (mFlameTime <= 0.0f || mFlameOn)
			{
				return;
			}
		}

		mFlameOn = bOn;

		if (mSoundFlame != null)
		{
			if (mFlameOn)
			{
				mSoundFlame.loop = true;
				GameDirector.GetInstance().NAudioManager.PlaySoundSource(mSoundFlame, 1.0f);
			}
			else
			{
				mSoundFlame.Stop();
			}
		}

		// The list exists only after Spawn, and this method is also reached from EnableSystem and
		// ShowForMenu. Clearing it means each target takes an immediate hit on its first contact
		// after a toggle.
		if (mTargetRecords != null)
		{
			mTargetRecords.Clear();
		}

		if (mFlameOn)
		{
			mFlameCollider.TurnOnFlame();
			
			mParticleSystem.Play();
		}
		else
		{
			mFlameCollider.TurnOffFlame();

			mParticleSystem.Stop();
		}
	}

	public override void ShowForMenu(NInventoryWeaponProfile weaponProfile)
	{
		base.ShowForMenu(weaponProfile);

		SetFlameState(false);
	}

	#region Ammo methods

	public override void AddAmmo(float val)
	{
		// Refills are capped: 8 + 5 gives 10 when the total is 10.
		mFlameTime = Mathf.Min(mFlameTime + val, mTotalFlameTime);
	}

	public override bool HasAmmo()
	{
		return mFlameTime > 0;
	}

	#endregion

	#region Pause/Resume methods

	/// <summary>
	/// Pausing the particles keeps their state and mFlameOn is left unchanged, so DoUnpause can
	/// resume both the particles and the sound only if the flame was on.
	/// </summary>
	public void DoPause()
	{
		if (mFlameOn)
		{
			mParticleSystem.Pause();

			if (mSoundFlame != null)
			{
				mSoundFlame.Stop();
			}
		}
	}

	public void DoUnpause()
	{
		if (mFlameOn)
		{
			mParticleSystem.Play();

			if (mSoundFlame != null)
			{
				GameDirector.GetInstance().NAudioManager.PlaySoundSource(mSoundFlame, 1.0f);
			}
		}
	}

	#endregion
}

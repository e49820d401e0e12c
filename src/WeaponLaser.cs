/*
 * A player tertiary weapon that runs a timed beam, which Tick moves between two phases. In the off
 * phase, mBeamTime counts up until mBeamTimeOff has passed and a touch is pending. In the on
 * phase, mBeamTime counts down from the upgraded beam length, and the beams turn off when it runs
 * out. ProcessTouch only records touches, and Tick consumes them every frame, so a touch must be
 * reported each frame to keep its effect; right-hand touches while the beam is on also aim it.
 * DoManualTargetting damages each target at most once per damage interval, tracking last hit times
 * in a record list that is cleared whenever the beam switches on or off.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponLaser : WeaponSystem 
{
	public Transform mBeamTransform;
	
	private LaserBody				mLaserBody;
	private LaserBeamAI[]			mLaserBeams;

	/// <summary>
	/// Stores the last time a given target NID was damaged, used to rate-limit beam damage on that
	/// target.
	/// </summary>
	private class TargetRecord
	{
		public uint mNID;
		public float mTime;
	}
	
	
	//Weapon state.
	bool						mLaserBeamsOn;
	/// <summary>
	/// Minimum number of seconds between two damage ticks on the same target; Spawn sets it to 0.1.
	/// </summary>
	float						mDamageRate;
	/// <summary>
	/// Counts up while the beam is off (time spent off) and down while it is on (beam time
	/// remaining).
	/// </summary>
	private float 				mBeamTime;
	/// <summary>
	/// Beam-on duration after upgrades, copied into mBeamTime each time the beam turns on.
	/// </summary>
	private float				mActualBeamTime;
	public float 				mBeamTimeOn;
	public float 				mBeamTimeOff;
	private AudioSource			mLaserSound;
	private List<TargetRecord>	mTargetRecords;
	
	
	// Tilt
	private Vector3				mTouchPos;
	bool						mPendingTouch;
	PlayerController.NTOUCHTYPE mPendingTouchType;
	
	private float				mRotationAngle;
	
	
	//=======================================================================================
	
	public override void InitializeWeapon()
	{
		mWeaponName = NInventoryManager.NITEM_WEAPON_JET_LASER;
		mWeaponType = WeaponType.WEAPON_TYPE_TERTIARY;
		GameDirector.GetInstance().NHUD.SetWeaponSprite((int)mWeaponType, "AmmoLaser");
		mBeamTime = 0.0f;	
	}
	
	public override void Awake()
	{
		base.Awake();
		
		mWeaponName = NInventoryManager.NITEM_WEAPON_JET_LASER;
		mWeaponType = WeaponType.WEAPON_TYPE_TERTIARY;
		mLaserBody = GetComponentInChildren<LaserBody>();
		mLaserBeams = GetComponentsInChildren<LaserBeamAI>(true);
		
	}
	
	public override void Spawn(uint inParentNID, NController inController, NInventoryWeaponProfile weaponProfile)
	{
		base.Spawn(inParentNID, inController, weaponProfile);

		mLaserBody.ResetRotation();
		
		for(int ii = 0, iiCount = mLaserBeams.Length; ii < iiCount; ++ii)
		{
			mLaserBeams[ii].Spawn(this);
			mLaserBeams[ii].TurnOffBeam();
		}
		mLaserBeamsOn = false;
		
		int inventoryValue = weaponProfile.CurrentValue;
		// Each inventory level above 1 adds 10 damage, 0.15 s of beam time and 0.3 to the beam's y
		// scale: level 3 gives 30 damage, mBeamTimeOn + 0.3 s and a y scale of 1.4.
		mDamage = 10 + (inventoryValue-1) * 10;
		
		mActualBeamTime = mBeamTimeOn + (inventoryValue-1) * 0.15f;
		mDamageRate = 0.1f;
		
		Vector3 laserScale = mBeamTransform.localScale;
		laserScale.y = 0.8f + (inventoryValue-1) * 0.3f;
		mBeamTransform.localScale = laserScale;
		
		mAmmoCount = 0;
		mBeamTime = 0.0f;
		// 180 degrees is the rest angle, restored here and again in EnableSystem.
		mRotationAngle = 180.0f;
		
		AudioManager nAudio = GameDirector.GetInstance().NAudioManager;
		if(mLaserSound == null)
		{
			mLaserSound = nAudio.AddSoundSource(CachedGameObject);
		}
		mLaserSound.clip = nAudio.mSoundLaserAttack;
		
		mLaserSound.loop = true;
		
		mTargetRecords = new List<TargetRecord>();
		
		Messenger<uint>.AddListener("Target Destroyed", OnTargetDestroyed);
		
		mPendingTouch = false;
	}
	
	public override void Destroy()
	{
		Messenger<uint>.RemoveListener("Target Destroyed", OnTargetDestroyed);
		base.Destroy();
	}	
	
	private void OnTargetDestroyed(uint inTargetNID)
	{
		for(int i = 0, iCount = mTargetRecords.Count; i < iCount; ++i)
		{
			if(mTargetRecords[i].mNID == inTargetNID)
			{
				// The break stops the loop right after the removal; each NID has at most one
				// record, since DoManualTargetting adds a record only when none is found.
				mTargetRecords.Remove(mTargetRecords[i]);
				break;
			}
		}
	}
	
	public override bool Tick()
	{
		float dt = GameDirector.GameDeltaTime;
		
		if(mLaserBeamsOn)
		{
			if(mPendingTouch
			&& mPendingTouchType == PlayerController.NTOUCHTYPE.NTOUCHTYPE_RIGHT)
			{
				// The touch is projected to the laser body's depth, so the aim direction lies in
				// the body's plane.
				float camZDist = Mathf.Abs(Camera.main.transform.position.z - mLaserBody.transform.position.z);
				Ray pointRay = Camera.main.ScreenPointToRay(mTouchPos);
				Vector3 worldPos = pointRay.GetPoint(camZDist);
		 		worldPos.z = mLaserBody.transform.position.z;
				Vector3 dirToPoint = worldPos - mLaserBody.transform.position;
				dirToPoint.Normalize();
				float dot = Vector3.Dot(-Vector3.right, dirToPoint);
				// The angle is measured from negative x. A touch to the left gives 0, one straight
				// up gives 90 and is negated to -90, one straight down stays 90, and one directly
				// right gives 180, negated to -180 because its y is 0.
				float newRAngle = Mathf.Acos(dot) * Mathf.Rad2Deg;
				if(dirToPoint.y >= 0.0f)
				{
					newRAngle *= -1.0f;
				}
				mRotationAngle = newRAngle;
			}
			
			// The rotation is applied on every tick while the beam is on, so the beam keeps its
			// last aim when no right touch arrives.
			mLaserBody.transform.rotation = Quaternion.Euler(180.0f, 0.0f, -mRotationAngle);

			mBeamTime -= dt;
			if(mBeamTime <= 0.0f)
			{
				// Running out of beam time starts the cooldown, and SetBeamState(false) resets
				// mBeamTime to 0, so the off phase counts up from zero.
				mFireCooldown = mFireTimer;
				SetBeamState(false);
			}
		
			for(int ii = 0, iiCount = mLaserBeams.Length; ii < iiCount; ++ii)
			{
				if(mLaserBeams[ii] != null
				&& mLaserBeams[ii].IsBeamOn())
				{
					mLaserBeams[ii].Tick();
				}
			}
		}
		else
		{
			mBeamTime += dt;
			if(mBeamTime >= mBeamTimeOff
			&& mPendingTouch)
			{
				SetBeamState(true);
			}
		}
		
		// Touches last a single frame: they are cleared here after each tick and set again by
		// ProcessTouch.
		mPendingTouch = false;
	
		return base.Tick();
	}
	
	

	public override void EnableSystem()
	{
		base.EnableSystem();
		mLaserBody.ResetRotation();
		mRotationAngle = 180.0f;
		SetBeamState(false);
	}
	
	public override bool ProcessTouch(Vector2 touchPos, TouchPhase touchPhase, ProjectileAI.DAMAGE_AFFECTS inDamageAffects, PlayerController.NTOUCHTYPE touchType)
	{
		if(touchType == PlayerController.NTOUCHTYPE.NTOUCHTYPE_LEFT
		|| touchType == PlayerController.NTOUCHTYPE.NTOUCHTYPE_RIGHT)
		{
			if(touchPhase == TouchPhase.Began
			|| touchPhase == TouchPhase.Moved
			|| touchPhase == TouchPhase.Stationary)
			{
				mPendingTouch = true;
				mPendingTouchType = touchType;
			}
			
			// Only right touches while the beam is on update the aim point; left touches can start
			// the beam but never aim it.
			if(mLaserBeamsOn
			&& touchType == PlayerController.NTOUCHTYPE.NTOUCHTYPE_RIGHT)
			{
				mTouchPos = touchPos;
				mPendingTouch = true;
				mPendingTouchType = touchType;
			}
			
			return true;
		}
		
		return false;
	}
	
	public override void ProcessNoTouch(ProjectileAI.DAMAGE_AFFECTS inDamageAffects)
	{
	}
	
	public override bool DoManualTargetting(Collider other, Vector3 hitPoint)
	{
		if(other != null
		&& other.CompareTag("EnemyTarget"))
		{
			DamagebleTarget damageableTarget = other.GetComponent<DamagebleTarget>();
			if(damageableTarget != null
			&& damageableTarget.IsTargettable())
			{
				// A shielded target returns false, as if nothing was hit.
				if(damageableTarget.mShielded)
					return false;
				
				// Look for the target record.
				TargetRecord record = null;
				for(int ii = 0, iiCount = mTargetRecords.Count; ii < iiCount; ++ii)
				{
					if(mTargetRecords[ii].mNID == damageableTarget.NID)
					{
						record = mTargetRecords[ii];
						break;
					}
				}
				
				bool doDamage = false;
				float timeNow = Time.time;
				if(record == null)
				{
					record = new TargetRecord();
					record.mNID = damageableTarget.NID;
					record.mTime = timeNow;
					mTargetRecords.Add(record);
					
					doDamage = true;
				}
				else if(timeNow - record.mTime >= mDamageRate)
				{
					doDamage = true;
				}
				
				if(doDamage)
				{
					int laserDamage = mDamage;
					if(damageableTarget.IsBossTarget)
					{
						// Boss damage is halved with integer division: 30 becomes 15, and 25
						// becomes 12.
						laserDamage /= 2;
					}
						
					bool damaged = damageableTarget.TakeDamage(NID, laserDamage, IsPlayerWeapon, 1);
					if(damaged)
					{
						NAppProfile.GetInstance().ActivePlayerProfile.AddTotalLaserDamage(mDamage);
						GameDirector.GetInstance().mGameInstance.mLaserDamage += mDamage;
					}
					
					// The time is refreshed on every damage tick, including ticks where TakeDamage
					// returned false.
					record.mTime = timeNow;
					
					if(!damageableTarget.IsLive())
					{
						NAppProfile.GetInstance().ActivePlayerProfile.AchievementsProfile.UpdateLaserKills(1);
						AudioManager am = GameDirector.GetInstance().NAudioManager;
						GameDirector.GetInstance().NAudioManager.PlaySoundEffect(am.mSoundLaserKill, 1.0f);
					}
				}
				
				// Any targetable, unshielded enemy returns true, whether or not damage was applied
				// on this call.
				return true;
			}
		}
		
		return false;
	}
	
	private void SetBeamState(bool bOn)
	{
		if(bOn)
		{
			// Turning the beam on needs some off time already counted (mBeamTime above 0), and the
			// request is ignored while the beam is already on.
			if(mBeamTime <= 0.0f
			|| mLaserBeamsOn)
			{
				return;
			}
		}
		
		for(int ii = 0, iiCount = mLaserBeams.Length; ii < iiCount; ++ii)
		{
			if(bOn)
			{
				mLaserBeams[ii].TurnOnBeam();
			}
			else
			{
				mLaserBeams[ii].TurnOffBeam();
			}
		}
		
		mLaserBeamsOn = bOn;
		if(mLaserSound != null)
		{
			if(mLaserBeamsOn)
			{
				mLaserSound.loop = true;
				GameDirector.GetInstance().NAudioManager.PlaySoundSource(mLaserSound, 0.5f);
			}
			else
			{
				// Only looping is switched off, so the clip's current play runs to its end instead
				// of stopping at once.
				mLaserSound.loop = false;
			}
		}
		if(mTargetRecords != null)
		{
			// Clearing the records lets the next beam damage every target as soon as it first
			// touches it.
			mTargetRecords.Clear();
		}
		
		if(bOn)
		{
			mBeamTime = mActualBeamTime;
		}
		else
		{
			mBeamTime = 0.0f;
		}
	}

	
	public override void PostTiltFixup()
	{
		// Rotation is reset only while the beam is off, so an active beam keeps its aim.
		if(!mLaserBeamsOn)
		{
			mLaserBody.ResetRotation();
		}
	}
	
	public override void ShowForMenu(NInventoryWeaponProfile weaponProfile)
	{
		base.ShowForMenu(weaponProfile);
		SetBeamState(false);
	}
	
	public override void PauseEverything()
	{
		base.PauseEverything();
		
		if(mLaserSound != null && mLaserSound.isPlaying)
		{
			// Pausing stops the sound at once, unlike turning the beam off, which lets the clip
			// finish.
			mLaserSound.loop = false;
			mLaserSound.Stop();
		}
	}
}

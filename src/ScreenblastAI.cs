/*
 * A shockwave projectile. On spawn it plays its particle blast and a sound, then on each live
 * update it slides a collider-bearing sphere outward along local x while growing it. Collisions
 * during the live state damage enemy targets that are neither armored nor bosses, and count those
 * hits toward profile stats and an achievement. The same collisions flag enemy projectiles to
 * destroy themselves. Leaving the live state stops the particles and disables the sphere collider,
 * so the blast stops hitting anything.
 */
using UnityEngine;

public class ScreenblastAI : ProjectileAI
{
	public ParticleSystem mParticleBlast;
	public GameObject mSphereBlast;
	private Transform mSphereBlastTransform;
	public float mSphereSpeed;
	public float mSphereRadiusExpandRate;
	private float mSphereRadius;
	public float mSphereAlphaRate;
	private float mSphereAlpha;
	
	private AudioSource	mSoundShockwave;
	
	private int mNumKilled;
	
	public void Spawn(uint inParentNID, Vector3 inPos, int inDamage, float inSpeed, float inLifeTime)
	{
		Spawn(inParentNID, inPos, inDamage, inSpeed, inLifeTime, DAMAGE_AFFECTS.DA_ALIENS, true);
		
		if(mParticleBlast != null)
		{
			mParticleBlast.Play();
		}
		
		// Radius restarts at 20 on each spawn, so the scale below starts at (20, 40, 24); the y
		// and z factors of 2 and 1.2 stay fixed as the sphere grows.
		mSphereRadius = 20.0f;
		mNumKilled = 0;
		
		if(mSphereBlast != null)
		{
			mSphereBlastTransform = mSphereBlast.transform;
			mSphereBlastTransform.localScale = new Vector3(mSphereRadius, mSphereRadius * 2.0f, mSphereRadius * 1.2f);
			mSphereBlastTransform.localPosition = new Vector3(15.0f, 0.0f, 0.0f);
			// GoToDisabledState switches this collider off, so it has to be switched back on for
			// every spawn or the sphere would hit nothing.
			if(mSphereBlast.collider != null)
			{
				mSphereBlast.collider.enabled = true;
			}
		}
		
		AudioManager an = GameDirector.GetInstance().NAudioManager;
		
		if(mSoundShockwave == null)
		{
			mSoundShockwave = an.AddSoundSource(CachedGameObject);
		}
		mSoundShockwave.clip = an.mSoundShockwave;
		
		if(mSoundShockwave != null)
		{
			GameDirector.GetInstance().NAudioManager.PlaySoundSource(mSoundShockwave, 1.0f);
		}	
	}
	
	public override void Destroy()
	{
		if((mParticleBlast != null)
		&& (mParticleBlast.isPlaying))
		{
			mParticleBlast.Clear();
			mParticleBlast.Stop();
		}
		if(mSphereBlast != null)
		{
			mSphereBlastTransform = null;
		}
		
		base.Destroy();
	}

		
	protected override bool UpdateLiveState()
	{
		if(mSphereBlast != null)
		{
			Vector3 currPos = mSphereBlastTransform.localPosition;
			currPos.x += mSphereSpeed * GameDirector.GameDeltaTime;
			mSphereBlastTransform.localPosition = currPos;
			
			// Example: an expand rate of 40 and a 0.05 s step add 2 to the radius, taking the
			// scale from (20, 40, 24) to (22, 44, 26.4).
			mSphereRadius += GameDirector.GameDeltaTime * mSphereRadiusExpandRate;
			mSphereBlastTransform.localScale = new Vector3(mSphereRadius, mSphereRadius * 2.0f, mSphereRadius * 1.2f);
		}
		
		
		
		// This override never ends the live state itself; it only animates the sphere.
		return true;
	}
	
	protected override void GoToDeadWait()
	{
		if((mParticleBlast != null)
		&& (mParticleBlast.isPlaying))
		{
			mParticleBlast.Clear();
			mParticleBlast.Stop();
		}
		
		base.GoToDeadWait();	
	}
	
	protected override void GoToDisabledState()
	{
		mState = ProjectileState.PS_DISABLED;
		
		if((mSphereBlast != null)
		&& (mSphereBlast.collider != null))
		{
			// With the collider off, OnNCollisionCallback gets no further hits from the sphere
			// after the live phase.
			mSphereBlast.collider.enabled = false;
		}
		
		base.GoToDisabledState();
	}

	
	public override void OnNCollisionCallback(NColliderCallback nCollider, Collider otherCollider)
	{
		if((mState == ProjectileState.PS_LIVE)
		&& otherCollider != null)
		{
			if(otherCollider.CompareTag("EnemyTarget"))
			{
				DamagebleTarget damageableTarget = otherCollider.GetComponent<DamagebleTarget>();
				if(damageableTarget != null
				&& !damageableTarget.mArmor
				&& !damageableTarget.IsBossTarget)
				{
					damageableTarget.TakeDamage(ParentNID, mDamage, mIsPlayerWeapon, 1);
					
					// Counts every target this blast damages, whether or not the hit kills it;
					// Spawn resets the count to zero.
					mNumKilled++;
					NPlayerProfile nProfile = NAppProfile.GetInstance().ActivePlayerProfile;
					
					if(damageableTarget.GetController() != null)
					{
						nProfile.AddShockwaveKills(1);
						GameDirector.GetInstance().mGameInstance.mShockwaveKills++;
					}
					
					// The equality test marks the achievement only once per blast, on the tenth
					// hit.
					if(mNumKilled == 10)
					{
						nProfile.AchievementsProfile.MarkAsAchieved("shockTherapy", true, true);
					}
				}
			}
			else if(otherCollider.CompareTag("EnemyProjectile"))
			{
				ProjectileAI projectileAI = otherCollider.GetComponent<ProjectileAI>();
				// The checks skip projectiles that are already destroyed or already flagged, so
				// each one is flagged at most once.
				if(projectileAI != null
				&& !projectileAI.IsDestroyed
				&& !projectileAI.IsDestroySelf()
				)
				{
					projectileAI.SetDestroySelf();
				}
			}
		}
	}
}

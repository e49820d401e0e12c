/*
 * Moves a pooled pulse shot in a straight line at constant speed, optionally spinning it, and
 * resolves hits in its trigger: player shots hit objects tagged EnemyTarget, and enemy shots hit
 * PlayerTarget. Armored targets deflect the pulse; otherwise it damages the target. Only when
 * TakeDamage returns true does the pulse destroy itself and spawn an explosion effect with sound.
 */
using UnityEngine;

public class PulseAI : ProjectileAI
{
    public float mRotationRate;
    private Vector3 mAimDirection;

	private ParticleEmitter mTrailEmitter;
	
	public override void Awake()
	{
        base.Awake();

		mTrailEmitter = CachedGameObject.GetComponentInChildren<ParticleEmitter>();
	}
	
    public void Spawn(uint inParentNID, Vector3 inPos, int inDamage, float inSpeed, float inLifeTime,
                      DAMAGE_AFFECTS inDamageAffects, bool inIsPlayerWeapon,
                      Vector3 inAimDirection)
    {
        base.Spawn(inParentNID, inPos, inDamage, inSpeed, inLifeTime, inDamageAffects, inIsPlayerWeapon);

        // The direction is used as given at each step, so its length scales the travel speed.
        mAimDirection = inAimDirection;
    }
	
	public override void Destroy()
	{
		if ( mTrailEmitter != null )
		{
			mTrailEmitter.ClearParticles();
        }
		
		base.Destroy();		
	}

    protected override bool UpdateLiveState()
    {
		float deltaTime = GameDirector.GameDeltaTime;
		
        Vector3 newPosition = transform.position + mAimDirection * mSpeed * deltaTime;
        transform.position = newPosition;
		
		if ( mRotationRate != 0.0f )
		{
			// The spin is visual only; travel follows mAimDirection, not the rotation.
			transform.Rotate( 0.0f, 0.0f, mRotationRate * deltaTime);
		}
				
        return true;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other != null)
        {

            bool otherDestroyed = false;
            DamagebleTarget damageTarget = null;
            if (mIsPlayerWeapon)
            {
				if ( other.tag == "EnemyTarget" )
				{
					damageTarget = other.GetComponent<DamagebleTarget>();
				}
            }
            else if (other.tag == "PlayerTarget")
            {
                damageTarget = other.GetComponent<DamagebleTarget>();
            }

            if (damageTarget != null)
            {
                if (damageTarget.mArmor)
                {
                    // Deflection reverses the direction and turns it by a random angle within 55
                    // degrees either way. The same turn is applied to the visual rotation, and the
                    // pulse keeps flying.
                    otherDestroyed = false;
                    Quaternion rotation = Quaternion.AngleAxis(Random.Range(-55.0f, 55.0f), Vector3.forward);
                    mAimDirection = rotation * -mAimDirection;
                    transform.rotation = rotation * transform.rotation;
                    GameDirector.GetInstance().NAudioManager.PlaySoundEffect(GameDirector.GetInstance().NAudioManager.mSoundPulseBounce, 0.5f);
                }
                else
                {
                    otherDestroyed = damageTarget.TakeDamage(ParentNID, mDamage, mIsPlayerWeapon, 1);
                    // Gun damage stats and mHitTarget are updated only for player shots.
                    if (otherDestroyed && mIsPlayerWeapon)
                    {
                        NAppProfile.GetInstance().ActivePlayerProfile.AddTotalGunDamage(mDamage);
                        mHitTarget = true;
                    }
                }
            }

            // When TakeDamage returns false, the pulse keeps flying and can hit again.
            if (otherDestroyed)
            {
                SetDestroySelf();

                DoPulseExplosion();

            }
        }
	}
	
	private void DoPulseExplosion()
	{
		NPool pool = NPool.GetInstance();
		NPoolGameObj poolObj = pool.GetFreeObject("Prefab/FX/PFPulseExplosion", true);

		if (poolObj != null)
		{
            FXExplosion fx = poolObj.CachedGameObject.GetComponent<FXExplosion>();
            Vector3 explodePos = transform.position;
            explodePos.z -= 40.0f; // hard-coded move to player depth (40)
            fx.Spawn(NID, explodePos, 0.5f);
			
            // The hit sound plays only when a pooled explosion effect was available.
            GameDirector.GetInstance().NAudioManager.PlaySoundEffect(GameDirector.GetInstance().NAudioManager.mSoundPulseHit, 0.25f);
		}
	}
}

/*
 * Moves a pooled rocket in a straight line, optionally spinning it, and ends it through
 * DoExplosion when its trigger resolves a hit: player rockets hit EnemyTarget, and enemy rockets
 * hit PlayerTarget. DoExplosion is virtual and here only calls SetDestroySelf.
 */
using UnityEngine;

public class RocketAI : ProjectileAI
{
    protected Vector3 mAimDirection;
    public float mRotationRate;
	public bool mArmorBounce;
	
    public virtual void Spawn(uint inParentNID, Vector3 inPos, int inDamage, float inSpeed, float inLifeTime,
            DAMAGE_AFFECTS inDamageAffects, bool inIsPlayerWeapon,
            Vector3 inAimDirection)
    {
        base.Spawn(inParentNID, inPos, inDamage, inSpeed, inLifeTime, inDamageAffects, inIsPlayerWeapon);

        mAimDirection = inAimDirection;
    }
    
	
    protected override bool UpdateLiveState()
    {
		float deltaTime = GameDirector.GameDeltaTime;
        // The direction stays fixed after Spawn except when an armor bounce changes it.
        Vector3 newPosition = transform.position + mAimDirection * mSpeed * deltaTime;
        transform.position = newPosition;
		
		if ( mRotationRate != 0.0f )
		{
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
				if ( damageTarget.mArmor )
				{
					// Armored targets take no damage. With mArmorBounce, the rocket reverses,
					// turns by a random angle within 55 degrees and keeps flying; otherwise it is
					// destroyed against the armor.
					if ( mArmorBounce )
					{
						otherDestroyed = false;
						Quaternion rotation = Quaternion.AngleAxis( Random.Range(-55.0f, 55.0f), Vector3.forward);
						mAimDirection = rotation * -mAimDirection;
						transform.rotation = rotation * transform.rotation;
					}
					else
					{
						otherDestroyed = true;
					}
				}
				else
				{
                	// An unarmored target ends the rocket only when TakeDamage returns true;
                	// otherwise the rocket passes on.
                	otherDestroyed = damageTarget.TakeDamage(ParentNID, mDamage, mIsPlayerWeapon, 1);
				}
            }

            if (otherDestroyed)
            {
                DoExplosion();
            }
        }
    }
	
	public virtual void DoExplosion()
	{
		SetDestroySelf();
	}
}

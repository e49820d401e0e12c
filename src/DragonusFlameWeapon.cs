/*
 * Gives the boss a flame breath that deals damage only through a trigger BoxCollider, because
 * FireAtTarget always returns false. StartFire and StopFire switch mAttacking together with the
 * particles, the looping flame sound and the collider. StartFire also tweens the collider from a
 * short box to a long one over 0.7 s. While the collider is enabled, OnTriggerStay damages any
 * collider tagged PlayerTarget that carries a DamagebleTarget. DoPause and DoUnpause act only
 * while attacking.
 */
using UnityEngine;

public class DragonusFlameWeapon : WeaponSystem
{
    public ParticleSystem mParticleSystem;
    private bool mAttacking = false;
    private AudioSource mSoundDragonusFlameAttack;
    /// <summary>
    /// The x scale grows from 10 to 66 while the x position moves from -5 to -33. At both ends the
    /// position is minus half the scale.
    /// </summary>
    private static Vector3 mColliderStartScale = new Vector3(10.0f, 10.0f, 20.0f);
    private static Vector3 mColliderEndScale = new Vector3(66.0f, 10.0f, 20.0f);
    private static Vector3 mColliderStartPos = new Vector3(-5.0f, 0.0f, 0.0f);
    private static Vector3 mColliderEndPos = new Vector3(-33.0f, 0.0f, 0.0f);
    private BoxCollider mCollider;

    public bool IsAttacking { get { return mAttacking; } }

    public override void Spawn(uint inParentNID, NController inController, NInventoryWeaponProfile weaponProfile)
    {
        Debug.Log("DragonusFlameWeapon::Spawn");
        base.Spawn(inParentNID, inController, weaponProfile);

        mWeaponName = "FlameWeapon";
        mAutoTarget = false;
        // Spawn leaves the weapon inert until StartFire: it is not attacking, the particles are
        // stopped and the collider is off.
        mAttacking = false;
        if (mParticleSystem != null)
        {
            mParticleSystem.Stop();
        }
        mCollider = CachedGameObject.GetComponent<BoxCollider>();
        if (mCollider != null)
        {
            mCollider.enabled = false;
        }
		
		// setup sounds
        AudioManager am = GameDirector.GetInstance().NAudioManager;
        // The source is added only once while the field is null, and Destroy clears it again.
        if (mSoundDragonusFlameAttack == null)
        {
       	    mSoundDragonusFlameAttack = am.AddSoundSource(CachedGameObject);
       	    mSoundDragonusFlameAttack.loop = true;
       	}
        mSoundDragonusFlameAttack.clip = am.GetAudioClip("dragonusFlame");
    }
	
	public override void Destroy()
	{
		if (mSoundDragonusFlameAttack != null)
		{
			if (mSoundDragonusFlameAttack.isPlaying == true)
			{
				mSoundDragonusFlameAttack.Stop();
			}
		}
		mSoundDragonusFlameAttack = null;
		
		base.Destroy();
	}

    public override bool FireAtTarget(DamagebleTarget damageableTarget, ProjectileAI.DAMAGE_AFFECTS damageAffects)
    {
        return false;
    }

    public bool StartFire()
    {
        // A second StartFire during a burst returns false and changes nothing.
        if (mAttacking)
            return false;

        if (mParticleSystem != null)
        {
            // Clear drops particles left over from an earlier burst before the new one plays.
            mParticleSystem.Clear();
            mParticleSystem.Play();
        }

        if (mCollider != null)
        {
            mCollider.enabled = true;
            Transform pmColliderBox = mCollider.transform;
            // Resetting to the start values each time makes every burst begin short, whatever the
            // last tween reached.
            pmColliderBox.localScale = DragonusFlameWeapon.mColliderStartScale;
            pmColliderBox.localPosition = DragonusFlameWeapon.mColliderStartPos;
            // Both tweens share the 0.7 s duration and EaseIn, so the box grows and shifts in
            // step.
            TweenScale ts = TweenScale.Begin(mCollider.gameObject, 0.7f, DragonusFlameWeapon.mColliderEndScale);
            ts.method = UITweener.Method.EaseIn;
            TweenPosition tp = TweenPosition.Begin(mCollider.gameObject, 0.7f, DragonusFlameWeapon.mColliderEndPos);
            tp.method = UITweener.Method.EaseIn;
        }
		
		if (mSoundDragonusFlameAttack != null)
		{
			GameDirector.GetInstance().NAudioManager.PlaySoundSource(mSoundDragonusFlameAttack);
		}

        mAttacking = true;
        return mAttacking;
    }

    public void StopFire()
    {
        // Calling StopFire while not attacking does nothing.
        if (mAttacking == false)
            return;

        // just disable the collider, leave the particles on till they fade out.
        if (mCollider != null)
        {
            mCollider.enabled = false;
        }

        // stop sounds
        if (mSoundDragonusFlameAttack != null)
        {
            mSoundDragonusFlameAttack.Stop();
        }

        if (mParticleSystem != null)
        {
            mParticleSystem.Stop();
        }

        mAttacking = false;
    }

    /// <summary>
    /// Unity calls this on every physics step while the player stays inside the enabled collider,
    /// so damage repeats on each step rather than once per burst.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        // let's see if it's the player and if so, apply damage to it
		if (other.tag == "PlayerTarget")
		{
			DamagebleTarget dt = other.GetComponent<DamagebleTarget>() as DamagebleTarget;
			if (dt != null)
			{
				dt.TakeDamage(ParentNID, mDamage, false, 1);
			}
		}
	}
	
    public void DoPause()
    {
        // Acts only during a burst. The sound is stopped rather than paused, so DoUnpause restarts
        // it through PlaySoundSource.
        if (mAttacking)
        {
            if (mParticleSystem != null)
            {
                mParticleSystem.Pause();
            }
			
			if (mSoundDragonusFlameAttack != null)
			{
				mSoundDragonusFlameAttack.Stop();
			}
        }
    }

    public void DoUnpause()
    {
        if (mAttacking)
        {
            if (mParticleSystem != null)
            {
                mParticleSystem.Play();
            }
			
			if (mSoundDragonusFlameAttack != null)
			{
				GameDirector.GetInstance().NAudioManager.PlaySoundSource(mSoundDragonusFlameAttack);
			}
        }
    }
}

/*
 * Runs a boss with two Animation components: the one on its own GameObject plays the A, B and C
 * attack clips, and mMeshAnimation plays idle, fire, lunge and death. Spawn scales those attack
 * clips by AI level, sets up the looping wing sound and starts in the intro state. The
 * AnimCallback methods call DoRandomAction, which picks the next clip from the player's target
 * height and a random roll. Tick leaves the fire and lunge states through GoToIdleState, which
 * Kill blocks by setting the dying state. Pausing stops the wing sound and pauses the flame weapon
 * only while it is attacking.
 */
using UnityEngine;

public class Dragonus : AIBossController
{
	// state enum
	private enum ACTION_STATE { ACTION_INTRO_FLYIN, ACTION_IDLE, ACTION_ATTACK_FIRE, ACTION_ATTACK_LUNGE, ACTION_FLYING_AROUND, ACTION_DYING };
	
	// Since we only have one wormdragon mesh, and hence one animation, we need these names to serve as aliases.
    // I.e. "idle" and "mAnimIdle" are the same animation.
    private const string mAnimIdle = "idle";
    private const string mAnimLunge = "lunge";
    private const string mAnimFire = "fire";
    private const string mAnimDeath = "death";
    public Animation mMeshAnimation;
	private Animation mParentAnimation;
	
	/// <summary>
	/// Seconds left in the current mesh clip. It is set to a clip's length when a fire or lunge
	/// starts, and Tick counts it down only in the fire state, where reaching 0.3 ends the burst.
	/// </summary>
	private float mMeshAnimationClipDuration;
	private DragonusFlameWeapon mFlameWeapon;
	private AudioSource mSoundDragonusWings;
	private AudioSource mSoundDragonusHurt;
	
	/// <summary>
	/// Spawn sets this again, so a second Spawn on the same object also starts from the intro.
	/// </summary>
	private ACTION_STATE mActionState = ACTION_STATE.ACTION_INTRO_FLYIN;

	public override void Spawn(uint inParentID, int inWaveID, Vector3 inPos, float inLifeTime, int inAILevel, int inOverrideAIM, float moveSpeedScale)
	{
		base.Spawn(inParentID, inWaveID, inPos, inLifeTime, inAILevel, inOverrideAIM, moveSpeedScale);
		Debug.Log("Boss Dragonus Spawned");

        mFlameWeapon = GetWeaponSystem("FlameWeapon") as DragonusFlameWeapon;
		
		// Speed multiplier for the attack clips: 1.8 at AI level 2 and 2.0 at level 3. Any other
		// level, including one above 3, keeps 1.5.
		float animScaleGrowth = 1.5f;
        if (mAILevel == 2)
		{
            animScaleGrowth = 1.8f;
		}
        else if (mAILevel == 3)
		{
            animScaleGrowth = 2.0f;
		}

        mParentAnimation = CachedGameObject.GetComponent<Animation>();
        // These ten clips are exactly the ten that DoRandomAction can play, so every attack it
        // starts runs at the scaled speed.
        mParentAnimation["WormBossA_LungeAttack"].speed = animScaleGrowth;
        mParentAnimation["WormBossB_FireAttack"].speed = animScaleGrowth;
        mParentAnimation["WormBossC_LungeAttack"].speed = animScaleGrowth;

        mParentAnimation["WormBossB_FireAttackHigh"].speed = animScaleGrowth;
        mParentAnimation["WormBossC_LungeAttackLow"].speed = animScaleGrowth;
        mParentAnimation["WormBossA_FireAttackMiddle"].speed = animScaleGrowth;
        mParentAnimation["WormBossA_LungeAttackMiddle"].speed = animScaleGrowth;
        mParentAnimation["WormBossA_FireAttackLow"].speed = animScaleGrowth;
        mParentAnimation["WormBossC_FireAttackMiddle"].speed = animScaleGrowth;
        mParentAnimation["WormBossB_LungeAttackMiddle"].speed = animScaleGrowth;

		// setup sounds
		AudioManager am = GameDirector.GetInstance().NAudioManager;
		// A source is added only while the field is null, so a repeated Spawn without Destroy
		// reuses it. Destroy clears the fields, so the next Spawn adds new sources.
		if (mSoundDragonusWings == null)
		{
			mSoundDragonusWings = am.AddSoundSource(CachedGameObject);
			mSoundDragonusWings.loop = true;
		}
		mSoundDragonusWings.clip = am.GetAudioClip("dragonusWings");
		
		if (mSoundDragonusHurt == null)
		{
			mSoundDragonusHurt = am.AddSoundSource(CachedGameObject);
			mSoundDragonusHurt.loop = false;
		}
		mSoundDragonusHurt.clip = am.GetAudioClip("dragonusHurt");
		
		if (mSoundDragonusWings != null)
		{
			GameDirector.GetInstance().NAudioManager.PlaySoundSource(mSoundDragonusWings);
		}
		
		mActionState = ACTION_STATE.ACTION_INTRO_FLYIN;
	}
	
	/// <summary>
	/// Stops both sources if they are playing and drops them and the parent Animation before the
	/// base teardown. mFlameWeapon is not cleared here.
	/// </summary>
	public override void Destroy()
	{
		if (mSoundDragonusWings != null)
		{
			if (mSoundDragonusWings.isPlaying)
			{
				mSoundDragonusWings.Stop();
			}
		}
		mSoundDragonusWings = null;
		
		if (mSoundDragonusHurt != null)
		{
			if (mSoundDragonusHurt.isPlaying)
			{
				mSoundDragonusHurt.Stop();
			}
		}
		mSoundDragonusHurt = null;
		
		mParentAnimation = null;
		
        base.Destroy();
	}
	
	public override void Kill(bool bPlayDeathAnim)
	{
		// Once IsKilled is true, a later call does nothing, so the sound stop, flame stop and
		// state change run at most once.
		if (IsKilled)
			return;
		
		if (mSoundDragonusWings != null)
		{
			if (mSoundDragonusWings.isPlaying)
			{
				mSoundDragonusWings.Stop();
			}
		}
		
		if (mFlameWeapon != null && mFlameWeapon.IsAttacking)
		{
			mFlameWeapon.StopFire();
		}
		
		// Set before base.Kill so that GoToIdleState, which Tick calls when a fire or lunge ends,
		// can no longer return the boss to idle.
		mActionState = ACTION_STATE.ACTION_DYING;
		base.Kill(bPlayDeathAnim);
	}
	
    public override void PauseEverything()
    {
		base.PauseEverything();
		
		// pause the sounds
		if (mSoundDragonusWings != null)
		{
			if (mSoundDragonusWings.isPlaying)
			{
				// Stop rather than Pause, so UnpauseEverything restarts the wing clip through
				// PlaySoundSource.
				mSoundDragonusWings.Stop();
			}
		}
		
        // if we are currently spitting fire bc of an attack, then pause that too.
		if (mFlameWeapon != null)
		{
			if (mFlameWeapon.IsAttacking)
			{
				mFlameWeapon.DoPause();
			}
		}
    }
	
    public override void UnpauseEverything()
    {
		base.UnpauseEverything();
		
		// restart the wing flapping sound if it is not playing
		if (mSoundDragonusWings != null)
		{
			// Restart only when it is silent, so a source that is already playing isn't started
			// twice.
			if (mSoundDragonusWings.isPlaying == false)
			{
				GameDirector.GetInstance().NAudioManager.PlaySoundSource(mSoundDragonusWings);
			}
		}
	
        // if we were currently spitting fire bc of an attack, then unpause that too.
		if (mFlameWeapon != null)
		{
			if (mFlameWeapon.IsAttacking == true)
			{
				mFlameWeapon.DoUnpause();
			}
		}
    }
	
	public override bool Tick()
	{
		bool ret = base.Tick();
		bool stillAttacking = false;
		
		// When the base tick reports false, the state handling is skipped and false is passed on.
		if (!ret)
			return ret;
		
		if (mActionState == ACTION_STATE.ACTION_IDLE)
        {
		}
		else if (mActionState == ACTION_STATE.ACTION_FLYING_AROUND)
        {
		}
		else if (mActionState == ACTION_STATE.ACTION_ATTACK_FIRE)
		{
			if (mFlameWeapon != null)
			{
				stillAttacking = mFlameWeapon.IsAttacking;
				if (stillAttacking)
				{
					// Example: with a 2.0 s fire clip, this reaches 0.3 after about 1.7 s, so the
					// flame stops slightly before the clip ends.
					mMeshAnimationClipDuration -= Time.deltaTime;
					
					// use cooldown, bc we also need to stop firing a bit before the animation is completely over
					// since we use the Unity animation system, animations with loops=false are not actually deactivating.
					if (mMeshAnimationClipDuration <= 0.3f || !mMeshAnimation.IsPlaying(mAnimFire))
					{
						mMeshAnimationClipDuration = 0;
						mFlameWeapon.StopFire();
						GoToIdleState();
					}
				}
			}
		}
        else if (mActionState == ACTION_STATE.ACTION_ATTACK_LUNGE)
        {
            // isPlaying is true while any clip plays on the mesh Animation, so idle waits until
            // nothing is playing.
            if (mMeshAnimation.isPlaying == false)
            {
                GoToIdleState();
            }
        }
		else if (mActionState == ACTION_STATE.ACTION_DYING)
        {
		}
		
		return ret;
	}
	
	private void GoToIdleState()
	{
        // Keeps the dying state final: neither a finished lunge nor a finished fire can leave it.
        if (mActionState == ACTION_STATE.ACTION_DYING)
            return;
		
 		mActionState = ACTION_STATE.ACTION_IDLE;
		
       
        // DoLungeAttack stops the wing loop, so it is restarted on every return to idle.
        if (mSoundDragonusWings != null)
		{
			if (mSoundDragonusWings.isPlaying == false)
			{
				GameDirector.GetInstance().NAudioManager.PlaySoundSource(mSoundDragonusWings);
			}
		}

        // CompleteOthers queues idle behind whatever clip is still playing and then fades it in
        // over 0.3 s, so an ending attack clip isn't cut short.
        mMeshAnimation.CrossFadeQueued(mAnimIdle, 0.3f, QueueMode.CompleteOthers);
	}
	
	
	public override void PlayDeathAnimation()
	{
		// Stop all animation and play the death anim
		if (mMeshAnimation != null)
		{
			// mDeathCountdown takes the death clip's length in seconds. Nothing here runs without
			// a mesh Animation, and mParentAnimation must still be set by Spawn for the Stop call.
			AnimationClip clip = mMeshAnimation.GetClip(mAnimDeath);
			mDeathCountdown = clip.length;
			mMeshAnimation.CrossFade(mAnimDeath);
			
			mParentAnimation.Stop();
			
            // play sfx
			AudioManager am = GameDirector.GetInstance().NAudioManager;
			am.PlaySoundEffect(am.GetAudioClip("dragonusDeath"));
		}
	}

	private void DoFireAttack()
	{
		if (mFlameWeapon != null)
		{
			if (mFlameWeapon.IsAttacking == false)
			{
				bool started = mFlameWeapon.StartFire();
				if (started == true)
				{
					// set state
					AnimationClip clip = mMeshAnimation.GetClip(mAnimFire);
					mMeshAnimationClipDuration = clip.length;
					mActionState = ACTION_STATE.ACTION_ATTACK_FIRE;
		
					mMeshAnimation.CrossFade(mAnimFire);
				}
			}
		}
	}
	
	private void DoLungeAttack()
	{
        if (mSoundDragonusWings != null)
		{
			if (mSoundDragonusWings.isPlaying == true)
			{
				mSoundDragonusWings.Stop();
			}
		}
		
		mActionState = ACTION_STATE.ACTION_ATTACK_LUNGE;	
		
		// just make one sound, some fire-y breath one
		AudioManager am = GameDirector.GetInstance().NAudioManager;
		am.PlayDelayedSoundEffect(1.5f, am.GetAudioClip("dragonusLunge"));
 
		AnimationClip clip = mMeshAnimation.GetClip(mAnimLunge);
		mMeshAnimationClipDuration = clip.length;
		mMeshAnimation.CrossFade(mAnimLunge);
	}
	
	public void AnimCallback_FinishedIntro()
	{
		Debug.Log("AnimCallback_FinishedIntro");
		// The first attack after the intro always comes from set A.
		DoRandomAction(0);
	}
	
	private void DoRandomAction(int startIndex)
	{
		// Random.Range with int arguments returns 0 to 9. A middle target turns low on 0 to 3
		// (four in ten), turns high on 7 to 9 (three in ten) and stays middle on 4 to 6.
		float rand = Random.Range(0, 10);
		NController.TARGET_ATTACK_POSITION targetHeight = GetPlayerTargetAttackPosition();
		if (targetHeight == NController.TARGET_ATTACK_POSITION.TA_MIDDLE)
		{
			if (rand <= 3)
			{
				targetHeight = NController.TARGET_ATTACK_POSITION.TA_LOW;
			}
			else if (rand >= 7)
			{
				targetHeight = NController.TARGET_ATTACK_POSITION.TA_HIGH;
			}
		}
		
		// startIndex picks the clip set: 0 for A, 1 for B and 2 for C. Any other value plays
		// nothing.
		if (startIndex == 0)
		{
			if (targetHeight == NController.TARGET_ATTACK_POSITION.TA_HIGH)
			{
				mParentAnimation.Play("WormBossA_LungeAttack");
			}
			else if (targetHeight == NController.TARGET_ATTACK_POSITION.TA_MIDDLE)
			{
				// Only the rolls 4, 5 and 6 reach this check, so 4 picks the fire clip and 5 or 6
				// pick the lunge.
				if (rand < 5)
				{
					mParentAnimation.Play("WormBossA_FireAttackMiddle");
				}
				else
				{
					mParentAnimation.Play("WormBossA_LungeAttackMiddle");
				}
			}
			else
			{
				mParentAnimation.Play("WormBossA_FireAttackLow");
			}
		}
		else if (startIndex == 1)
		{
			if (mParentAnimation != null)
			{
				if (targetHeight == NController.TARGET_ATTACK_POSITION.TA_HIGH)
				{
					mParentAnimation.Play("WormBossB_FireAttackHigh");
				}
				else if (targetHeight == NController.TARGET_ATTACK_POSITION.TA_MIDDLE)
				{
					mParentAnimation.Play("WormBossB_LungeAttackMiddle");
				}
				else
				{
					mParentAnimation.Play("WormBossB_FireAttack");
				}
			}
		}
		else if (startIndex == 2)
		{
			if (targetHeight == NController.TARGET_ATTACK_POSITION.TA_HIGH)
			{
				mParentAnimation.Play("WormBossC_LungeAttack");
			}
			else if (targetHeight == NController.TARGET_ATTACK_POSITION.TA_MIDDLE)
			{
				mParentAnimation.Play("WormBossC_FireAttackMiddle");
			}
			else
			{
				mParentAnimation.Play("WormBossC_LungeAttackLow");
			}
		}
	}
	
	/// <summary>
	/// Each finish callback continues in its own set: A with 0, B with 1 and C with 2.
	/// </summary>
	public void AnimCallback_FinishAtA()
	{
		DoRandomAction(0);
	}
	
	public void AnimCallback_FinishAtB()
	{
		DoRandomAction(1);
	}
	
	public void AnimCallback_FinishAtC()
	{
		DoRandomAction(2);
	}
	
    public override void NotifyTakeDamage(uint instigatorNID, int inDamage, bool isPlayerWeapon, DamagebleTarget damageTarget)
    {
		base.NotifyTakeDamage(instigatorNID, inDamage, isPlayerWeapon, damageTarget);
    }
	
	public void ShowDamageTargetReticules()
	{
		mDamageTargetRadarCooldown = 0.1f;
	}
}

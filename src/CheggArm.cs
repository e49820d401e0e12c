/*
 * Drives one boss arm through birth, idle, attacking, defending and dead states. Tick handles
 * timed changes: idle counts down to defending, defending counts down back to idle, and dead
 * counts down to regrowth. FireAtTarget reserves a pooled spore and starts the attack animation.
 * LaunchSpore later sends it toward the player position saved when firing. The defend animations
 * report back through FinishedDefendingIn and FinishedDefendingOut. mTransitionAnimationPlaying
 * blocks further idle changes until those reports arrive.
 */
using UnityEngine;

using KingsRoadUtils;

public class CheggArm : WeaponSystem 
{
	private enum CheggAttackState {
		AS_NONE,
		AS_BIRTH,
		AS_IDLE,
		AS_ATTACKING,
		AS_DEFENDING,
		AS_DEAD,
	};
	// Local Static Storage
	// For saving on construction operations for things like animation names
	private const string mAnimIdle = "idle";
	private const string mAnimUp = "arm_up";
	private const string mAnimDown = "arm_down";
	public string mAnimDefendIn;
	public string mAnimDefendOut;
	public string mAnimAttack;
	
	public GameObject mNormalTip;
	public GameObject mBrokenTip;
	
	public Animation mArmAnimation;
	
	// This is where the projectile is launch from
	public Transform mArmTipTransform;
	
	public CollisionTarget mTipCollisionTarget;
	
	// For storing the launch transform of the spore
	public Transform mSporeLaunchTransform;
	
	private CheggAttackState mAttackState;
	
	public float mArmRegenTime;
	private float mArmRegenCountdown;
	
	private CheggSpore mPendingCheggSpore;
	private Vector3 mSavedPlayerPosition;
	
	private bool mTransitionAnimationPlaying;
	
	public Chegg mChegg;
	public float mAttackMinHeight;
	public float mAttackMaxHeight;
	public float mIdleTimer;
	public float mDefendTimer;
	
	private float mActualIdleTimer;
	// For timed state-related things
	private float mStateCountdown;

	private float mFrozenTimer;
	private AudioSource mSoundCheggFire;

	
	public bool IsAttacking()
	{
		return mAttackState == CheggAttackState.AS_ATTACKING;
	}
	
	public bool IsDefending()
	{
		return mAttackState == CheggAttackState.AS_DEFENDING;
	}
	
	public bool IsDead()
	{
		return mAttackState == CheggAttackState.AS_DEAD;
	}
	
	public bool IsIdle()
	{
		return mAttackState == CheggAttackState.AS_IDLE;
	}
	
	public bool TransitionBetweenStates {
		get { return mTransitionAnimationPlaying; }
	}
	
	public override void Spawn(uint inParentNID, NController inParent, NInventoryWeaponProfile weaponProfile)
	{
		base.Spawn(inParentNID, inParent, weaponProfile);

		mWeaponName = "CheggArmWeapon";
		mArmAnimation[mAnimIdle].layer = 10;
		mArmAnimation[mAnimUp].layer = 10;
		mArmAnimation[mAnimDown].layer = 10;
		mArmAnimation[mAnimDefendIn].layer = 10;
		mArmAnimation[mAnimDefendOut].layer = 10;
		mArmAnimation[mAnimAttack].layer = 10;
		mArmAnimation[mAnimIdle].blendMode = AnimationBlendMode.Blend;
		mArmAnimation[mAnimUp].blendMode = AnimationBlendMode.Blend;
		mArmAnimation[mAnimAttack].blendMode = AnimationBlendMode.Blend;
		mArmAnimation[mAnimDefendIn].blendMode = AnimationBlendMode.Blend;
		mArmAnimation[mAnimDefendOut].blendMode = AnimationBlendMode.Blend;
		// Parents the tip collision target to the arm tip at zero offset, so hits land where the
		// tip is drawn.
		mTipCollisionTarget.transform.parent = mArmTipTransform;
		mTipCollisionTarget.transform.localPosition = Vector3.zero;
		mArmRegenCountdown = 0.0f;
		
		mTransitionAnimationPlaying = false;
		mAttackState = CheggAttackState.AS_NONE;
		// Traits from Chegg AI Level
		AudioManager am = GameDirector.GetInstance().NAudioManager;
		// The sound source is created once and reused when the arm respawns.
		if (mSoundCheggFire == null) {
			mSoundCheggFire = am.AddSoundSource(CachedGameObject);
			mSoundCheggFire.clip = am.GetAudioClip("cheggFire");
		}
		int trueAILevel = mAIController.mAILevel;
		mActualIdleTimer = mIdleTimer;
		// Levels 1 to 3 replace the inspector speed, fire timer and regen time, and shorten the
		// idle time. With mIdleTimer 5, level 3 leaves 3. Any other level keeps the inspector
		// values.
		if (trueAILevel == 1) {
			mSpeed = 50;
			mFireTimer = 3.0f;
			mArmRegenTime = 15.0f;
		} else if (trueAILevel == 2) {
			mSpeed = 60;
			mFireTimer = 2.0f;
			mArmRegenTime = 14.0f;
			mActualIdleTimer -= 1.0f;
		} else if (trueAILevel == 3) {
			mSpeed = 70;
			mFireTimer = 1.0f;
			mArmRegenTime = 12.0f;
			mActualIdleTimer -= 2.0f;
		}
		mFrozenTimer = 0.0f;
	}
	
	public override void Destroy()
	{
		if (mPendingCheggSpore != null) {
			mPendingCheggSpore.FreePendingHold();
			mPendingCheggSpore = null;
		}
		base.Destroy();
	}
	
	public override void Kill()
	{
		if (!Killed) {
			mNormalTip.SetActive(false);
			mBrokenTip.SetActive(true);
			// An arm killed while up drops straight down. One killed while defending plays
			// defend-out, and FinishedDefendingOut then queues arm_down.
			if (mAttackState == CheggAttackState.AS_IDLE || mAttackState == CheggAttackState.AS_ATTACKING) {
				mArmAnimation.CrossFade(mAnimDown);
			} else if (mAttackState == CheggAttackState.AS_DEFENDING) {
				if (!mArmAnimation.IsPlaying(mAnimDefendOut))
					mArmAnimation.CrossFade(mAnimDefendOut);
				mTransitionAnimationPlaying = false;
			}
			mAttackState = CheggAttackState.AS_DEAD;
			// After DisableRegen this is 0, so the dead branch of Tick never calls ComeAlive.
			mArmRegenCountdown = mArmRegenTime;
			if (mPendingCheggSpore != null) {
				mPendingCheggSpore.FreePendingHold();
				mPendingCheggSpore = null;
			}
		}
		base.Kill();
	}

	public override bool Tick()
	{
		// Nothing advances on a tick the base class reports as failed.
		bool ticksuccess = base.Tick();
		float delta = GameDirector.GameDeltaTime;
		if (ticksuccess) {
			mFrozenTimer += delta;
			if (mAttackState == CheggAttackState.AS_ATTACKING) {
				if (!mArmAnimation.IsPlaying(mAnimAttack))
					GoToStateIdle();
			} else if (mAttackState == CheggAttackState.AS_BIRTH) {
				if (!mArmAnimation.IsPlaying(mAnimUp)) {
					mTransitionAnimationPlaying = false;
					GoToStateIdle();
				}
			} else if (mAttackState == CheggAttackState.AS_DEAD) {
				if (!mArmAnimation.IsPlaying(mAnimDown) && !mArmAnimation.IsPlaying(mAnimDefendOut))
					mTransitionAnimationPlaying = false;
				if (mArmRegenCountdown > 0.0f) {
					mArmRegenCountdown -= delta;
					if (mArmRegenCountdown <= 0.0f) {
						ComeAlive();
					}
				}
			} else if (mAttackState == CheggAttackState.AS_DEFENDING) {
				// Starts from mDefendTimer, set in FinishedDefendingIn. If it is already zero or
				// less on entry, the state holds until another call changes it.
				if (mStateCountdown > 0.0f) {
					mStateCountdown -= delta;
					if (mStateCountdown <= 0.0f) {
						GoToStateIdle();
					}
				}
			} else if (mAttackState == CheggAttackState.AS_IDLE) {
				// Starts from mActualIdleTimer, set in FinishedDefendingOut.
				if (mStateCountdown > 0.0f) {
					mStateCountdown -= delta;
					if (mStateCountdown <= 0.0f) {
						GoToStateDefending();
					}
				}
			}
			// Every state change resets mFrozenTimer. A live arm that stays 30 units of game time
			// without one is restarted through ComeAlive.
			if (!Killed && mFrozenTimer > 30.0f) {
				mFrozenTimer = 0.0f;
				ComeAlive();
			}
		}
		return ticksuccess;
	}

	public override bool FireAtTarget(DamagebleTarget damageableTarget, ProjectileAI.DAMAGE_AFFECTS damageAffects)
	{
		// Returns true while killed or mid-attack, so the call counts as handled without firing
		// again.
		if (Killed || mArmAnimation.IsPlaying(mAnimAttack))
			return true;
		if (mAttackState != CheggAttackState.AS_IDLE)
			return false;
		if (mPendingCheggSpore != null) {
			Debug.LogWarning("Pending Chegg Spore still around!");
			mPendingCheggSpore.FreePendingHold();
			mPendingCheggSpore = null;
		}
		PlayerController p = GameDirector.GetInstance().Player;
		if (p != null) {
			// Saved so the shot aims at where the player was when firing began, not when the spore
			// leaves.
			mSavedPlayerPosition = p.transform.position;
			if (mSavedPlayerPosition.y >= mAttackMinHeight && mSavedPlayerPosition.y <= mAttackMaxHeight) {
				NPool nPool = NPool.GetInstance();
		
				// Grab an instance of the bullet and fire it off the weapon point.
				NPoolGameObj nPoolGameObject = nPool.GetFreeObject(mProjectilePrefab, true);
				if (nPoolGameObject != null)
				{
					mPendingCheggSpore = nPoolGameObject.CachedGameObject.GetComponent<CheggSpore>();
					mPendingCheggSpore.SetSpawnPendingHold();
					mArmAnimation.CrossFade(mAnimAttack);
					mAttackState = CheggAttackState.AS_ATTACKING;
				}
			
				// Reset the cooldown
				mFireCooldown = mFireTimer;
			}
		}
		// True only while a spore is reserved for LaunchSpore.
		return (mPendingCheggSpore != null);
	}
	
	// Anim Callback
	public void LaunchSpore()
	{
		if (mPendingCheggSpore == null) {
			Debug.LogWarning("There is no pending chegg spore to launch");
			return;
		}
		// Get the launch position
		Vector3 launchPosition = mSporeLaunchTransform.position;
		// Get the launch direction
		Vector3 aimDirection = mSporeLaunchTransform.up;
		// Aims from the launch point at the saved position. Launch (0,0,0) and saved (3,4,0) give
		// direction (0.6,0.8,0).
		aimDirection = mSavedPlayerPosition - launchPosition;
		aimDirection.Normalize();
		mPendingCheggSpore.Spawn(NID, launchPosition, mDamage, mSpeed, mLifeTime, ProjectileAI.DAMAGE_AFFECTS.DA_PLAYER, false, aimDirection);
		// Releases the hold taken in FireAtTarget; the spore is now flying on its own.
		mPendingCheggSpore.FreePendingHold();
		mPendingCheggSpore = null;
		AudioManager am = GameDirector.GetInstance().NAudioManager;
		am.PlaySoundSource(mSoundCheggFire, 0.5f);
	}
	
    public void DoPause()
    {
		
	}
	
	public void DoUnpause()
	{
		
	}
	
	public void GoToStateIdle()
	{
		if (Killed)
			return;
		// From defending, only defend-out starts and the state stays defending.
		// FinishedDefendingOut sets it to none and calls again, and that call reaches the idle
		// branch.
		if (mAttackState != CheggAttackState.AS_IDLE && !mTransitionAnimationPlaying) {
			if (mAttackState == CheggAttackState.AS_DEFENDING) {
				mArmAnimation.CrossFade(mAnimDefendOut);
				mTransitionAnimationPlaying = true;
			} else {
				mArmAnimation.CrossFade(mAnimIdle);
				mAttackState = CheggAttackState.AS_IDLE;
				// Auto-targeting is on only in idle; GoToStateDefending turns it off.
				mAutoTarget = true;
			}
			mFrozenTimer = 0.0f;
		}
	}
	
	public void GoToStateDefending()
	{
		if (Killed)
			return;
		if (mAttackState != CheggAttackState.AS_DEFENDING) {
			// The state changes at once, but the shield waits for FinishedDefendingIn.
			mAttackState = CheggAttackState.AS_DEFENDING;
			mArmAnimation.CrossFade(mAnimDefendIn);
			mTransitionAnimationPlaying = true;
			mAutoTarget = false;
			mFrozenTimer = 0.0f;
		}
	}
	
	public void FinishedDefendingIn()
	{
		mTransitionAnimationPlaying = false;
		mStateCountdown = mDefendTimer;
		
		mChegg.UpdateArmorStatus();
	}
	
	public void FinishedDefendingOut()
	{
		if (mAttackState == CheggAttackState.AS_DEFENDING) {
			mTransitionAnimationPlaying = false;
			mAttackState = CheggAttackState.AS_NONE;
			mStateCountdown = mActualIdleTimer;
			// The state was reset to none just above so this call goes straight to idle instead of
			// replaying defend-out.
			GoToStateIdle();
		} else if (mAttackState == CheggAttackState.AS_DEAD) {
			// Queued after the defend-out already playing from Kill, so the broken arm finishes
			// lowering.
			mArmAnimation.CrossFadeQueued(mAnimDown);
		}
		mChegg.UpdateArmorStatus();
	}
	
	public override void ComeAlive()
	{
		base.ComeAlive();
		mBrokenTip.SetActive(false);
		mNormalTip.SetActive(true);
		mArmAnimation.Play(mAnimUp);
		// Stays set until arm_up ends and the birth branch of Tick clears it.
		mTransitionAnimationPlaying = true;
		mAttackState = CheggAttackState.AS_BIRTH;
		mTipCollisionTarget.MakeDamageTargetsLive();
		mFrozenTimer = 0.0f;
		// Cleared so a regrow triggered by the frozen timer leaves no countdown running.
		mArmRegenCountdown = 0.0f;
	}
	
	public void DisableRegen()
	{
		mArmRegenTime = 0.0f;
		mArmRegenCountdown = 0.0f;
	}
}

/*
 * Runs a boss with three arm weapons, each guarding a height band, and a shield. Spawn plays the
 * birth animation, activates the damageable targets, tops the spore pool up to three, puts every
 * arm into defending and stops level scrolling. Once CallbackBirthFinished switches to attacking,
 * each Tick opens the arm whose band holds the player so it can fire. Arms report back through
 * UpdateArmorStatus, which keeps the shield up while any arm defends.
 */
using UnityEngine;

using KingsRoadUtils;

public class Chegg : AIBossController 
{
	private enum ACTION_STATE {
		ACTION_BIRTH,
		ACTION_IDLE,
		ACTION_ATTACK,
		ACTION_DYING,
	};
	// Local Static Storage
	// For saving on construction operations for things like animation names
	private const string mAnimIdle = "idle";
	
	public Animation mEggBodyAnimation;
	private AnimationState mEggBodyAnimState_Idle;
	
	public Animation mCheggMesh;
	
	private ACTION_STATE mActionState;
	
	public CheggArm mCheggArmHigh;
	public CheggArm mCheggArmMiddle;
	public CheggArm mCheggArmLow;
	
	public float mHurtDefenseReactionTimer;
	private float mHurtDefenseCountdown;
	
	public CheggShield mCheggShield;
	
	public Transform mEggMeshTransform;
	
	public override void Spawn(uint inParentID, int inWaveID, Vector3 inPos, float inLifeTime, int inAILevel, int inOverrideAIM, float moveSpeedScale)
	{
		base.Spawn(inParentID, inWaveID, inPos, inLifeTime, inAILevel, inOverrideAIM, moveSpeedScale);

		// The birth state lasts until CallbackBirthFinished; Tick opens no arms before then.
		animation.Play("Chegg_Birth");
		mActionState = ACTION_STATE.ACTION_BIRTH;
		mEggBodyAnimation[mAnimIdle].layer = 1;
		mEggBodyAnimation.Play(mAnimIdle);
		
		for (int i = 0; i < mNumDamageableTargets; ++i) {
			if (mDamageableTargets[i].mAssociatedGameObject != null)
				mDamageableTargets[i].mAssociatedGameObject.SetActive(true);
		}
		// Preinstantiate the projectiles
		int c = NPool.GetInstance().GetNumberOfPoolObjects("Prefab/Weapons/PFCheggSpore");
		// Tops the pool up rather than adding a fixed amount: with 1 spore already pooled, 2 more
		// are created for a total of 3.
		if (c < 3) {
			NPool.GetInstance().PreInstantiate("Prefab/Weapons/PFCheggSpore", 3 - c);
		}
		mCheggArmHigh.GoToStateDefending();
		mCheggArmMiddle.GoToStateDefending();
		mCheggArmLow.GoToStateDefending();
		
		// Paired with the "Start Level Scroll" broadcast in Destroy.
		Messenger.Broadcast("Stop Level Scroll");
		
		mHurtDefenseCountdown = mHurtDefenseReactionTimer;
		
		AudioManager a = GameDirector.GetInstance().NAudioManager;
		a.PlaySoundEffect(a.GetAudioClip("cheggRise"), 1.0f);
		
		// Arms start defending, but the shield only rises when an arm reports through
		// UpdateArmorStatus.
		mCheggShield.Deactivate();
	}
	
	public override void Destroy()
	{
		Messenger.Broadcast("Start Level Scroll");
		
		base.Destroy();
	}
	
	public override void Kill(bool bPlayDeathAnim)
	{
		// Repeat kills return early, so the shield and base kill run once.
		if (IsKilled)
			return;
		mActionState = ACTION_STATE.ACTION_DYING;
		
		mCheggShield.Deactivate();
		
		base.Kill(bPlayDeathAnim);
	}
	
	public override void PauseEverything()
	{
		base.PauseEverything();
	}
	
	public override void UnpauseEverything()
	{
		base.UnpauseEverything();
	}
	
	public override bool Tick()
	{
		if (mActionState == ACTION_STATE.ACTION_ATTACK) {
			PlayerController p = GameDirector.GetInstance().Player;
			if (p != null && p.IsControllerAlive()) {
				Vector3 c = p.transform.position;
				// Bands are checked top-down and the first match wins. With high min 5 and middle
				// min 2, a player at y 3 opens the middle arm; anything below the middle min opens
				// the low arm, whatever its own min.
				if (c.y >= mCheggArmHigh.mAttackMinHeight) {
					// Arms still playing a defend animation are skipped and retried on a later
					// Tick.
					if (mCheggArmHigh.IsDefending() && !mCheggArmHigh.TransitionBetweenStates)
						mCheggArmHigh.GoToStateIdle();
				} else if (c.y >= mCheggArmMiddle.mAttackMinHeight) {
					if (mCheggArmMiddle.IsDefending() && !mCheggArmMiddle.TransitionBetweenStates)
						mCheggArmMiddle.GoToStateIdle();
				} else {
					if (mCheggArmLow.IsDefending() && !mCheggArmLow.TransitionBetweenStates)
						mCheggArmLow.GoToStateIdle();
				}
			}
		}
		if (mHurtDefenseCountdown > 0.0f) {
			mHurtDefenseCountdown -= GameDirector.GameDeltaTime;
		}

		mCheggShield.Tick();
		
		return base.Tick();
	}

	public override void NotifyTakeDamage(uint instigatorNID, int inDamage, bool isPlayerWeapon, DamagebleTarget damageTarget)
	{
		base.NotifyTakeDamage(instigatorNID, inDamage, isPlayerWeapon, damageTarget);
	}
	
	public override void NotifyDamageableTargetKilled(DamagebleTarget inTarget)
	{
		// An arm's target breaks only that arm, which can regrow; any other target cracks the egg.
		GameObject inObj = inTarget.mAssociatedGameObject;
		if (inObj != null)
		{
			GameObject arm_high = mCheggArmHigh.CachedGameObject;
			GameObject arm_middle = mCheggArmMiddle.CachedGameObject;
			GameObject arm_low = mCheggArmLow.CachedGameObject;
			if (arm_high == inObj) {
				mCheggArmHigh.Kill();
			} else if (arm_middle == inObj) {
				mCheggArmMiddle.Kill();
			} else if (arm_low == inObj) {
				mCheggArmLow.Kill();
			} else {
				inObj.SetActive(false);
				
				// Looks for any live, unarmored target that is not an arm. If none is found, all
				// three arms stop regrowing, so broken arms stay broken.
				bool noMoreArms = true;
				for (int i = 0; i < mNumDamageableTargets; ++i) {
					GameObject currentGO = mDamageableTargets[i].mAssociatedGameObject;
					if ((currentGO != arm_high) && (currentGO != arm_middle) && (currentGO != arm_low)) {
						if (mDamageableTargets[i].IsLive() && !mDamageableTargets[i].mArmor) {
							noMoreArms = false;
							break;
						}
					}
				}
				if(noMoreArms){
				mCheggArmHigh.DisableRegen();
				mCheggArmMiddle.DisableRegen();
				mCheggArmLow.DisableRegen();
				}
				 AudioManager a = GameDirector.GetInstance().NAudioManager;
				 a.PlaySoundEffect(a.GetAudioClip("cheggCrack"), 1.0f);
			}
		}
	}
	

	public override void PlayDeathAnimation()
	{
		// Hardcoded
		mDeathCountdown = 6.0f;
		animation.Play("Chegg_Death");
		 AudioManager a = GameDirector.GetInstance().NAudioManager;
		 a.PlaySoundEffect(a.GetAudioClip("cheggRise"), 1.0f);
	}
	
	public void CallbackBirthFinished()
	{
		mActionState = ACTION_STATE.ACTION_ATTACK;
		mDamageTargetRadarCooldown = 2.0f;
	}
	
	public void UpdateArmorStatus()
	{
		// Called by the arms after their defend-in and defend-out animations finish, so the shield
		// follows each arm's finished transitions.
		if (mCheggArmHigh.IsDefending() || mCheggArmMiddle.IsDefending() || mCheggArmLow.IsDefending()) {
			mCheggShield.Activate();
		} else {
			mCheggShield.Deactivate();
		}
	}
}

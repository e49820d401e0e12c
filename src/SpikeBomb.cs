/*
 * A pooled hazard that pulses in size, can spin and drift, and dies once its own damage target is
 * no longer live. Spawn resets the explosion flag, starts a ping-pong scale tween and the particle
 * effect, and spawns the collision and damage targets with a difficulty-based bonus. Each live
 * update applies rotation and movement and then checks the damage target. GoToDeadWait fires the
 * explosion at most once per spawn. Destroy undoes the tween, scale and particles so the object
 * can be spawned again.
 */
using UnityEngine;

public class SpikeBomb : ProjectileAI
{
	public float mRotationRate = 0.0f;
	public float mScaleTo = 3.5f;
	public float mScaleTime = 0.5f;
	public Vector3 mMoveDirection = Vector3.zero;
	public float mMoveSpeed = 0.0f;
	public ParticleSystem mParticle = null;
	
	/// <summary>
	/// Set by DoExplosion and cleared in Spawn, so a repeated GoToDeadWait cannot spawn a second
	/// explosion.
	/// </summary>
	private bool mHasExploded = false;
	/// <summary>
	/// Captured in Awake, before any tween runs, so Destroy can restore the scale the scale tween
	/// overwrote.
	/// </summary>
	private Vector3 mBaseScale = Vector3.one;
	
	public CollisionTarget mCollisionTarget = null;
	public DamagebleTarget mDamageTarget = null;
	
	public override void Awake() {
		base.Awake();
		mBaseScale = transform.localScale;
	}
	
	public virtual void Spawn(uint inParentNID, Vector3 inPos, int inDamage, float inLifeTime, Vector3 moveDir, float speed) {
		// Passes DA_PLAYER, so the bomb's damage applies to the player side.
		base.Spawn(inParentNID, inPos, inDamage, 0f, inLifeTime, ProjectileAI.DAMAGE_AFFECTS.DA_PLAYER, false);
		
		mHasExploded = false;
		
		mMoveDirection = moveDir;
		mMoveSpeed = speed;
		
		iTween.ScaleTo(this.gameObject, iTween.Hash("x", mScaleTo, "y", mScaleTo, "z", mScaleTo,
													"time", mScaleTime, "looptype", iTween.LoopType.pingPong,
													"easeType", iTween.EaseType.spring));
		
		mParticle.Play();
		
		GameDirector instance = GameDirector.GetInstance();
		int iDiff = instance.mGameInstance.Difficulty;
		// Difficulty 1 gives 0 and difficulty 3 gives 1000; the result goes to the damage target's
		// Spawn.
		int iBonus = (iDiff-1)*500;
		
		mCollisionTarget.Spawn(NID, null);
		mDamageTarget.Spawn(NID, null, iBonus);
		
	}
	
	public override void Destroy() {
		// The tween is stopped first, or it would keep overwriting the restored scale.
		iTween.Stop(this.gameObject);
		transform.localScale = mBaseScale;
		mDamageTarget.Destroy();
		mCollisionTarget.Destroy();
		mParticle.Stop();
		mParticle.Clear();
		
		base.Destroy();
	}

	// ----- PROTECTED -------
	protected override bool UpdateLiveState() {
		float deltaTime = GameDirector.GameDeltaTime;
		
		if(mRotationRate != 0.0f) {
			transform.Rotate(0f, 0f, mRotationRate * deltaTime);
		}
		
		if(mMoveSpeed != 0.0f) {
			Vector3 newPos = transform.position + mMoveDirection * mMoveSpeed * deltaTime;
			
			transform.position = newPos;
		}
		
		// Once the damage target dies, the bomb moves to dead wait, which triggers the explosion;
		// the method still returns true.
		if(!mDamageTarget.IsLive()) {
			GoToDeadWait();
		}
		
		return true;
	}
	
	private void DoExplosion() {
		NPool pool = NPool.GetInstance();
		NPoolGameObj fxPoolObj = pool.GetFreeObject("Prefab/FX/PFExplosion", true);

		// With no free explosion in the pool no effect appears, but the bomb still counts as
		// exploded.
		if( fxPoolObj != null ) {
			FXExplosion explosion = fxPoolObj.CachedGameObject.GetComponent<FXExplosion>();
			Vector3 newPos = transform.position;
					
			explosion.Spawn(NID, newPos, 1.4f);
		}
		
		mHasExploded = true;
	}

	protected override void GoToDisabledState() {
		mParticle.Stop();
		mParticle.Clear();
		
		// A bomb disabled while its damage target is still live kills that target first.
		if(mDamageTarget.IsLive()) {
			mDamageTarget.Kill(false);
		}
		
		base.GoToDisabledState();
	}
	
	protected override void GoToDeadWait() {
		if(!mHasExploded) {
			DoExplosion();
		}
	
		base.GoToDeadWait();
	}
}

/*
 * An enemy that repeatedly teleports. A warp-out animation ends by calling DoWarpIn, which moves
 * the enemy to a random spot on the right half of the screen and plays a warp-in with targeting
 * disabled. When the warp-in completes, targeting is re-enabled, the enemy returns to idle and the
 * warp countdown restarts. Each step of the chain is driven by the sprite animator's
 * AnimationCompleted callback and checks both the current state and whether the AI is alive.
 * Attacks are allowed only in idle, and finishing one returns the enemy to idle.
 */
using UnityEngine;

public class WarperController : AIController
{
	private enum WarperState {
		WS_IDLE,
		WS_WARPING_IN,
		WS_WARPING_OUT,
		WS_ATTACKING
	}
	
	public tk2dSpriteAnimator mSpriteAnimator = null;
	
	public float mWarpTimer = 4.0f;
	private float mWarpCountdown = 0.0f;
	
	private WarperState mWarperState = WarperState.WS_IDLE;	
	
	private AudioSource mSoundTeleportIn = null;
	private AudioSource mSoundTeleportOut = null;
	
	public override void Spawn(uint inParentID, int inWaveID, Vector3 inPos, float inLifeTime, int inAILevel, int inOverrideAIM, float moveSpeedScale) {
		base.Spawn(inParentID, inWaveID, inPos, inLifeTime, inAILevel, inOverrideAIM, moveSpeedScale);
		
		AudioManager audioMan = GameDirector.GetInstance().NAudioManager;
		// Each sound source is created once and reused on later spawns; only its clip is
		// reassigned.
		if(mSoundTeleportIn == null) {
			mSoundTeleportIn = audioMan.AddSoundSource(CachedGameObject);
		}
		
		mSoundTeleportIn.clip = audioMan.GetAudioClip("warperTeleportIn");
		
		if(mSoundTeleportOut == null) {
			mSoundTeleportOut = audioMan.AddSoundSource(CachedGameObject);
		}
		
		mSoundTeleportOut.clip = audioMan.GetAudioClip("warperTeleportOut");
		
		// Spawn always sets the timer to 1, so the countdown lands between 0.4 and 1.6 seconds.
		mWarpTimer = 1.0f;
		mWarpCountdown = mWarpTimer + Random.Range(-0.6f, 0.6f);
		
		mWarperState = WarperState.WS_IDLE;
		
		// The state was just set to idle, so the guard in DoWarpOut passes and the enemy warps out
		// at once.
		DoWarpOut();
	}
	
	public override bool Tick() {
		bool ret = base.Tick();
		
		// Once the countdown reaches zero it stops decreasing, until CompletedWarpIn sets it
		// again.
		if(ret) {
			if(mWarperState == WarperState.WS_IDLE) {
				if(mWarpCountdown > 0.0f) {
					mWarpCountdown -= GameDirector.GameDeltaTime;
					if(mWarpCountdown <= 0.0f) {
						DoWarpOut();
					}
				}
			}
		}
		
		return ret;
	}
	
	private void GoToIdle() {
		if(IsAIStateAlive()) {
			mWarperState = WarperState.WS_IDLE;
			mSpriteAnimator.Play("SA_Idle");
			// Clearing the callback keeps a finished warp handler from firing on the idle
			// animation.
			mSpriteAnimator.AnimationCompleted = null;
		}
	}
	
	private void CompletedWarpIn(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip) {
		if(IsAIStateAlive()) {
			if(mWarperState == WarperState.WS_WARPING_IN) {
				EnableAllTargetting();
				mWarpCountdown = mWarpTimer + Random.Range(-0.6f, 0.6f);
				GoToIdle();
			}
		}
	}
	
	private Vector3 GetNextWarpPosition() {
		Vector3 screenPos = Camera.mainCamera.WorldToScreenPoint(transform.position);
		float screenX2 = Camera.mainCamera.GetScreenWidth() * 0.5f;
		float screenY2 = Camera.mainCamera.GetScreenHeight() * 0.5f;
		
		// The new x falls between 50% and 90% of screen width, and y moves to the other vertical
		// half. For a 600-pixel screen, a position in the upper half gives y from 98 to 320, and
		// one in the lower half gives 320 to 542.
		float newScreenX = screenX2 + Random.Range(0f, screenX2 * 0.8f);
		float newScreenY = Random.Range(0f, screenY2 * 0.74f);
		if(screenPos.y >= screenY2){
			newScreenY = screenY2 + 20f - newScreenY;
		} else {
			newScreenY = screenY2 + 20f + newScreenY;
		}
		
		
		Vector3 newWorldPos = Camera.mainCamera.ScreenToWorldPoint(new Vector3(newScreenX, newScreenY, 0));
		
		// The depth given to ScreenToWorldPoint is 0, and the world z is then fixed at -40.
		newWorldPos.z = -40;
		
		return newWorldPos;
	}
	
	private void DoWarpIn(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip) {
		if(IsAIStateAlive()) {
			if(mWarperState == WarperState.WS_WARPING_OUT) {
				mWarperState = WarperState.WS_WARPING_IN;
				mSpriteAnimator.Play("SA_Warp_In");
				mSpriteAnimator.AnimationCompleted = CompletedWarpIn;
				GameDirector.GetInstance().NAudioManager.PlaySoundSource(mSoundTeleportIn, 0.3f);
				
				// The move happens as the warp-in starts, while targeting is being switched off.
				transform.position = GetNextWarpPosition();
				
				DisableAllTargetting();
			}
		}
	}
	
	private void DoWarpOut() {
		if(IsAIStateAlive()) {
			if(mWarperState == WarperState.WS_IDLE) {
				mWarperState = WarperState.WS_WARPING_OUT;
				// If the warp-out animation is already playing, neither the animation nor the
				// callback is reset.
				if(!mSpriteAnimator.IsPlaying("SA_Warp_Out")) {
					mSpriteAnimator.Play("SA_Warp_Out");
					mSpriteAnimator.AnimationCompleted = DoWarpIn;
				}
				GameDirector.GetInstance().NAudioManager.PlaySoundSource(mSoundTeleportOut, 0.3f);
			}
		}
	}
	
	public override void AttackStartCallback() {
		// An attack from any other state is logged, but the state still switches to attacking.
		if(mWarperState != WarperState.WS_IDLE) {
			Debug.LogError("Warper not in idle start for attacking.");
		}
		
		mWarperState = WarperState.WS_ATTACKING;
	}
	
	public override void AttackFinishCallback() {
		GoToIdle();
	}
	
	public override bool IsOkayToAttack() {
		return IsAIStateAlive() && mWarperState == WarperState.WS_IDLE;
	}
}

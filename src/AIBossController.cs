/*
 * Boss variant of the AI controller that mirrors its health on the HUD boss bar and tints its
 * renderers when highlighted. Spawn shows the bar at full health and Destroy hides it. Each damage
 * notification recomputes the health ratio from the vulnerable damageable targets gathered by the
 * base class. Player kills also count toward the game instance's boss total.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIBossController : AIController {
	
	public	bool 					mDebugMode = false;
	public	string					mHUDName;

	/// <summary>
	/// Counts cached once in Awake, so the loops below only cover renderers already in the lists at
	/// that point.
	/// </summary>
	private	int 					mNumMeshRenderers;
	public	List<MeshRenderer>		mMeshRenderers = new List<MeshRenderer>();

	private	int 					mNumSkinnedMeshRenderers;
	public	List<SkinnedMeshRenderer>		mSkinnedMeshRenderers = new List<SkinnedMeshRenderer>();

	protected float mHPRatio;
	
	public AIBossController() {
	}
	
	public override bool IsBossController() {
		return true;
	}

	public override void Awake () {
		base.Awake();

		// Runs after base.Awake so the base class has already gathered the damageable targets
		// before the counts are cached.
		mNumMeshRenderers = mMeshRenderers.Count;
		mNumSkinnedMeshRenderers = mSkinnedMeshRenderers.Count;
	}

	public override void Spawn(uint inParentID, int inWaveID, Vector3 inPos, float inLifeTime, int inAILevel, int inOverrideAIM, float moveSpeedScale) {
		base.Spawn(inParentID, inWaveID, inPos, inLifeTime, inAILevel, inOverrideAIM, moveSpeedScale);

		// Resets the ratio to full health for every respawn, because a pooled boss keeps its
		// previous value.
		mHPRatio = 1.0f;

		HUDManager hudManager = GameDirector.GetInstance().NHUD;
		if (hudManager != null) {
			hudManager.ShowBossHP(mHUDName);
			hudManager.SetBossHP(1.0f, 0.5f);
		}
	}

	public override void Destroy() {

		HUDManager hudManager = GameDirector.GetInstance().NHUD;
		if (hudManager != null) {
			hudManager.HideBossHP();
		}

		base.Destroy();
	}

	public override void Kill(bool bPlayDeathAnim) {

		// Repeat kills return before base.Kill runs again, so the kill credit and broadcasts
		// happen at most once.
		if (IsKilled) {
			return;
		}

		base.Kill(bPlayDeathAnim);
	}

	public override void KilledByPlayer() {

		GameInstance inst = GameDirector.GetInstance().mGameInstance;

		// The boss total rises before base.KilledByPlayer runs.
		inst.mBossesKilled++;

		base.KilledByPlayer();
	}

	public override void NotifyTakeDamage(uint instigatorNID, int inDamage, bool isPlayerWeapon, DamagebleTarget damageTarget) {
		base.NotifyTakeDamage(instigatorNID, inDamage, isPlayerWeapon, damageTarget);

		HUDUpdateBossHP();
	}

	public void HUDUpdateBossHP() {
		HUDManager hudManager = GameDirector.GetInstance().NHUD;
		if (hudManager != null) {
			int totalHp = 0;
			int currHp = 0;

			// Sums only the non-armor, non-invulnerable targets, and counts negative values as
			// zero. Example: targets at 100 of 100 and 30 of 50 give 130 / 150, about 0.87.
			for (int i=0; i<mNumDamageableTargets; ++i) {
				// Important bosses have the primary hitpoints on it. Ignore any damage targets that are armor or invulnerable.
				if (!mDamageableTargets[i].mArmor && !mDamageableTargets[i].mInvulnerable) {
					totalHp += (mDamageableTargets[i].TotalHitPoints > 0) ? mDamageableTargets[i].TotalHitPoints : 0;
					currHp += (mDamageableTargets[i].HitPoints > 0) ? mDamageableTargets[i].HitPoints : 0;
				}
			}

			// If there are no vulnerable hit points at all, the HUD bar is left unchanged and the
			// division by zero is avoided.
			if (totalHp > 0) {
				mHPRatio = ((float)(currHp)) / ((float)(totalHp));
				hudManager.SetBossHP(mHPRatio, 0.25f);
			}
		}
	}

	/// <summary>
	/// While a highlight is active, red and alpha stay at 1 and green and blue follow
	/// CalculateValue. A value of 1 leaves the colour white, and lower values tint it towards red.
	/// </summary>
	protected override void UpdateHighlight() {

		if (mHighlightInfo.IsActive()) {

			// Damage color
			if (mMeshRenderers != null && mNumMeshRenderers > 0) {
				// Renderer.material gives each renderer its own material instance, so the tint
				// does not spread to other objects that share the material.
				float scaleValue = mHighlightInfo.CalculateValue();

				Color col;
				for (int i=0; i<mNumMeshRenderers; ++i) {
					col = mMeshRenderers[i].material.color;
					col.r = 1.0f;
					col.g = scaleValue;
					col.b = scaleValue;
					col.a = 1.0f;
					mMeshRenderers[i].material.color = col;
				}
			}

			if (mSkinnedMeshRenderers != null && mNumSkinnedMeshRenderers > 0) {
				float scaleValue = mHighlightInfo.CalculateValue();

				Color col;
				for (int i=0; i<mNumSkinnedMeshRenderers; ++i) {
					col = mSkinnedMeshRenderers[i].material.color;
					col.r = 1.0f;
					col.g = scaleValue;
					col.b = scaleValue;
					col.a = 1.0f;
					mSkinnedMeshRenderers[i].material.color = col;
				}
			}
		}
	}
}

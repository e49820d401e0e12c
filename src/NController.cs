/*
 * Base controller for pooled objects. It adds hit highlighting, an invulnerability timer, kill
 * state, and save and load of that timer, plus virtual hooks for subclasses. Spawn resets per-life
 * state, Tick runs the invulnerability countdown, and NotifyTakeDamage starts a highlight that
 * UpdateHighlight applies to every child sprite.
 */
using UnityEngine;

public class NController : NPoolGameObj {
	public enum DEATH_ANIM {
		DEATH_NONE = 0,
		DEATH_FALL,
		DEATH_DISAPPEAR
	};
	
	public enum TARGET_ATTACK_POSITION {
		TA_NONE = 0,
		TA_HIGH,
		TA_MIDDLE,
		TA_LOW
	};

	public float mHighlightDuration;
	protected NEaser mHighlightInfo;
	
	tk2dSprite[] mAnimSprites = null;
	int mNumSprites = 0;
	
	public float mDeathTimer;					// Set to a value if death fall animation lasts for a certain period, othewise, leave at 0 if kill immediately when death finishes.
	protected float mDeathCountdown;
	
	public NController.DEATH_ANIM mDeathAnim;
	
	protected float mInvulnerableCountdown;
	
	bool mKilled;
	public bool IsKilled { get { return mKilled; } }
	
	public bool mDisableKillzoneAffected;
	
	
	// Virtual for knowing what time of controller
	public virtual bool IsPlayerController() { return false; }
	public virtual bool IsBossController() { return false; }
	
	public virtual int CalculateDamageToApply(uint instigatorNID, int inDamage, bool isPlayerWeapon) { return inDamage; }
	
	public virtual void SaveGame(NProfileTable profile, string key) {
		// LoadGame must use the same key, since both append this suffix.
		profile.SetFloat(key + "INVLCOUNTDOWN", mInvulnerableCountdown);
	}
	
	public virtual bool LoadGame(NProfileTable profile, string key) {
		mInvulnerableCountdown = profile.GetFloat(key + "INVLCOUNTDOWN", mInvulnerableCountdown);
		return true;
	}
	
	// Virtual functions overriden for setup/cleanup
	public override void Awake() {
		base.Awake();
		mHighlightInfo = new NEaser(NEaser.NEASE_TYPE.NEASE_OUT);
		// The true argument includes inactive children, so sprites hidden at Awake are tinted too.
		mAnimSprites = gameObject.GetComponentsInChildren<tk2dSprite>(true);
		mNumSprites = mAnimSprites.Length;
	}
	
	public override void Spawn(uint inParentNID) {
		base.Spawn(inParentNID);
		// Each spawn refills the death countdown from mDeathTimer.
		mDeathCountdown = mDeathTimer;
		mInvulnerableCountdown = 0.0f;
		mKilled = false;
	}
	
	public override bool Tick() {
		// The countdown runs only on frames where the base Tick returns true. Otherwise this
		// returns false at once.
		if (base.Tick()) {	// Return True for destroying
			if(mInvulnerableCountdown > 0.0f) {
				mInvulnerableCountdown -= Time.deltaTime;
				// Fires once, on the frame the countdown crosses zero.
				if (mInvulnerableCountdown <= 0.0f) {
					DeactivateInvulnerability();
				}
			}
		}
		else {
			return false;
		}
		return true;
	}

	// Common virtuals
	public virtual void ActivateInvulnerability(float time) {
		mInvulnerableCountdown = time;
	}
	
	public virtual void DeactivateInvulnerability() { }
	
	public virtual void NotifyTakeDamage(uint instigatorNID, int inDamage, bool isPlayerWeapon, DamagebleTarget damageTarget) {
		mHighlightInfo.Activate(mHighlightDuration, 0.0f, 1.0f);
	}
	
	public virtual void NotifyDamageableTargetKilled(DamagebleTarget inTarget) {
	}
	
	protected virtual void UpdateHighlight() {
		if (mHighlightInfo.IsActive() && mAnimSprites != null && mNumSprites > 0) {
			// Green and blue take the easer's value while red and alpha are forced to 1, so 0
			// shows pure red and 1 shows white.
			float hlpct = mHighlightInfo.CalculateValue();
			Color col;
			for (int i = 0; i < mNumSprites; ++i) {
				col = mAnimSprites[i].color;
				col.r = 1.0f;
				col.g = hlpct;
				col.b = hlpct;
				col.a = 1.0f;
				mAnimSprites[i].color = col;
			}
		}
	}
	
	public virtual void Kill(bool bPlayDeathAnim) {
		mKilled = true;
	}

	public virtual int GetShieldAbsorbedDamage(int inDamage) {
		return inDamage;
	}
	
	protected AudioSource AddSoundSource(AudioManager audioManager, AudioSource source, AudioClip clip) {
		// Creates a source on this object only when none is passed. Either way the clip is
		// replaced.
		if (source == null) {
			source = audioManager.AddSoundSource(gameObject);
		}
		source.clip = clip;
		
		return source;
	}

	public virtual bool IsOkayToAttack() {
		return true;
	}

	public virtual void AttackStartCallback() {
	}
	
	public virtual void AttackFinishCallback() {
	}
}

/*
 * A boss that spins up, charges between a point on the screen's right edge and the player while
 * dropping SpikeBombs, and then spins down and rests until its next attack. Spawn scales speed and
 * attack timing by AI level, plays the birth animation and prepares two looping spin sounds. Tick
 * drives the attack and idle states: the attack spin-up ramps rotation and swaps spin sounds by
 * how fast it turns, and idle decays rotation and speed while counting down to StartAttackState.
 * Tick does nothing in the birth state, so StartAttackState must be called to leave it. Once
 * killed, the boss falls down and to the left while still spinning.
 */
using UnityEngine;

public class Spikey : AIBossController {
    /// <summary>
    /// Tick only acts on ATTACK and IDLE; DYING is set by Kill.
    /// </summary>
    private enum ACTION_STATE {
        ACTION_BIRTH,
        ACTION_IDLE,
        ACTION_ATTACK,
        ACTION_DYING
    }

    private const string mRootAnimBirth = "Spikey_Birth";

    private const string mAnimIdle = "idle";
    private const string mAnimOpen = "open";
    private const string mAnimClose = "close";

    public Animation mRootAnimation = null;
    public Animation mMeshAnimation = null;

    /// <summary>
    /// Base time between attacks; the value in use is mActualAttackTimer, adjusted per AI level in
    /// Spawn.
    /// </summary>
    public float mAttackTimer = 7.0f;
    private float mAttackCooldown = 0.0f;
    private float mActualAttackTimer = 0.0f;
    public float mAttackRotationRateMax = 20.0f;
    public float mAttackRotationRateAccel = 20.0f;
    public float mAttackRotationRateDeccel = 5.0f;
    public float mBirthRotationRateMax = 100.0f;
    private float mAttackRotationRate = 0.0f;
    private Quaternion mAttackStopRotation = Quaternion.identity;

    private ACTION_STATE mActionState = ACTION_STATE.ACTION_BIRTH;

    /// <summary>
    /// Point the boss moves toward, set by CalculateNextPosition and GetPlayerTargetPosition.
    /// </summary>
    private Vector3 mTargetPos;
    public float mMoveSpeedMax = 50.0f;
    public float mMoveSpeedAcceleration = 20.0f;
    private float mMoveSpeed = 0.0f;
    private float mActualMoveSpeedMax = 0.0f;

    public ParticleSystem mParticleSystemDeathExplosion = null;

    private AudioSource mSoundSpikeySpinMedium = null;
    private AudioSource mSoundSpikeySpinFast = null;

    public int mMaxAttacksRuns = 7;

    public float mSpikeBallSpawnTimer = 3.5f;
    /// <summary>
    /// Counts down only while attacking, so bombs drop only during attacks.
    /// </summary>
    private float mSpikeBallCountdown = 0;

    public override void Awake() {
        base.Awake();
        mParticleSystemDeathExplosion.Stop();
    }

    public override void Spawn(uint inParentID, int inWaveID, Vector3 inPos, float inLifeTime, int inAILevel, int inOverrideAIM, float moveSpeedScale) {
        base.Spawn(inParentID, inWaveID, inPos, inLifeTime, inAILevel, inOverrideAIM, moveSpeedScale);

        mAttackRotationRate = 0.0f;
        mMoveSpeed = 0.0f;

        mActualMoveSpeedMax = mMoveSpeedMax;
        mActualAttackTimer = mAttackTimer;

        // With the defaults (speed 50, timer 7), level 1 gives speed 45, level 2 gives timer 6.5,
        // and level 3 gives speed 65 and timer 6; other levels keep the defaults.
        if (mAILevel == 1) {
            mActualMoveSpeedMax -= 5.0f;
        } else if (mAILevel == 2) {
            mActualAttackTimer -= 0.5f;
        } else if (mAILevel == 3) {
            mActualMoveSpeedMax += 15.0f;
            mActualAttackTimer -= 1.0f;
        }

        mAttackCooldown = mActualAttackTimer;

        mParticleSystemDeathExplosion.Stop();

        StartBirthState();

        AudioManager audioMan = GameDirector.GetInstance().NAudioManager;

        // The spin sources are set to loop here; Tick and GoToIdleState later switch looping off
        // so a sound ends after its current pass.
        mSoundSpikeySpinMedium = AddSoundSource(audioMan, mSoundSpikeySpinMedium, audioMan.GetAudioClip("spikeySpinMedium"));
        mSoundSpikeySpinMedium.loop = true;
        mSoundSpikeySpinFast = AddSoundSource(audioMan, mSoundSpikeySpinFast, audioMan.GetAudioClip("spikeySpinFast"));
        mSoundSpikeySpinFast.loop = true;

        // With the default timer of 3.5, the first bomb drops after 3.5 to 5.5 seconds of
        // attacking.
        mSpikeBallCountdown = mSpikeBallSpawnTimer + Random.Range(0f, 2f);
    }

    public override bool Tick() {
        bool ret = base.Tick();
        bool checkMovement = false;
        float deltaTime = GameDirector.GameDeltaTime;

        if (mAIState == AISTATE.AIS_LIVE) {
            if (mActionState == ACTION_STATE.ACTION_ATTACK) {
                // During spin-up checkMovement stays false, so the boss turns in place while
                // mMoveSpeed still builds. When the rate reaches its maximum, the target is
                // retargeted to the player. With defaults of 20 for both the maximum and the
                // acceleration, spin-up takes one second.
                if (mAttackRotationRate < mAttackRotationRateMax) {
                    mAttackRotationRate += deltaTime * mAttackRotationRateAccel;
                    if (mAttackRotationRate >= mAttackRotationRateMax) {
                        mAttackRotationRate = mAttackRotationRateMax;
                        GetPlayerTargetPosition();
                    }
                    AudioManager audioMan = GameDirector.GetInstance().NAudioManager;

                    // From 20% to 70% of max rotation the medium loop plays. From 70% the medium
                    // loop is left to end and the fast loop starts.
                    float rotRatio = mAttackRotationRate / mAttackRotationRateMax;
                    if (rotRatio >= 0.2f && rotRatio < 0.7f) {
                        if (!mSoundSpikeySpinMedium.isPlaying) {
                            mSoundSpikeySpinMedium.loop = true;
                            audioMan.PlaySoundSource(mSoundSpikeySpinMedium, 0.5f);
                        }
                    } else if (rotRatio >= 0.7f) {
                        if (mSoundSpikeySpinMedium.isPlaying) {
                            mSoundSpikeySpinMedium.loop = false;
                        }
                        if (!mSoundSpikeySpinFast.isPlaying) {
                            mSoundSpikeySpinFast.loop = true;
                            audioMan.PlaySoundSource(mSoundSpikeySpinFast, 0.5f);
                        }
                    }
                } else {
                    checkMovement = true;
                }

                transform.Rotate(0f, mAttackRotationRate * deltaTime, 0f);

                if (mMoveSpeed < mActualMoveSpeedMax) {
                    mMoveSpeed = Mathf.Min(mMoveSpeed + mMoveSpeedAcceleration * deltaTime, mActualMoveSpeedMax);
                }

                mSpikeBallCountdown -= deltaTime;
                if (mSpikeBallCountdown <= 0) {
                    NPool pool = NPool.GetInstance();
                    NPoolGameObj ballObj = pool.GetFreeObject("Prefab/Weapons/PFSpikeBomb", true);

                    if (ballObj != null) {
                        int diff = GameDirector.GetInstance().mGameInstance.Difficulty;
                        // Difficulty 1 gives a 5 second bomb and difficulty 3 a 10 second one. The
                        // zero direction and speed leave the bomb where it was dropped, and each
                        // bomb carries 50 damage.
                        float bombLife = 5f + ((diff - 1) * 2.5f);
                        SpikeBomb bomb = ballObj.CachedGameObject.GetComponent<SpikeBomb>();
                        bomb.Spawn(this.NID, transform.position, 50, bombLife, Vector3.zero, 0f);
                    }

                    mSpikeBallCountdown = mSpikeBallSpawnTimer + Random.Range(0f, 2f);
                }
            } else if (mActionState == ACTION_STATE.ACTION_IDLE) {
                // Spin-down after an attack; at the default deceleration of 5, a rate of 20 takes
                // four seconds to reach zero.
                if (mAttackRotationRate > 0) {
                    mAttackRotationRate = Mathf.Max(mAttackRotationRate - deltaTime * mAttackRotationRateDeccel, 0f);
                    transform.Rotate(0f, mAttackRotationRate * Time.deltaTime, 0f);

                    float rotRatio = mAttackRotationRate / mAttackRotationRateMax;
                    // Below 30% of max rotation both loops are released: the medium one ends after
                    // its current pass, and the fast one stops at once.
                    if (rotRatio < 0.3f) {
                        if (mSoundSpikeySpinMedium.isPlaying) {
                            mSoundSpikeySpinMedium.loop = false;
                        }

                        if (mSoundSpikeySpinFast.isPlaying) {
                            mSoundSpikeySpinFast.loop = false;
                            mSoundSpikeySpinFast.Stop();
                        }
                    }
                }

                if (mMoveSpeed > 0f) {
                    // Speed decays slightly slower than it built up; checkMovement keeps the boss
                    // coasting toward its target until the speed reaches zero.
                    mMoveSpeed = Mathf.Max(mMoveSpeed - (mMoveSpeedAcceleration * 0.999f) * deltaTime, 0f);
                    checkMovement = true;
                }

                // The attack cooldown runs down only in idle and starts the next attack when it
                // reaches zero.
                mAttackCooldown -= deltaTime;
                if (mAttackCooldown <= 0) {
                    StartAttackState();
                }
            }

            // When the target is closer than one step, the boss snaps onto it and picks the next
            // target. For example, at speed 50 and a 0.02 s frame the step is 1 unit, so a target
            // 0.8 units away is reached this frame.
            if (checkMovement) {
                Vector3 newPos = transform.position;

                Vector3 toVec = mTargetPos - newPos;
                float magnToTarg = toVec.magnitude;

                float moveDist = mMoveSpeed * deltaTime;
                if (magnToTarg < moveDist) {
                    newPos = mTargetPos;
                    CalculateNextPosition();
                } else {
                    toVec.Normalize();
                    newPos += toVec * moveDist;
                }

                transform.position = newPos;
            }

        } else if (mAIState == AISTATE.AIS_KILLED) {
            // After death, speed builds to 70% of max (35 with the default 50). The boss falls at
            // that speed and drifts left at a fifth of it (7 units per second).
            if (mMoveSpeed < (mActualMoveSpeedMax * 0.7f)) {
                mMoveSpeed = Mathf.Min(mMoveSpeed + mMoveSpeedAcceleration * deltaTime, mActualMoveSpeedMax * 0.7f);
            }

            Vector3 newPos = transform.position;

            newPos.x -= mMoveSpeed * 0.2f * deltaTime;
            newPos.y -= mMoveSpeed * deltaTime;

            transform.position = newPos;

            // Kill does not reset the rotation rate, so the boss keeps spinning at the rate it
            // had.
            if (mAttackRotationRate > 0) {
                transform.Rotate(0f, mAttackRotationRate * deltaTime, 0f);
            }
        }

        return ret;
    }

    public override void NotifyTakeDamage(uint instigatorNID, int inDamage, bool isPlayerWeapon, DamagebleTarget damageTarget) {
        base.NotifyTakeDamage(instigatorNID, inDamage, isPlayerWeapon, damageTarget);

        // Below 75% health the smoke effect starts, with an emission rate scaled to lost health:
        // 60% health gives 40. The rate is set only when the effect starts, not while it plays.
        if (mHPRatio < 0.75f && !mParticleSystemDeathExplosion.isPlaying) {
            mParticleSystemDeathExplosion.Play();
            mParticleSystemDeathExplosion.emissionRate = (int)(100 * (1.0f - mHPRatio));
        }
    }

    public void StartBirthState() {
        mActionState = ACTION_STATE.ACTION_BIRTH;
        mRootAnimation.Play(mRootAnimBirth);
    }

    public void GoToIdleState() {
        // The early return keeps repeated calls from re-randomising the cooldown or restarting
        // sounds.
        if (mActionState == ACTION_STATE.ACTION_IDLE) {
            return;
        }

        if (mSoundSpikeySpinFast.isPlaying) {
            mSoundSpikeySpinFast.loop = false;
        }

        // If the boss is still spinning, the medium loop is restarted to cover the spin-down.
        if (mAttackRotationRate > 0 && !mSoundSpikeySpinMedium.isPlaying) {
            AudioManager audioMan = GameDirector.GetInstance().NAudioManager;
            mSoundSpikeySpinMedium.loop = true;
            audioMan.PlaySoundSource(mSoundSpikeySpinMedium, 0.5f);
        }

        mActionState = ACTION_STATE.ACTION_IDLE;
        mMeshAnimation.CrossFadeQueued(mAnimIdle, 0.3f, QueueMode.CompleteOthers);

        // With the default timer of 7, the next attack comes 7 to 8 seconds after entering idle.
        mAttackCooldown = Random.Range(mActualAttackTimer, mActualAttackTimer + 1.0f);
    }

    public void StartAttackState() {
        if (mActionState == ACTION_STATE.ACTION_ATTACK) {
            return;
        }

        // Only the first attack after birth sets the base class's radar cooldown.
        if (mActionState == ACTION_STATE.ACTION_BIRTH) {
            mDamageTargetRadarCooldown = 0.1f;
        }

        mMeshAnimation.CrossFade(mAnimOpen);
        // A zero rate restarts the spin-up, so the boss turns in place before moving toward its
        // new target.
        mAttackRotationRate = 0;
        CalculateNextPosition();
        mActionState = ACTION_STATE.ACTION_ATTACK;
    }

    private void CalculateNextPosition() {
        // From the left half of the screen, the target becomes a point at 95% of screen width and
        // 20% to 80% of its height. From the right half, the target is the player, so the charges
        // alternate sides. The screen point keeps its depth, so the target stays at the boss's
        // current distance from the camera.
        float screenWidth = Camera.mainCamera.GetScreenWidth();
        Vector3 currScreenPos = Camera.mainCamera.WorldToScreenPoint(transform.position);

        if (currScreenPos.x < (screenWidth * 0.5f)) {
            currScreenPos.x = (screenWidth * 0.95f);
            currScreenPos.y = Camera.mainCamera.GetScreenHeight() * Random.Range(0.2f, 0.8f);

            mTargetPos = Camera.mainCamera.ScreenToWorldPoint(currScreenPos);
        } else {
            GetPlayerTargetPosition();
        }
    }

    private void GetPlayerTargetPosition() {
        PlayerController player = GameDirector.GetInstance().Player;
        // With no live player, mTargetPos keeps its previous value.
        if (player != null && player.IsControllerAlive()) {
            mTargetPos = player.transform.position;
            mTargetPos.y += Random.Range(-10f, 10f);
        }
    }

    public void StopAttackState() {
        if (mActionState != ACTION_STATE.ACTION_ATTACK) {
            return;
        }

        mMeshAnimation.CrossFade(mAnimClose);

        GoToIdleState();
    }

    public override void Kill(bool bPlayDeathAnim) {
        // The early return keeps a repeated kill from replaying the death setup.
        if (IsKilled) {
            return;
        }

        if (mActionState != ACTION_STATE.ACTION_DYING) {
            mActionState = ACTION_STATE.ACTION_DYING;

            if (mSoundSpikeySpinFast.isPlaying) {
                mSoundSpikeySpinFast.Stop();
            }
            if (mSoundSpikeySpinMedium.isPlaying) {
                mSoundSpikeySpinMedium.Stop();
            }

            if (!mParticleSystemDeathExplosion.isPlaying) {
                mParticleSystemDeathExplosion.Play();
            }
            // Death sets a fixed rate of 300, whatever rate the damage-scaled effect had.
            mParticleSystemDeathExplosion.emissionRate = 300;

            // The boss starts its death fall from rest.
            mMoveSpeed = 0;
        }

        base.Kill(bPlayDeathAnim);
    }

    public override void Destroy() {
        mParticleSystemDeathExplosion.Stop();
        base.Destroy();
    }

    public override void NotifyDamageableTargetKilled(DamagebleTarget inTarget) {
        // The killed target's linked object is hidden, and the base handler is not called.
        if (inTarget.mAssociatedGameObject != null) {
            inTarget.mAssociatedGameObject.SetActive(false);
        }
    }
}

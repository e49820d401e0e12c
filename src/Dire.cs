/*
 * Runs the boss as a state machine driven by Tick. After the intro move ends it opens with a spike
 * volley, then alternates between a short random idle and a chosen action. DoNextAction either
 * starts an attack at once or sends the mover toward a position and records the attack in
 * mPendingActionState, which Tick starts once the remaining distance is small enough. Each attack
 * lasts as long as its body animation plays and then returns to idle, with timed triggers for the
 * whip tentacles and the headbutt lunge. Spawn tunes back armor, spike speed, move speeds and
 * volley size by stage difficulty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Dire AI, used in Boss fight
/// </summary>
public class Dire : AIBossController {
    // animations
    private const string mAnimIdle = "idle";
    private const string mAnimFireball = "fireball";
    private const string mAnimWhip = "whip";
    private const string mAnimHeadButt = "headbutt";

    // movement
    private const float mStageBoundsLeft    = -40.0f;
    private const float mStageBoundsRight   = 35.0f;
    private const float mStageBoundsTop     = 28.0f;
    private const float mStageBoundsBottom  = -40.0f;

    // attacks
    private const float mPlayerWhipAttackDistanceMaxX       = 55.0f;
    private const float mPlayerWhipAttackDistanceMaxY       = 40.0f;
    private const float mPlayerHeadButtAttackDistanceMinX   = 110.0f;
    private const float mPlayerHeadButtAttackDistanceMaxY   = 25.0f;
    private const float mPlayerFireballAttackDistanceMinX   = 120.0f;
    private const float mPlayerFireballAttackDistanceMaxY   = 15.0f;

    // objects
    public Animation mParentAnimation;
    public Animation mBodyAnimation;
    public Animation mDeathAnimation;
    /// <summary>
    /// DelayAnimate reads indices 0 to 5, so all six entries must be assigned.
    /// </summary>
    public Animation[] mSacAnimation = new Animation[6];
    public List<DamagebleTarget> mTentacleColliders = new List<DamagebleTarget>();
    public DamagebleTarget mBackArmor;
    public DireSpikeWeapon mDireSpikeWeapon;
    public List<ParticleSystem> mBloodExplosionParticles = new List<ParticleSystem>();
    /// <summary>
    /// Spikes per fireball volley, set by difficulty in Spawn and passed to TurnOnAttack. If the
    /// difficulty matches none of the three branches, it keeps its previous value, which is zero on
    /// a fresh instance.
    /// </summary>
    private int mNumAttackingSpikes;


    // attack states
    private enum ACTION_STATE
    {
        ACTION_NONE = 0,
        ACTION_INTRO_FLYIN,
        ACTION_IDLE,
        ACTION_ATTACK_FIREBALL,
        ACTION_ATTACK_WHIP,
        ACTION_ATTACK_HEADBUTT,
        ACTION_FLYING_AROUND,
        ACTION_DYING

    }

    /// <summary>
    /// mPendingActionState holds the action to start once the mover gets close to its target.
    /// ACTION_NONE means nothing is queued. Every attack start and GoToIdle clear it.
    /// </summary>
    private ACTION_STATE mActionState;
    private ACTION_STATE mPendingActionState;


    /// <summary>
    /// Seconds left before idle picks the next action. Zero means idle is waiting on a pending move
    /// instead.
    /// </summary>
    private float mIdleCountdown;
    /// <summary>
    /// Time since the whip or headbutt started, together with a one-shot flag, so that the tentacle
    /// arming or the lunge happens once per attack.
    /// </summary>
    private float mAttackTimer;
    private bool mAttackTriggerPending;


    #region NGameObject

    /// <summary> Spawn AI </summary>
    public override void Spawn(uint inParentID, int inWaveID, Vector3 inPos, float inLifeTime, int inAILevel, int inOverrideAIM, float moveSpeedScale)
    {
        base.Spawn(inParentID, inWaveID, inPos, inLifeTime, inAILevel, inOverrideAIM, moveSpeedScale);


        // Starts the six sac pulses at staggered times between 0.2 and 1.45 seconds so they do not
        // pulse in step.
        StartCoroutine(DelayAnimate(0.2f, 0));
        StartCoroutine(DelayAnimate(0.5f, 1));
        StartCoroutine(DelayAnimate(0.65f, 2));
        StartCoroutine(DelayAnimate(1.0f, 3));
        StartCoroutine(DelayAnimate(1.3f, 4));
        StartCoroutine(DelayAnimate(1.45f, 5));

        // Each tentacle collider is spawned with this boss as owner and then hidden. Only the whip
        // attack shows them.
        for (int i = mTentacleColliders.Count, j = 0; j < i; j++)
        {
            mTentacleColliders[j].Spawn(NID, this, 0);
        }

        SetupTentacles(false, false);


        // Turns every damageable target's object back on, because NotifyDamageableTargetKilled
        // hides each one that is destroyed.
        for (int i = 0; i < mNumDamageableTargets; i++)
        {
            if (mDamageableTargets[i].mAssociatedGameObject != null)
            {
                mDamageableTargets[i].mAssociatedGameObject.SetActive(true);
            }
        }

        // Tick stays in the fly-in state until the mover reports no move, then fires the opening
        // volley.
        mPendingActionState = ACTION_STATE.ACTION_NONE;
        mActionState = ACTION_STATE.ACTION_INTRO_FLYIN;
        mBodyAnimation.Play(mAnimIdle);

        DisableBloodExplosions();

        // Normal gives an unarmored back and 3 spikes; hard gives armor and 4 spikes; insane gives
        // armor and 5 spikes. Move 0 is the repositioning move from DoNextAction and move 1 is the
        // headbutt lunge, so their speeds grow with difficulty too.
        int stageDifficulty = NAppProfile.GetInstance().CurrentStageDifficulty;
        if (stageDifficulty == (int)NStageDifficultyProfile.NStageDifficulty.NSTAGE_DIFFICULTY_NORMAL)
        {
            mBackArmor.mArmor = false;
            mDireSpikeWeapon.mSpeed = 120;
            mAIMover.mMoveInfos[0].moveMaxSpeed = 30.0f;

            mAIMover.mMoveInfos[1].moveMaxSpeed = 500.0f;
            mAIMover.mMoveInfos[1].moveMaxSpeed = 150.0f;

            mNumAttackingSpikes = 3;

        }
        else if (stageDifficulty == (int)NStageDifficultyProfile.NStageDifficulty.NSTAGE_DIFFICULTY_HARD)
        {
            mBackArmor.mArmor = true;
            mDireSpikeWeapon.mSpeed = 150;
            mAIMover.mMoveInfos[0].moveMaxSpeed = Dire.mPlayerWhipAttackDistanceMaxY;

            mAIMover.mMoveInfos[1].moveMaxSpeed = 600.0f;
            mAIMover.mMoveInfos[1].moveMaxSpeed = 200.0f;

            mNumAttackingSpikes = 4;

        }
        else if (stageDifficulty == (int)NStageDifficultyProfile.NStageDifficulty.NSTAGE_DIFFICULTY_INSANE)
        {
            mBackArmor.mArmor = true;
            mDireSpikeWeapon.mSpeed = 200;
            mAIMover.mMoveInfos[0].moveMaxSpeed = 50.0f;

            mAIMover.mMoveInfos[1].moveMaxSpeed = 700.0f;
            mAIMover.mMoveInfos[1].moveMaxSpeed = 250.0f;

            mNumAttackingSpikes = 5;

        }

        Debug.Log("Num Spikes: " + mNumAttackingSpikes);
        // Pre-instantiates only the shortfall for this prefab path. For example, insane needs 5,
        // so a pool holding 2 gets 3 more.
        int numSpikes = NPool.GetInstance().GetNumberOfPoolObjects("Prefab/Weapons/PFDireSpike");
        if (numSpikes < mNumAttackingSpikes)
        {
            NPool.GetInstance().PreInstantiate("Prefab/Weapons/PFDireSpike", mNumAttackingSpikes - numSpikes);
        }

    }



    public override bool Tick()
    {
        // Fireball, whip and headbutt each end when their body animation stops playing. The whip
        // and headbutt then hide the tentacles before returning to idle.
        if (mActionState == ACTION_STATE.ACTION_INTRO_FLYIN)
        {
            if (mAIMover.IsMoveNone())
            {
                mDamageTargetRadarCooldown = 0.1f;
                DoAttackFireball();
            }
        }
        else if (mActionState == ACTION_STATE.ACTION_ATTACK_FIREBALL)
        {
            if (!mBodyAnimation.IsPlaying(mAnimFireball))
            {
                GoToIdle();
            }
        }

        else if (mActionState == ACTION_STATE.ACTION_ATTACK_WHIP)
        {
            if (!mBodyAnimation.IsPlaying(mAnimWhip))
            {
                SetupTentacles(false, false);
                GoToIdle();
            }
            else
            {
                mAttackTimer += GameDirector.GameDeltaTime;
                // One second into the whip, the tentacle colliders are shown and armored exactly
                // once.
                if (mAttackTimer >= 1.0f)
                {
                    if (mAttackTriggerPending)
                    {
                        SetupTentacles(true, true);
                        mAttackTriggerPending = false;
                    }
                }
            }
        }
        else if (mActionState == ACTION_STATE.ACTION_ATTACK_HEADBUTT)
        {
            if (!mBodyAnimation.IsPlaying(mAnimHeadButt))
            {
                SetupTentacles(false, false);
                GoToIdle();
            }
            else
            {
                mAttackTimer += GameDirector.GameDeltaTime;
                // At 0.6 seconds the lunge starts. Move 1 keeps the boss's y and z and takes the
                // player's x plus or minus 5. If there is no live player, the flag stays set and
                // the check repeats each frame until the animation ends.
                if (mAttackTimer >= 0.6f)
                {
                    if (mAttackTriggerPending)
                    {
                        PlayerController playerController = GameDirector.GetInstance().Player;
                        if (playerController != null && !playerController.IsKilled)
                        {
                            mAIMover.mMoveInfos[1].mVector = transform.position;
                            mAIMover.mMoveInfos[1].mVector.x = playerController.transform.position.x + Random.Range(-5.0f, 5.0f);

                            mAIMover.GoToMove(1);

                            mAttackTriggerPending = false;
                        }
                    }
                }
            }
        }
        else if (mActionState == ACTION_STATE.ACTION_IDLE)
        {

            if (mPendingActionState != ACTION_STATE.ACTION_NONE)
            {
                // A pending fly-around triggers within 10 units of its target, and any pending
                // attack triggers within 40. For example, a pending whip with 35 units left starts
                // the whip early.
                float triggerDistance = (mPendingActionState == ACTION_STATE.ACTION_FLYING_AROUND) ? 10.0f : Dire.mPlayerWhipAttackDistanceMaxY;
                if (mAIMover.DistanceLeftToTarget() <= triggerDistance)
                {
                    CheckPendingActions();
                }
            }

             // Rechecks the state because CheckPendingActions may already have started an attack
             // this frame.
             if (mActionState == ACTION_STATE.ACTION_IDLE && mIdleCountdown > 0.0f)
             {

                mIdleCountdown -= GameDirector.GameDeltaTime;

                if (mIdleCountdown <= 0.0f)
                {
                    DoNextAction();
                     // Set after DoNextAction so the countdown is not re-armed. Idle waits for the
                     // pending move instead, unless nothing was chosen, in which case it tries again.
                     mIdleCountdown = 0.0f;
                     if (mActionState == ACTION_STATE.ACTION_IDLE && mPendingActionState == ACTION_STATE.ACTION_NONE)
                     {
                         mIdleCountdown = Random.Range(0.2f, 1.0f);
                     }
                }
            }
        }

        // The base tick runs after the state logic every frame, and its result is what Tick
        // returns.
        return (base.Tick());
    }

    /// <summary>
    /// The IsKilled guard keeps a repeat kill from re-entering base.Kill. The dying state matches
    /// none of Tick's branches, so no further action is chosen.
    /// </summary>
    public override void Kill(bool bPlayDeathAnim)
    {

        //if already killed, do nothing.
        if (IsKilled)
        {
            return;
        }

        mActionState = ACTION_STATE.ACTION_DYING;
        base.Kill(bPlayDeathAnim);

    }

    /// <summary>
    /// The death clip on layer 2 overrides the whip on layer 1, and idle on layer 0 is queued
    /// beneath them. The blood particles loop and the death sound follows one second later.
    /// </summary>
    public override void PlayDeathAnimation()
    {
        mDeathCountdown = 10.0f;


        mBodyAnimation[mAnimWhip].layer = 1;
        mBodyAnimation.CrossFade(mAnimWhip);

        mBodyAnimation["DireDeathAnim"].layer = 2;
        mBodyAnimation.CrossFade("DireDeathAnim");
 
        mBodyAnimation[mAnimIdle].layer = 0;
        mBodyAnimation.CrossFadeQueued(mAnimIdle);

        PlayAllBloodExplosions();

        AudioManager nAudioManager = GameDirector.GetInstance().NAudioManager;
        nAudioManager.PlayDelayedSoundEffect(1.0f, nAudioManager.GetAudioClip("direDeath"));
    }

    #endregion NGameObject

    /// <summary>
    /// A pending fly-around has no attack of its own, so arriving at its target picks a new action.
    /// Pending attacks start without rechecking their distance limits.
    /// </summary>
    private void CheckPendingActions()
    {
        if (mPendingActionState == ACTION_STATE.ACTION_ATTACK_FIREBALL)
        {
            DoAttackFireball();
        }
        else if (mPendingActionState == ACTION_STATE.ACTION_ATTACK_HEADBUTT)
        {
            DoAttackHeadButt();
        }
        else if (mPendingActionState == ACTION_STATE.ACTION_ATTACK_WHIP)
        {
            DoAttackWhip();
        }
        else if (mPendingActionState == ACTION_STATE.ACTION_FLYING_AROUND)
        {
            DoNextAction();
        }
    }

    /// <summary>
    /// The guard stops a fireball from restarting while one is already playing. Idle is queued to
    /// fade in over 0.3 seconds once the clip completes, and the spikes are fired 1.1 seconds later
    /// by DelayedFireSpike.
    /// </summary>
    public void DoAttackFireball()
    {
        if (mActionState != ACTION_STATE.ACTION_ATTACK_FIREBALL)
        {
            mActionState = ACTION_STATE.ACTION_ATTACK_FIREBALL;
            mPendingActionState = ACTION_STATE.ACTION_NONE;
            mBodyAnimation.CrossFade(mAnimFireball);
            mBodyAnimation.CrossFadeQueued(mAnimIdle, 0.3f, QueueMode.CompleteOthers);

            StartCoroutine(DelayedFireSpike());
        }
    }

    /// <summary>
    /// Resets the timer and flag that Tick uses to arm the tentacles, and schedules two whip sounds
    /// at 1.5 and 3 seconds.
    /// </summary>
    public void DoAttackWhip()
    {
        if (mActionState != ACTION_STATE.ACTION_ATTACK_WHIP)
        {
            mActionState = ACTION_STATE.ACTION_ATTACK_WHIP;
            mPendingActionState = ACTION_STATE.ACTION_NONE;
            mBodyAnimation.CrossFade(mAnimWhip);
            mBodyAnimation.CrossFadeQueued(mAnimIdle, 0.3f, QueueMode.CompleteOthers);
            mAttackTimer = 0.0f;
            mAttackTriggerPending = true;

            AudioManager nAudioManager = GameDirector.GetInstance().NAudioManager;
            nAudioManager.PlayDelayedSoundEffect(1.5f, nAudioManager.GetAudioClip("direWhip"));
            nAudioManager.PlayDelayedSoundEffect(3.0f, nAudioManager.GetAudioClip("direWhip"));
        }
    }

    /// <summary>
    /// Resets the timer and flag that Tick uses to start the lunge at 0.6 seconds.
    /// </summary>
    public void DoAttackHeadButt()
    {
        if (mActionState != ACTION_STATE.ACTION_ATTACK_HEADBUTT)
        {
            mActionState = ACTION_STATE.ACTION_ATTACK_HEADBUTT;
            mPendingActionState = ACTION_STATE.ACTION_NONE;
            mBodyAnimation.CrossFade(mAnimHeadButt);
            mBodyAnimation.CrossFadeQueued(mAnimIdle, 0.3f, QueueMode.CompleteOthers);
            mAttackTimer = 0.0f;
            mAttackTriggerPending = true;

            AudioManager nAudioManager = GameDirector.GetInstance().NAudioManager;
            nAudioManager.PlayDelayedSoundEffect(1.5f, nAudioManager.GetAudioClip("direLunge"));
            
            
        }
    }

    /// <summary>
    /// Idle waits a random 0.2 to 1.0 seconds before Tick calls DoNextAction. The idle clip is only
    /// restarted if it is not already playing.
    /// </summary>
    public void GoToIdle()
    {
        if (mActionState != ACTION_STATE.ACTION_IDLE)
        {
            mActionState = ACTION_STATE.ACTION_IDLE;
            mPendingActionState = ACTION_STATE.ACTION_NONE;
            if (!mBodyAnimation.IsPlaying(mAnimIdle))
            {
                mBodyAnimation.Play(mAnimIdle);
            }

            mIdleCountdown = Random.Range(0.2f, 1.0f);
        }
    }

    public void DoNextAction()
    {
        PlayerController playerController = GameDirector.GetInstance().Player;
        if (playerController == null || playerController.IsKilled)
        {
            return;
        }


        // Integer Random.Range excludes the upper bound, so this yields 1 to 99. Values 1 to 19
        // pick the headbutt and 20 to 39 the whip. Values 40 to 59 pick the whip when the player
        // has fired recently, and the rest pick the fireball.
        int randomAction = Random.Range(1, 100);

        Vector3 playerPos = playerController.transform.position;
        Vector3 deltaPos = playerPos - transform.position;

        // Whenever the boss is left of x = 0 it first flies back, to an x between 10 and 40 and a
        // random y within the stage bounds. On arrival within 10 units it chooses again.
        if (transform.position.x < 0.0f)
        {
            Vector3 newPos;
            newPos.x = Dire.mPlayerWhipAttackDistanceMaxY + Random.Range(-30.0f, 0.0f);
            newPos.y = Random.Range(Dire.mStageBoundsBottom, Dire.mStageBoundsTop);
            newPos.z = transform.position.z;
            
            mAIMover.mMoveInfos[0].mVector = newPos;
            mAIMover.GoToMove(0);
            mPendingActionState = ACTION_STATE.ACTION_FLYING_AROUND;
            return;
        }

        if (randomAction < 20)
        {
            //do headbutt attack
            if (Mathf.Abs(deltaPos.y) <= Dire.mPlayerHeadButtAttackDistanceMaxY && Mathf.Abs(deltaPos.x) >= Dire.mPlayerHeadButtAttackDistanceMinX)
            {
                DoAttackHeadButt();
            }
            else
            {
                Vector3 newPos = playerPos;
                newPos.x += Dire.mPlayerHeadButtAttackDistanceMinX + Random.Range(-10.0f, 10.0f);
                newPos.z = transform.position.z;
                mAIMover.mMoveInfos[0].mVector = newPos;
                mAIMover.GoToMove(0);
                mPendingActionState = ACTION_STATE.ACTION_ATTACK_HEADBUTT;
            }

        }
        else if (randomAction < 40)
        {

            //do whip attack
            if (Mathf.Abs(deltaPos.y) <= Dire.mPlayerWhipAttackDistanceMaxY && Mathf.Abs(deltaPos.x) <= Dire.mPlayerWhipAttackDistanceMaxX)
            {
                DoAttackWhip();
            }
            else
            {
                Vector3 newPos = playerPos;
                newPos.y = Mathf.Clamp(newPos.y, Dire.mStageBoundsBottom, Dire.mStageBoundsTop);
                newPos.x += Dire.mPlayerWhipAttackDistanceMaxX + Random.Range(-15, 5.0f);
                newPos.z = transform.position.z;
                mAIMover.mMoveInfos[0].mVector = newPos;
                mAIMover.GoToMove(0);
                mPendingActionState = ACTION_STATE.ACTION_ATTACK_WHIP;
            }
        }

        else if (randomAction < 60 && playerController.HasFiredRecently)
        {
            DoAttackWhip();
        }
        else
        {
            DoAttackFireball();
        }
    }

    /// <summary>
    /// Waits 1.1 seconds into the fireball animation, arms the weapon with the volley size and
    /// fires the first spike directly. The zero direction is ignored by
    /// DireSpikeWeapon.FireAtDirection.
    /// </summary>
    IEnumerator DelayedFireSpike()
    {
        yield return new WaitForSeconds(1.1f);

        mDireSpikeWeapon.TurnOnAttack(mNumAttackingSpikes);
        mDireSpikeWeapon.FireAtDirection(Vector3.zero, ProjectileAI.DAMAGE_AFFECTS.DA_PLAYER);
    }

    /// <summary>
    /// Sets visibility and armor together on every tentacle collider.
    /// </summary>
    void SetupTentacles(bool bActive, bool bArmored)
    {
        for (int i = mTentacleColliders.Count, j = 0; j < i; j++)
        {
            mTentacleColliders[j].gameObject.SetActive(bActive);
            mTentacleColliders[j].mArmor = bArmored;
        }
    }

    /// <summary>
    /// Stops, clears and unloops every blood particle system, so none shows until
    /// PlayAllBloodExplosions runs at death.
    /// </summary>
    void DisableBloodExplosions()
    {
        for (int i = mBloodExplosionParticles.Count, j = 0; j < i; j++)
        {
            mBloodExplosionParticles[j].loop = false;
            mBloodExplosionParticles[j].Clear();
            mBloodExplosionParticles[j].Stop();
           
        }
    }

    void PlayAllBloodExplosions()
    {
        for (int i = mBloodExplosionParticles.Count, j = 0; j < i; j++)
        {
            mBloodExplosionParticles[j].loop = true;
            mBloodExplosionParticles[j].Play();
        }
    }

    /// <summary>
    /// Plays the sac pulse on one sac after its delay.
    /// </summary>
    IEnumerator DelayAnimate(float waitTime, int index)
    {
        yield return new WaitForSeconds(waitTime);
        mSacAnimation[index].Play("sac_pulse");
    }

    /// <summary>
    /// Targets without an associated object get no effect. Otherwise the special target's explosion
    /// particles play if present, the object is hidden until the next Spawn reactivates it, and the
    /// sac explosion sound plays.
    /// </summary>
    public override void NotifyDamageableTargetKilled(DamagebleTarget inTarget)
    {
        GameObject associatedObject = inTarget.mAssociatedGameObject;
        if (associatedObject != null)
        {
           SpecialDamageableTarget specialDamageableTarget = inTarget.GetComponent<SpecialDamageableTarget>();
           if (specialDamageableTarget != null)
           {
               if (specialDamageableTarget.mExplosionParticleSystem != null)
               {
                   specialDamageableTarget.mExplosionParticleSystem.Play();
               }
           }
            associatedObject.SetActive(false);

            AudioManager nAudioManager = GameDirector.GetInstance().NAudioManager;
            nAudioManager.PlaySoundEffect(nAudioManager.GetAudioClip("direSacExplosion"), 0.4f);
           
        }
    }
}

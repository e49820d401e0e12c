/*
 * An AI-controlled neutral unit spawned by a random event. It plays a looping ambient sound, smoke
 * particles on death, and repeated small explosions while dying. Spawn passes -10 and mLifeTime to
 * the base spawn and stores the event type, which KilledByPlayer uses for its event-specific
 * effect. PlayDeathAnimation runs once per spawn: it starts the smoke, arms the explosion
 * countdown and sends the mover into its death fall. Tick then spawns explosions while the base
 * class still reports the unit alive in the killed state.
 */
using UnityEngine;
using System;

public class NeutralController : AIController
{
    public ParticleSystem mDeadParticleSystem;
    public float mSoundGeneralVolume;
    public string mSoundClipName;

    private AudioSource mSoundSourceGeneral;
    private bool mHasPlayedDeath;

    public string mDeathExplosionPrefab;
    public float mDeathExplosionTimer;
    private float mDeathExplosionCountdown;

    public EventDirector.RandomEventType mEventType;

    public void Spawn(uint inParentID, Vector3 inPos, float inMoveSpeedScale, int inAILevel, EventDirector.RandomEventType eventType)
    {
        base.Spawn(inParentID, -10, inPos, mLifeTime, inAILevel, 0, inMoveSpeedScale);
        mHasPlayedDeath = false;

        mEventType = eventType;

        AudioManager naudio = GameDirector.GetInstance().NAudioManager;
        AudioClip clip = naudio.GetAudioClip(mSoundClipName);

        // The source is created only once and reused across spawns. If the named clip is missing,
        // no source is made and the unit stays silent.
        if (mSoundSourceGeneral == null && clip != null)
        {
            mSoundSourceGeneral = this.AddSoundSource(naudio, mSoundSourceGeneral, clip);
        }

        if (mSoundSourceGeneral != null)
        {
            mSoundSourceGeneral.loop = true;
            mSoundSourceGeneral.volume = mSoundGeneralVolume;

            if (naudio.SoundEnabled == true)
            {
                mSoundSourceGeneral.Play();
            }
        }

        if (mDeadParticleSystem != null)
        {
            // Ensure the particle system doesn't render at all, in case looping is set in the particle editor
            mDeadParticleSystem.Clear();
            mDeadParticleSystem.Stop();
        }
    }

    public override bool Tick()
    {
        bool bAlive = base.Tick();

        // Explosions need a live base Tick, the killed state and a positive mDeathExplosionTimer,
        // so a timer of 0 turns them off.
        if (bAlive == true && mAIState == AISTATE.AIS_KILLED && mDeathExplosionTimer > 0)
        {
            mDeathExplosionCountdown -= GameDirector.GameDeltaTime;

            if (mDeathExplosionCountdown <= 0.0f)
            {
                var spawnPos = transform.position;
                // Each explosion lands within 4 units left or right and up to 4 units below the
                // unit.
                spawnPos.x += UnityEngine.Random.Range(-4.0f, 4.0f);
                spawnPos.y += UnityEngine.Random.Range(-4.0f, 0f);
                GameDirector.GetInstance().SpawnExplosion(mDeathExplosionPrefab, spawnPos, 0.75f);
                // The next delay is between the timer and 0.25 more: a timer of 0.5 gives 0.5 to
                // 0.75.
                mDeathExplosionCountdown = UnityEngine.Random.Range(mDeathExplosionTimer, mDeathExplosionTimer + 0.25f);
            }
        }

        return bAlive;
    }

    public override void Kill(bool bPlayDeathAnim)
    {
        // Repeat kills return early, so the sound stop and base kill run once.
        if (IsKilled == true)
        {
            return;
        }

        if (mSoundSourceGeneral != null)
        {
            mSoundSourceGeneral.Stop();
        }

        base.Kill(bPlayDeathAnim);
    }

    public override void Destroy()
    {
        if (mSoundSourceGeneral != null)
        {
            mSoundSourceGeneral.Stop();
        }

        if (mDeadParticleSystem != null)
        {
            // Ensure the particle system doesn't render at all, in case looping is set in the particle editor
            mDeadParticleSystem.Clear();
            mDeadParticleSystem.Stop();
        }

        base.Destroy();		
    }
	
	public override void KilledByPlayer()
	{
		// Freighter kills count toward an achievement, while killing a medivac resets the points
		// multiplier instead.
		if( mEventType == EventDirector.RandomEventType.RET_FREIGHTER ) // Freighter
		{
			// Adds one freighter kill to the active profile's achievement count.
			NAppProfile.GetInstance().ActivePlayerProfile.AchievementsProfile.UpdateFreigherKills(1);
		}
		else if( mEventType == EventDirector.RandomEventType.RET_MEDIVAC ) // Medivac
		{
			// Wreck the chain
			GameDirector.GetInstance().mGameInstance.ResetPointsMultiplier();
		}
	}

    public override void PlayDeathAnimation()
    {
        // mHasPlayedDeath is cleared in Spawn, so the smoke, countdown and fall start once per
        // spawn.
        if (!mHasPlayedDeath)
        {
            mHasPlayedDeath = true;

            // Show smoke FX if any are linked in
            if (mDeadParticleSystem != null)
            {
                mDeadParticleSystem.Play();
            }

            // The first death explosion comes after one full timer period.
            mDeathExplosionCountdown = mDeathExplosionTimer;

            AIMover mover = GetComponent<AIMover>();
            if (mover != null)
            {
                // The fall only happens if an AIMover is attached. Otherwise the smoke and
                // explosions still run.
                mover.GoToDeathFall();
            }
        }
    }
}

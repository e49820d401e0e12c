/*
 * Plays the game's sound effects through a fixed pool of reusable AudioInstance objects, and maps
 * string keys to clips so other code can look sounds up by name. Awake builds the pool.
 * NInitialize then reads the sound and music volumes from NAppProfile, sets the play flag and
 * fills the name map from the current level data, so lookups by name return null until it has run.
 * Every effect request is checked against the play flag and scaled by the stored sound volume
 * before it reaches an instance or AudioSource. The music methods are empty and MusicEnabled
 * always reports false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudioManager : NManager
{
    /// <summary>
    /// Fixed size of the one-shot pool: when this many instances are all playing, further effects
    /// are dropped rather than queued. PlayDistantExplosion also uses it as the upper bound of its
    /// random roll.
    /// </summary>
    private const int MAX_AUDIO_INSTANCES = 10;
    
    /// <summary>
    /// Gate read by SoundEnabled. NInitialize sets it from the profile volume, and EnableSound,
    /// DisableSound and UpdateSoundVolume change it later.
    /// </summary>
    public bool mPlaySound;
    
    /// <summary>
    /// Multiplier applied to every requested effect volume. It starts at 1 and is replaced by the
    /// profile value in NInitialize.
    /// </summary>
    private float mSoundVolume = 1.0f;
    private float mMusicVolume = 1.0f;
    
    /// <summary>
    /// Name-to-clip table rebuilt by PopulateSoundMap. Values can be null when a clip field or
    /// level-data field was never assigned.
    /// </summary>
    private Dictionary<string, AudioClip> mSoundMap = new Dictionary<string, AudioClip>();
    
    private AudioSource mCurrentMusicTrack;

    //Sounds
    public AudioClip mSoundButtonConfirm;
    public AudioClip mSoundButtonCancel;
    public AudioClip mSoundJetDying;
    public AudioClip mSoundJetFlyout;
    public AudioClip mSoundMissileLock;
    public AudioClip mSoundMissileEmpty;
    public AudioClip mSoundMissileExplosion;
    public AudioClip mSoundMissileLaunch;
    public AudioClip mSoundMissileBounce;
    public AudioClip mSoundLaserAttack;
    public AudioClip mSoundLaserKill;
    public AudioClip mSoundPulseAttack;
    public AudioClip mSoundPulseHit;
    public AudioClip mSoundPulseBounce;
    public AudioClip mSoundHeliRotator;
    public AudioClip mSoundHeliRocketLaunch;
    public AudioClip mSoundHeliMinigun;
    public AudioClip mSoundHeliFlamethrower;
    public AudioClip mSoundShieldOn;
    public AudioClip mSoundShieldOff;
    public AudioClip mSoundShieldHit;
    public AudioClip mSoundEnergyPickup;
    public AudioClip mSoundShockwavePickup;
    public AudioClip mSoundMultiplierPickup;
    public AudioClip mSoundWeaponPickup;
    public AudioClip mSoundShockwave;
    public AudioClip mSoundWarning;
    public AudioClip mSoundAchievement;
    public AudioClip mSoundScoreRoll;
    public AudioClip mSoundVehicleArmorHit;
    
    /// <summary>
    /// Filled once in Awake and never resized. GetFreeInstance reads every slot without a null
    /// check, so each slot must hold a component.
    /// </summary>
    private AudioInstance[] mAudioInstances;

    //////////////////////////////////////////////////////////
    // Helper sound map for level specific sounds.
    //////////////////////////////////////////////////////////
    public AudioClip GetAudioClip(string name)
    {
        // Unknown names, and any lookup before PopulateSoundMap has run, return null rather than
        // throwing.
        if (mSoundMap.ContainsKey(name))
            return mSoundMap[name];
        
        return null;
    }
    public void PopulateSoundMap()
    {
        // Level data comes from the GameDirector when one exists, otherwise from the menu manager.
        // With neither, the method returns without touching the map, so any earlier map stays in
        // place.
        NLevelData levelData = null;
        
        GameDirector gameDirector = GameDirector.GetInstance();
        if (gameDirector != null)
        {
            levelData = gameDirector.LevelData;
        }
        else
        {
            NMenuManager menuManager = NMenuManager.GetInstance();
            if (menuManager != null)
            {
                levelData = menuManager.LevelData;
            }
        }
        
        if (levelData != null)
        {
            // Clearing first is required because Dictionary.Add throws on a key already present,
            // so a second call would otherwise fail on its first entry.
            if (mSoundMap.Count > 0)
                mSoundMap.Clear();
            
            // default sounds.   These may be overriden by the "level" sounds...for example the jet "warning" is an example of a level specific sound
            mSoundMap.Add("buttonConfirm", mSoundButtonConfirm);
            mSoundMap.Add("buttonCancel", mSoundButtonCancel);
            mSoundMap.Add("jetDying", mSoundJetDying);
            mSoundMap.Add("jetFlyout", mSoundJetFlyout);
            mSoundMap.Add("missileLock", mSoundMissileLock);
            mSoundMap.Add("missileEmpty", mSoundMissileEmpty);
            mSoundMap.Add("missileExplosion", mSoundMissileExplosion);
            mSoundMap.Add("missileLaunch", mSoundMissileLaunch);
            mSoundMap.Add("missileBounce", mSoundMissileBounce);
            mSoundMap.Add("laserAttack", mSoundLaserAttack);
            mSoundMap.Add("laserKill", mSoundLaserKill);
            mSoundMap.Add("pulseAttack", mSoundPulseAttack);
            mSoundMap.Add("pulseHit", mSoundPulseHit);
            mSoundMap.Add("pulseBounce", mSoundPulseBounce);
            mSoundMap.Add("shieldOn", mSoundShieldOn);
            mSoundMap.Add("shieldOff", mSoundShieldOff);
            mSoundMap.Add("energyPickUp", mSoundEnergyPickup);
            mSoundMap.Add("shockwavePickUp", mSoundShockwavePickup);
            mSoundMap.Add("multiplierPickUp", mSoundMultiplierPickup);
            mSoundMap.Add("weaponPickup", mSoundWeaponPickup);
            mSoundMap.Add("shockWave", mSoundShockwave);
            mSoundMap.Add("warning", mSoundWarning);
            mSoundMap.Add("achievement", mSoundAchievement);
            mSoundMap.Add("armorHit", mSoundVehicleArmorHit);
            
            // Neutral sounds
            mSoundMap.Add("medivacSiren", levelData.mSoundNeutralAmbulanceSiren);
            // Entries from here on come from the level data, so their clips change when
            // PopulateSoundMap runs against a different level.
            mSoundMap.Add("freighterHum", levelData.mSoundNeutralFreighterHum);
            
            // PlayDistantExplosion chooses between these three keys.
            mSoundMap.Add("distantExplosion1", levelData.mSoundDistantExplosion1);
            mSoundMap.Add("distantExplosion2", levelData.mSoundDistantExplosion2);
            mSoundMap.Add("distantExplosion3", levelData.mSoundDistantExplosion3);
            
            // Specific enemies
            mSoundMap.Add("dragonusWings", levelData.mSoundDragonusWings);
            mSoundMap.Add("dragonusFlame", levelData.mSoundDragonusFlameAttack);
            mSoundMap.Add("dragonusLunge", levelData.mSoundDragonusLungeAttack);
            mSoundMap.Add("dragonusHurt", levelData.mSoundDragonusHurt);
            mSoundMap.Add("dragonusDeath", levelData.mSoundDragonusDeath);

            mSoundMap.Add ("wormScream", levelData.mSoundWormScream);
            mSoundMap.Add("wormBirth", levelData.mSoundWormBirth);
            mSoundMap.Add("wormDeath", levelData.mSoundWormDeath);
            mSoundMap.Add ("wormWhipAttack", levelData.mSoundWormWhipAttack);
            mSoundMap.Add("wormFireball", levelData.mSoundWormFireball);
			
            mSoundMap.Add ("spikeySpinMedium", levelData.mSoundSpikeySpinMedium);
            mSoundMap.Add ("spikeySpinFast", levelData.mSoundSpikeySpinFast);
            
            mSoundMap.Add ("cheggFire", levelData.mSoundCheggFire);
            mSoundMap.Add ("cheggRise", levelData.mSoundCheggRise);
            mSoundMap.Add ("cheggCrack", levelData.mSoundCheggCrack);

            mSoundMap.Add ("direNeedle", levelData.mSoundDireNeedle);
            mSoundMap.Add ("direWhip", levelData.mSoundDireWhip);
            mSoundMap.Add ("direLunge", levelData.mSoundDireLunge);
            mSoundMap.Add ("direSacExplosion", levelData.mSoundDireSacExplosion);
            mSoundMap.Add ("direDeath", levelData.mSoundDireDeath);

            mSoundMap.Add ("warperTeleportIn", levelData.mWarperTeleportIn);
            mSoundMap.Add ("warperTeleportOut", levelData.mWarperTeleportOut);

            mSoundMap.Add ("meteorExplosion" , levelData.mSoundMeteorExplosion);
            mSoundMap.Add ("mSoundMeteorFalling", levelData.mSoundMeteorFalling);
            
        }
    }

    //////////////////////////////////////////////////////////
    //////////////////////////////////////////////////////////
    #region Unity Messages
    
    private void Awake()
    {
        // Create temporary Audio instances that will play the audio clips
        mAudioInstances = new AudioInstance[MAX_AUDIO_INSTANCES];
        // Loaded from Resources once and cloned MAX_AUDIO_INSTANCES times. Each clone must carry
        // an AudioInstance component, since every slot is used directly later.
        GameObject prefabAudioInstance = Resources.Load("Prefab/Audio/PFAudioInstance") as GameObject;

        for (int i = 0; i < MAX_AUDIO_INSTANCES; ++i)
        {
            GameObject audioInstance = Instantiate(prefabAudioInstance) as GameObject;
            mAudioInstances[i] = audioInstance.GetComponent<AudioInstance>();
        }
    }
    
    #endregion // Unity Messages
    
    //////////////////////////////////////////////////////////
    //////////////////////////////////////////////////////////
    #region NManager
    
    public override void NInitialize()
    {
        base.NInitialize();
        
        NAppProfile appProfile = NAppProfile.GetInstance();
        mSoundVolume = appProfile.SoundVolume;
        mMusicVolume = appProfile.MusicVolume;
        
        // A stored volume of exactly 0 starts the game muted. Any positive value enables playback;
        // for example, 0.25 plays effects at a quarter of their requested volume.
        mPlaySound = mSoundVolume > 0;
        
        // Runs after the volumes are read, so named lookups work only once NInitialize has been
        // called.
        PopulateSoundMap();        
    }
    
    #endregion // NManager
    
    //////////////////////////////////////////////////////////
    //////////////////////////////////////////////////////////
    #region Core Methods
    
    public void PlayMusicTrack(int index)
    {
        
    }
    
    public void StopMusicTrack()
    {
        
    }

    // A temporary instance used to play a one shot sound effect.
    private AudioInstance GetFreeInstance()
    {
        AudioInstance instance = null;
        
        // Scans from slot 0, so the lowest-index idle instance is reused first. Returns null when
        // every instance is playing.
        for (int i = 0; i < MAX_AUDIO_INSTANCES; ++i)
        {
            if (mAudioInstances[i].IsPlaying == false)
            {
                instance = mAudioInstances[i];
                // Deactivate is called on the idle instance before it is returned, and
                // PlaySoundEffect calls Activate with the new clip straight after, so the pair
                // always runs in that order.
                instance.Deactivate();
                
                break;
            }
        }
        return instance;
    }
    
    // volume - A normalized (0.0f, 1.0f) volume level.
    public void PlaySoundEffect(AudioClip clip, float volume = 1.0f)
    {
        // Check if we should be muting sound.
        if (SoundEnabled == false)
            return;

        AudioInstance freeInstance = GetFreeInstance();
        // When no instance is idle the effect is skipped with no queue and no stealing of a
        // playing voice.
        if (freeInstance != null)
        {
            freeInstance.Activate(clip);
            // The requested volume is scaled by the stored sound volume: a button click requested
            // at 0.2 with mSoundVolume at 0.5 plays at 0.1.
            freeInstance.Play(volume * mSoundVolume);
        }
    }
    
    // Coroutine only - Play a sound effect after a given amount of time.
    public void PlayDelayedSoundEffect(float waitTime, AudioClip clip, float volume = 1.0f)
    {
        // Runs as a coroutine on this component, so the delay depends on the manager's object
        // staying active. The sound gate is checked when the wait ends, not when the call is made.
        StartCoroutine(InternalPlayDelayedSoundEffect(waitTime, clip, volume));
    }
    IEnumerator InternalPlayDelayedSoundEffect(float waitTime, AudioClip clip, float volume)
    {
        // WaitForSeconds follows scaled game time, so a time scale of 0 holds the sound until time
        // resumes.
        yield return new WaitForSeconds(waitTime);
        
        PlaySoundEffect(clip, volume);
    }
    
    // Playing audio through a persistent audio source.
    public void PlaySoundSource(AudioSource source, float volume = 1.0f)
    {
        // The source plays only when every condition holds. A source that is already playing is
        // left alone rather than restarted, and a missing or not-yet-ready clip means nothing
        // happens.
        if (SoundEnabled == true &&
            source != null &&
            source.clip != null &&
            source.isPlaying == false &&
            source.clip.isReadyToPlay == true)
        {
            // Uses the same scaling as one-shot effects. The volume is written to the persistent
            // source, so it stays there for later plays.
            source.volume = volume * mSoundVolume;
            source.Play();
        }
    }
    
    // This audio source contains NO sound, don't forget to set the sound clip.
    public AudioSource AddSoundSource(GameObject gameObject)
    {
        AudioSource source = gameObject.AddComponent<AudioSource>();
        // Keeps the new source from playing on its own when the object wakes. Callers assign a
        // clip and then call PlaySoundSource.
        source.playOnAwake = false;
        
        return source;
    }

    //////////////////////////////////////////////////////////
    #region Getters/Setters
    
    public bool MusicEnabled
    {
		// There is no music event in Waveform Rush
        get
        {
			return false;
        }
    }

    public bool SoundEnabled
    {
        get
        {
            return mPlaySound;
        }
    }
    
    //////////////////////////////////////////////////////////
    #endregion // Getters/Setters
	
	//////////////////////////////////////////////////////////
	#region Enable/Disable
	
    public void EnableMusic()
    {
		
    }
    
    public void DisableMusic()
    {
		
    }
    
    public void EnableSound()
    {
        if (SoundEnabled)
        {
            return;
        }
        
        // Only flips the gate; mSoundVolume is unchanged. After a volume of 0, enabling still
        // plays at zero volume until UpdateSoundVolume sets a new level.
        mPlaySound = true;
    }

    public void DisableSound()
    {
        if (!SoundEnabled)
        {
            return;
        }
        
        // Only new effects are blocked; instances and sources already playing are not touched
        // here.
        mPlaySound = false;
    }
    
    //////////////////////////////////////////////////////////
    #endregion // Enable/Disable
    #endregion // Core Methods
    
    //////////////////////////////////////////////////////////
    //////////////////////////////////////////////////////////
    #region Helpers
    
    //////////////////////////////////////////////////////////
    public void PlayMenuButtonConfirm()
    {
        // Menu buttons request a fixed 0.2, which is further multiplied by the stored sound
        // volume.
        PlaySoundEffect(mSoundButtonConfirm, 0.2f);
    }

    //////////////////////////////////////////////////////////
    public void PlayMenuButtonCancel()
    {
        PlaySoundEffect(mSoundButtonCancel, 0.2f);
    }
    
    //////////////////////////////////////////////////////////
    public void PlayMenuButtonAchievement()
    {
        // Delayed 0.35 seconds through the coroutine path, so the mute check happens when the
        // sound actually starts.
        PlayDelayedSoundEffect(0.35f, mSoundAchievement, 0.7f);
    }

    //////////////////////////////////////////////////////////
    public void PlayMenuOpen()
    {
    }
    
    //////////////////////////////////////////////////////////
    public void PlayMenuClose()
    {
    }
    
    //////////////////////////////////////////////////////////
    // Cinematics & Explosion sounds
    //////////////////////////////////////////////////////////
    public void PlayDistantExplosion()
    {
        // Random.Range with integer arguments excludes the upper bound, so the roll is 0 to 9.
        // Rolls of 0–2 (30%) pick the first explosion, 3–6 (40%) the second, and 7–9 (30%) the
        // third.
        int distantExplosion = Random.Range(0, MAX_AUDIO_INSTANCES);
        
        if (distantExplosion < 3)
        {
            PlaySoundEffect(GetAudioClip("distantExplosion1"), 1.0f);
        }
        else if (distantExplosion < 7)
        {
            PlaySoundEffect(GetAudioClip("distantExplosion2"), 1.0f);
        }
        else
        {
            PlaySoundEffect(GetAudioClip("distantExplosion3"), 1.0f);
        }
    }
    
    //////////////////////////////////////////////////////////
    public void UpdateSoundVolume(float newVolume)
    {
        mSoundVolume = newVolume;
        // The new level is written back to the profile, so NInitialize reads it the next time it
        // runs.
        NAppProfile.GetInstance().SoundVolume = mSoundVolume;
        
        // A volume of 0 mutes through DisableSound, and any positive value re-enables. For
        // example, moving from 0 to 0.3 turns sound back on at 0.3.
        if (mSoundVolume > 0.0f)
        {
            EnableSound();
        }
        else
        {
            DisableSound();
        }
    }
    
    //////////////////////////////////////////////////////////
    public void UpdateMusicVolume(float newVolume)
    {   
    }

    #endregion // Helpers
}

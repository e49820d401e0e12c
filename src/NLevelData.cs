/*
 * Scene component holding one level's data, set in the Inspector: the level's name, minimum and
 * maximum height and width values, and audio clips for ambient, neutral and creature sounds. It
 * has no behaviour of its own; its public fields are read by other code.
 */
using UnityEngine;

public class NLevelData : MonoBehaviour
{
    public string LevelName = "";
    /// <summary>
    /// Every bound defaults to zero until it is set on the scene object.
    /// </summary>
    public float LevelHeightMax = 0.0f;
    public float LevelHeightMin = 0.0f;
    public float LevelWidthMax = 0.0f;
    public float LevelWidthMin = 0.0f;

    /// <summary>
    /// Each clip stays null unless it is assigned in the Inspector.
    /// </summary>
    public AudioClip mSoundNeutralAmbulanceSiren = null;
    public AudioClip mSoundNeutralFreighterHum = null;

    public AudioClip mSoundDistantExplosion1 = null;
    public AudioClip mSoundDistantExplosion2 = null;
    public AudioClip mSoundDistantExplosion3 = null;
    public AudioClip mSoundMeteorExplosion = null;
    public AudioClip mSoundMeteorFalling = null;

    public AudioClip mSoundDragonusWings = null;
    public AudioClip mSoundDragonusFlameAttack = null;
    public AudioClip mSoundDragonusLungeAttack = null;
    public AudioClip mSoundDragonusHurt = null;
    public AudioClip mSoundDragonusDeath = null;

    public AudioClip mSoundWormScream = null;
    public AudioClip mSoundWormBirth = null;
    public AudioClip mSoundWormDeath = null;
    public AudioClip mSoundWormWhipAttack = null;
    public AudioClip mSoundWormFireball = null;

    public AudioClip mSoundSpikeySpinMedium = null;
    public AudioClip mSoundSpikeySpinFast = null;

    public AudioClip mSoundCheggFire = null;
    public AudioClip mSoundCheggRise = null;
    public AudioClip mSoundCheggCrack = null;

    public AudioClip mSoundDireNeedle = null;
    public AudioClip mSoundDireWhip = null;
    public AudioClip mSoundDireLunge = null;
    public AudioClip mSoundDireSacExplosion = null;
    public AudioClip mSoundDireDeath = null;

    public AudioClip mWarperTeleportIn = null;
    public AudioClip mWarperTeleportOut = null;
}

/*
 * Base weapon behaviour bound to either a player or an AI controller. Spawn stores the profile,
 * randomizes the first cooldown and picks the controller, and that choice decides whether HUD
 * slots are updated and whether Tick may auto-fire. Tick counts the cooldown down each game frame
 * and, for non-player weapons with mAutoTarget set, fires at the player's damageable target once
 * it reaches zero. The firing, touch, ammo and setup hooks are virtual and here return false or do
 * nothing. Enable, disable and the menu show and hide methods switch the GameObject and its
 * children's visibility together.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponSystem : NGameObject
{
    public enum WeaponType
    {
        WEAPON_TYPE_PRIMARY,
        WEAPON_TYPE_SECONDARY,
        WEAPON_TYPE_TERTIARY,
        WEAPON_TYPE_AI
    }

	public bool		mAutoTarget		= false;
	public float		mFireTimer;
	public int			mDamage;
	public int			mSpeed;
	public float	mLifeTime;
    public int      mAmmoCount      = 0;

	public string	mProjectilePrefab;
	public int			mMaxProjectilePoolCount		= 0;
	public string	mPickupSprite;

    protected PlayerController	mPlayerController;
    protected AIController      mAIController;

    /// <summary>
    /// Seconds left before the weapon may fire again.
    /// </summary>
    protected float				mFireCooldown	= 0.0f;
	protected bool				mKilled			= false;

    protected WeaponType mWeaponType            = WeaponType.WEAPON_TYPE_AI;
    protected string mWeaponName                = "WeaponNone";
    protected NInventoryWeaponProfile mWeaponProfile;

    public List<MeshRenderer> mMeshRendererList = new List<MeshRenderer>();

    virtual public string WeaponName
    {
        get
        {
            return mWeaponName;
        }
    }
    public WeaponType NWeaponType { get { return mWeaponType; } }

    public NInventoryWeaponProfile WeaponProfile
    {
        get
        {
            return mWeaponProfile;
        }
    }

    public int AILevel
    {
        get
        {
            // Yields 0 when the weapon belongs to a player or has no controller yet.
            return mAIController != null ? mAIController.mAILevel : 0;
        }
    }

	public NController GetController()
	{
		// A player controller takes priority; otherwise the AI controller is returned, which is
		// null before Spawn.
		if(mPlayerController != null)
		{
			return mPlayerController;
		}
		
		return mAIController;
	}

    virtual public void Spawn(uint inParentNID, NController inController, NInventoryWeaponProfile weaponProfile)
	{
		base.Spawn(inParentNID);
        CachedGameObject.SetActive(true);
        mWeaponProfile = weaponProfile;

		// A random first delay between 0.1 and mFireTimer gives weapons spawned together different
		// first shots.
		mFireCooldown = Random.Range(0.1f, mFireTimer);
		ComeAlive();

		// Exactly one controller field is kept and the other cleared, so IsPlayerWeapon and
		// GetController follow the latest Spawn.
		if(inController.IsPlayerController() == true)
		{
			mPlayerController = inController as PlayerController;
			mAIController = null;
		}
		else
		{
			mAIController = inController as AIController;
			mPlayerController = null;
		}
	}
	
	public override void Destroy()
	{
		// Marked killed before disabling so a later Tick cannot auto-fire.
		mKilled = true;
        DisableSystem();
		base.Destroy();
	}

	virtual public void ComeAlive()
	{
		mKilled = false;
	}
	
	virtual public void Kill()
	{
		mKilled = true;
	}

    public virtual void ShowForMenu(NInventoryWeaponProfile weaponProfile)
    {
        mWeaponProfile = weaponProfile;
        CachedGameObject.SetActive(true);
        SetChildrenVisibleState(true);
    }

    public void HideForMenu()
    {
        CachedGameObject.SetActive(false);
        SetChildrenVisibleState(false);
    }

	public virtual void EnableSystem()
	{
        CachedGameObject.SetActive(true);
        SetChildrenVisibleState(true);
        if (IsPlayerWeapon)
        {
            // The HUD slot index is the WeaponType value: primary 0, secondary 1, tertiary 2.
            GameDirector.GetInstance().NHUD.SetWeaponVisibility((int)mWeaponType, true);
        }
	}

	public virtual void DisableSystem()
    {
        CachedGameObject.SetActive(false);
        SetChildrenVisibleState(false);
        if (IsPlayerWeapon)
        {
            GameDirector.GetInstance().NHUD.SetWeaponVisibility((int)mWeaponType, false);
        }
    }

	public override bool Tick()
	{ 
		float dt = GameDirector.GameDeltaTime;
		
		if(mFireCooldown > 0.0f)
		{ 
			// Decremented only while positive, so it ends at most one frame's delta below zero.
			mFireCooldown -= dt; 
		}

        // Auto-fire needs all of: alive, auto-targeting on, cooldown elapsed, a non-player weapon
        // and an existing player.
        if (!Killed && mAutoTarget && mFireCooldown <= 0.0f && !IsPlayerWeapon && GameDirector.GetInstance().Player != null)
		{ 
            GameObject gobj = GameDirector.GetInstance().Player.CachedGameObject;
			DamagebleTarget target = gobj.GetComponentInChildren<DamagebleTarget>(); 

            if (target != null)
            {
				FireAtTarget(target, ProjectileAI.DAMAGE_AFFECTS.DA_PLAYER); 
			} 
		}

		// Returns true on every tick.
		return true;
	}

    public virtual bool FireAtTarget(DamagebleTarget damageableTarget, ProjectileAI.DAMAGE_AFFECTS damageAffects)
    {
        return false;
    }

    public virtual bool FireAtDirection(Vector3 inAimDir, ProjectileAI.DAMAGE_AFFECTS inDamageAffects)
    {
        return false;
    }

    public virtual bool Fire(Vector3 inAimDir, DamagebleTarget damageableTarget, ProjectileAI.DAMAGE_AFFECTS inDamageAffects)
    {
        return false;
    }

    public virtual void OnFireButton(bool bPressed)
    {

    }

	public bool Killed { get { return mKilled; } }

    virtual public bool DoManualTargetting(Collider other, Vector3 hitPoint)
	{
		return false;
	}

    public virtual bool ProcessTouch(Vector2 touchPos, TouchPhase touchPhase, ProjectileAI.DAMAGE_AFFECTS inDamageAffects, PlayerController.NTOUCHTYPE touchType)
    {
        return false;
    }

    public virtual void ProcessNoTouch(ProjectileAI.DAMAGE_AFFECTS inDamageAffects)
    {

    }

    public virtual void PostTiltFixup()
    {
    }

    public void SetSkin(NInventorySkinInfo newSkinInfo)
    {
        if (mMeshRendererList == null)
        {
            Debug.LogError("MeshRenderer is not assigned");
            return;
        }

        // A missing skin or profile is only logged; no texture is changed in that case.
        if (newSkinInfo == null)
        {
            Debug.Log("newSkinInfo is null");
        }
        if (mWeaponProfile == null)
        {
            Debug.Log("WeaponProfile is null");
        }

        if (newSkinInfo != null && mWeaponProfile != null)
        {
            // The texture path is looked up by the weapon's unique item name; a null path or
            // failed load leaves current textures as they are.
            string resourcePathForWeapon = newSkinInfo.GetResourcePathFromMap(mWeaponProfile.ItemInfo.UniqueName);
            if (resourcePathForWeapon != null)
            {
                Texture texture = Resources.Load(resourcePathForWeapon) as Texture;
                if (texture != null)
                {
                    int count = mMeshRendererList.Count;

                    for (int i = 0; i < count; i++)
                    {
                        // Reading .material gives each renderer its own material instance, so
                        // objects sharing the material keep their texture.
                        mMeshRendererList[i].material.mainTexture = texture;
                    }
                }
                else
                {
                    Debug.Log("Skin texture not found: " + resourcePathForWeapon);
                }
            }
            else
            {
                Debug.Log("Resource not found for " + mWeaponProfile.ItemInfo.UniqueName);
            }
        }
    }

    /// <summary>
    /// Before Spawn both controllers are null, so the weapon counts as non-player.
    /// </summary>
    public bool IsPlayerWeapon { get { return mPlayerController != null; } }

    public bool HasFiredRecently
    {
        get
        {
            // True during the first half second after the cooldown equalled mFireTimer: with
            // mFireTimer 2, a cooldown of 1.8 means 0.2 elapsed and gives true, while 1.4 means
            // 0.6 elapsed and gives false.
            return mFireCooldown > 0.0f && mFireTimer - mFireCooldown < 0.5f;
        }
    }

    public bool IsTertiaryWeapon()
    {
        return mWeaponType == WeaponType.WEAPON_TYPE_TERTIARY;
    }

    public bool IsSecondaryWeapon()
    {
        return mWeaponType == WeaponType.WEAPON_TYPE_SECONDARY;
    }

    public bool IsPrimaryWeapon()
    {
        return mWeaponType == WeaponType.WEAPON_TYPE_PRIMARY;
    }

    public virtual void AddAmmo(float val)
    {

    }

    public virtual void InitializeWeapon()
    {

    }

    public virtual bool HasAmmo()
    {
        // A zero or negative count means empty.
        return mAmmoCount > 0;
    }
}

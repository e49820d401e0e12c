/*
 * The beam visual and hit volume of a WeaponLaser. When their flags are set, Tick scrolls the
 * texture and spins the beam; it runs only when called from outside. TurnOnBeam and TurnOffBeam
 * show and hide the object. Every collider that stays in the trigger is forwarded to the parent's
 * DoManualTargetting once Spawn has linked the parent.
 */
using UnityEngine;

public class LaserBeamAI : MonoBehaviour
{
	WeaponLaser	mParentWeapon;
	
	bool mBeamOn;
	
	public bool mAnimateUV;
	public bool mAnimateRotation;
	
	/// <summary>
	/// Private and never assigned, so it stays 0, the first material.
	/// </summary>
	int	mMaterialIndex;
	
	string mTextureName = "_MainTex";
	/// <summary>
	/// Spawn replaces this with (-5, 0), a scroll of 5 texture units per second toward negative U.
	/// </summary>
	Vector2	mUVAnimationRate = new Vector2(100.0f, 0.0f);
	Vector2	mUVOffset = Vector2.zero;
	
	Transform mTransform;
	/// <summary>
	/// Caches the Transform and hides the inherited transform member.
	/// </summary>
	public Transform transform
	{
		get
		{
			if (mTransform == null)
			{
				mTransform = GetComponent<Transform>();
			}
			return mTransform;
		}
	}
	
	GameObject mCachedGameObject;
	public GameObject CachedGameObject
	{
		get
		{
			if (mCachedGameObject == null)
			{
				mCachedGameObject = gameObject;
			}
			return mCachedGameObject;
		}
	}
	
	public void Spawn(WeaponLaser inParent)
	{
		mParentWeapon = inParent;
		
		mUVAnimationRate = new Vector2(-5.0f, 0.0f);
		mUVOffset = Vector2.zero;
	}

	public	void	Tick()
	{
		if (mAnimateUV)
		{
			mUVOffset += mUVAnimationRate * Time.deltaTime;
			renderer.materials[mMaterialIndex].SetTextureOffset(mTextureName, mUVOffset);
		}
		if (mAnimateRotation)
		{
			// Spins about the local x axis at -15 per second, scaled by frame time.
			transform.RotateAroundLocal(new Vector3(1.0f, 0.0f, 0.0f), Time.deltaTime * -15.0f);
		}
	}
	
	public bool	IsBeamOn()
	{
		return mBeamOn;
	}
	
	public void	TurnOnBeam()
	{
		// Turning on does nothing if the beam is already on; turning off always applies.
		if (!mBeamOn)
		{
			mBeamOn = true;

			CachedGameObject.SetActive(true);
			MeshRenderer	renderer = CachedGameObject.GetComponent<MeshRenderer>();
			if (renderer != null)
			{
				renderer.renderer.enabled = true;
			}
		}
	}

	public void	TurnOffBeam()
	{
		mBeamOn = false;

		CachedGameObject.SetActive(false);
		MeshRenderer	renderer = CachedGameObject.GetComponent<MeshRenderer>();
		if (renderer != null)
		{
			renderer.renderer.enabled = false;
		}
	}
	
	void	OnTriggerStay(Collider other)
	{
		// Unity's bool conversion is false before Spawn or after the parent is destroyed, so no
		// targeting happens then.
		if (mParentWeapon)
		{
			mParentWeapon.DoManualTargetting(other, Vector3.zero);
		}
	}
}

using UnityEngine;

/// <summary>
/// ShieldEffect.
/// Handles player/npc shield effect
/// </summary>

public class ShieldEffect : MonoBehaviour 
{	
	//------------------------
	/// <summary>
	/// flag to activate 
	/// </summary>	
	private bool mActive = false;
	
	/// <summary>
	/// Shield Strength
	/// </summary>
	private float mStrength = 0;
	
	
	
	private Transform mTransform;
	
	/// <summary>
	/// This hides the inherited transform with a lazily cached lookup, so Tick's per-frame Rotate
	/// avoids repeated GetComponent calls.
	/// </summary>
	public Transform transform
	{
		get
		{
			if( mTransform == null )
				mTransform = GetComponent<Transform>();
			
			return mTransform;
		}
	}
	
	
	
	//------------------------
	/// <summary>
	/// Turn on Effect.
	/// </summary>
	public void Activate()
	{
		// Repeated calls are ignored while the effect is already active.
		if( mActive )
			return;

		mActive = true;
		
		//Do whatever needs to be done to activate this effect.
		mShieldGlowRenderer.enabled = true;
	}//END Activate
	
	
	
	
	
	
	//------------------------
	/// <summary>
	/// Turn off Effect.
	/// </summary>
	public void Deactivate()
	{
		// This only stops Tick's rotation. The glow renderer keeps whatever state SetStrength or
		// Activate left.
		mActive = false;
	}//END Deactivate
	

	
	//==============================================
	// Called once per frame to perform updates
	public Renderer mShieldGlowRenderer; ///< general reference to the glow renderer (used for alpha ease in/out control)
	
	public void Tick()
	{
		if(!mActive)
			return;

#region Rotation
		//yay rotation... its all done this way!
		transform.Rotate( Time.deltaTime*50.0f, 0, 0);
#endregion
	}//END Tick
	
	
	//------------------------
	/// <summary>
	/// update the glow texture material
	/// </summary>
	/// <param name='strength'>
	/// strength of the shield effect
	/// </param>
	public void SetStrength(float strength)
	{
		// The strength is doubled before it reaches the shader, so 0.5 becomes 1.0.
		mStrength = strength * 2.0f;
		
		// Unity's renderer.material gives this object its own material instance, so other shields
		// are unaffected.
		renderer.material.SetFloat("_Strength",mStrength);//pass the strength on to the shield material

		// Zero or negative strength hides the glow, regardless of whether the effect is active.
		if(mStrength <= 0)
			mShieldGlowRenderer.enabled = false;
		else if(!mShieldGlowRenderer.enabled )
			mShieldGlowRenderer.enabled = true;
	}//END SetStrength
	
	//END shield effect
}

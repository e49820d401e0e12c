using UnityEngine;

/// <summary>
/// This object handles common functions for FX subclasses
/// </summary>
public class FXGeneral : NPoolGameObj
{
    protected NEaser mFXEaser; ///< this is the object which controls any easing functions we may need for our effect
	/// <summary>
	/// Lets subclasses run their easer only once per ResetFX.
	/// </summary>
	protected bool mFXStarted;
	
	/// <summary>
	/// Effects start disabled. FXBlink and FXFadeInOut do nothing in Tick or ResetFX until EnableFX
	/// is called.
	/// </summary>
	public bool mFXEnabled = false;


	//------------------------
	/// <summary>
	/// Our spawn function which does some common routines
	/// </summary>
	/// <param name='inParentNID'>
	/// maintain reference to who created us
	/// </param>
    public override void Spawn(uint inParentNID)
    {
		//set standard agruments.
		//the base function will keep track of who calls us (our 'parent' is our creator (usually the object we are attached to
        base.Spawn( inParentNID );
    }


	//------------------------
	/// <summary>
	/// Base clean up code
	/// </summary>
    public override void Destroy()
    {
        //this is where we should do any general cleanup

        //call the "base"
        base.Destroy();     // remove references and return control back to NPool
    }
	
		
	
	/// <summary>
	/// The default does nothing, so every effect can be reset through the base type.
	/// </summary>
	public virtual void ResetFX()
	{

	}
	
	
	public void EnableFX()
	{
		mFXEnabled = true;
	}
	
	public void DisableFX()
	{
		mFXEnabled = false;
	}
	
}//END FXGeneral

using UnityEngine;

public class NMenuRecordEntry : MonoBehaviour 
{
	/// <summary>
	/// The row's name text.
	/// </summary>
	public UILabel 	mLabel;		// The actual text label to name the record
	/// <summary>
	/// The row's value text.
	/// </summary>
	public UILabel  mValue;		// The value object
}

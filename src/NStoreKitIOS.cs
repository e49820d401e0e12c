/*
 * An iOS store kit that adds nothing beyond an empty constructor.
 */
using UnityEngine;

public class NStoreKitIOS : NStoreKit
{
	public NStoreKitIOS()
	{
	}
}

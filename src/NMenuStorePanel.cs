/*
 * Store panel that adds nothing to the inventory base panel's opening and closing.
 */
using UnityEngine;

public class NMenuStorePanel : NMenuInventoryBasePanel
{
	public NMenuStorePanel()
	{
	}

	public override void NOpen()
	{
		base.NOpen();
	}

	protected override void InternalStartClosing() 
	{
		base.InternalStartClosing();
	}
}

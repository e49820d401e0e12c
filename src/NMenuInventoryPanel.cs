/*
 * A panel whose open and start-closing overrides only call the base-class versions.
 */
using UnityEngine;

public class NMenuInventoryPanel : NMenuInventoryBasePanel
{
	public override void NOpen()
	{
		base.NOpen();
	}

	protected override void InternalStartClosing()
	{
		base.InternalStartClosing();
	}
}

/*
 * Bit flags marking tile flips and 90-degree rotation in the upper byte.
 */
using UnityEngine;

[System.Flags]
public enum tk2dTileFlags
{
	None				= 0,
	FlipX				= 0x01000000,
	FlipY				= 0x02000000,
	Rot90				= 0x04000000,
}

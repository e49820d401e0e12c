// Stand-in for 2D Toolkit: a sprite collection, the names and world sizes of its sprites.
using UnityEngine;

[System.Serializable]
public class tk2dSpriteCollectionData
{
	public string[] spriteNames = new string[0];
	public Vector2[] spriteSizes = new Vector2[0];

	public int GetSpriteIdByName(string name)
	{
		return System.Array.IndexOf(spriteNames, name);
	}

	public Vector2 GetSpriteSize(int id)
	{
		return id >= 0 && id < spriteSizes.Length ? spriteSizes[id] : Vector2.zero;
	}
}

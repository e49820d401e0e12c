// Stand-in for 2D Toolkit: the base sprite (sprite id in its collection, colour, scale, flip, extents).
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	public tk2dSpriteCollectionData Collection;
	public int spriteId;
	[SerializeField] Color mColor = Color.white;
	[SerializeField] Vector3 mScale = Vector3.one;

	public Color color { get { return mColor; } set { mColor = value; } }
	public Vector3 scale { get { return mScale; } set { mScale = value; } }

	// A flip is a negative scale on that axis.
	public bool FlipY
	{
		get { return mScale.y < 0f; }
		set { mScale.y = value ? -Mathf.Abs(mScale.y) : Mathf.Abs(mScale.y); }
	}

	// The sprite draws through a mesh renderer on its object, as the package requires.
	protected virtual void Awake()
	{
		if (GetComponent<Renderer>() == null) gameObject.AddComponent<MeshRenderer>();
	}

	public void SetSprite(int newSpriteId) { spriteId = newSpriteId; }

	public void SetSprite(string spriteName)
	{
		int id = Collection != null ? Collection.GetSpriteIdByName(spriteName) : -1;
		if (id < 0) { Debug.LogError("tk2dBaseSprite: no sprite named " + spriteName); return; }
		spriteId = id;
	}

	// Half the sprite's width/height in world units: its size in the collection times the sprite and object scale.
	public float ExtentsX() { return Extent(0); }
	public float ExtentsY() { return Extent(1); }

	float Extent(int axis)
	{
		if (Collection == null) return 0f;
		Vector2 size = Collection.GetSpriteSize(spriteId);
		Vector3 world = transform.lossyScale;
		return axis == 0 ? 0.5f * size.x * Mathf.Abs(mScale.x * world.x) : 0.5f * size.y * Mathf.Abs(mScale.y * world.y);
	}
}

// Stand-in for the Unity engine: a material's colours and texture.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, Color> mColors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> mFloats = new Dictionary<string, float>();
		readonly Dictionary<string, Vector2> mOffsets = new Dictionary<string, Vector2>();
		public Texture mainTexture;

		public Material(Material source)
		{
			name = source != null ? source.name : "Material";
			if (source == null) return;
			mainTexture = source.mainTexture;
			foreach (KeyValuePair<string, Color> p in source.mColors) mColors[p.Key] = p.Value;
			foreach (KeyValuePair<string, float> p in source.mFloats) mFloats[p.Key] = p.Value;
			foreach (KeyValuePair<string, Vector2> p in source.mOffsets) mOffsets[p.Key] = p.Value;
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetColor(string propertyName, Color c) { mColors[propertyName] = c; }
		public Color GetColor(string propertyName) { Color c; return mColors.TryGetValue(propertyName, out c) ? c : Color.white; }
		public void SetFloat(string propertyName, float v) { mFloats[propertyName] = v; }
		public float GetFloat(string propertyName) { float v; return mFloats.TryGetValue(propertyName, out v) ? v : 0f; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { mOffsets[propertyName] = offset; }
		public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return mOffsets.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
	}
}

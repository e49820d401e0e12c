// Stand-in for the Unity engine: a material's colours and texture.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, Color> mColors = new Dictionary<string, Color>();
		public Texture mainTexture;

		public Material(Material source)
		{
			name = source != null ? source.name : "Material";
			if (source == null) return;
			mainTexture = source.mainTexture;
			foreach (KeyValuePair<string, Color> p in source.mColors) mColors[p.Key] = p.Value;
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetColor(string propertyName, Color c) { mColors[propertyName] = c; }
		public Color GetColor(string propertyName) { Color c; return mColors.TryGetValue(propertyName, out c) ? c : Color.white; }
		/// <summary>
		/// These two setters ignore their arguments here, while Unity writes the property into the
		/// material.
		/// </summary>
		public void SetFloat(string propertyName, float v) { }
		public void SetTextureOffset(string propertyName, Vector2 offset) { }
	}
}

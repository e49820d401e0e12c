// Stand-in for the Unity engine: layer names. Unity's built-in ones, then the project's own, numbered from 8 as first asked for.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly List<string> sNames = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

		public static int NameToLayer(string name)
		{
			if (string.IsNullOrEmpty(name)) return -1;
			int i = sNames.IndexOf(name);
			if (i >= 0) return i;
			if (sNames.Count >= 32) return -1;
			sNames.Add(name);
			return sNames.Count - 1;
		}
	}
}

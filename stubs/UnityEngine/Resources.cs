// Stand-in for the Unity engine: assets by path, as registered with StandInPlayer.RegisterResource.
using System;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			Object o;
			if (path == null || !StandInPlayer.sResources.TryGetValue(path, out o) || !o) return null;
			if (type.IsInstanceOfType(o)) return o;
			return o is GameObject && typeof(Component).IsAssignableFrom(type) ? ((GameObject)o).GetComponent(type) : null;
		}
		/// <summary>
		/// Frees nothing, unlike Unity, which unloads unreferenced assets.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(true); }
	}
}

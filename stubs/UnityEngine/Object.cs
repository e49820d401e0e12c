// Stand-in for the Unity engine: the base of every engine object (name, destroyed-is-null, Destroy, Instantiate).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		string mName;
		internal bool mDestroyed;

		public virtual string name { get { return mName; } set { mName = value; } }

		internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : (o == null && mDestroyed); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.mDestroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = !a, bn = !b;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (!obj) return;
			if (obj is GameObject || obj is Component) StandInPlayer.MarkDestroy(obj, Time.time + t);
			else if (t <= 0f) obj.mDestroyed = true;
			else StandInPlayer.MarkDestroy(obj, Time.time + t);
		}
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
			// Marks the root even when given a child; Unity keeps only root objects and warns
			// otherwise.
			if (go) go.transform.root.gameObject.mKeep = true;
		}

		public static Object Instantiate(Object original) { return Cloner.Clone(original); }

		// Every live component (or GameObject) of the type on an active object.
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> r = new List<Object>();
			foreach (GameObject go in StandInPlayer.Objects())
			{
				if (!go.activeInHierarchy) continue;
				if (type == typeof(GameObject)) r.Add(go);
				foreach (Component c in go.mComponents) if (type.IsInstanceOfType(c) && c) r.Add(c);
			}
			return r.ToArray();
		}
	}
}

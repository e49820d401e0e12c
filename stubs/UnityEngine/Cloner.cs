// Stand-in for the Unity engine: Instantiate's copy of a GameObject tree (serialized fields only, as Unity).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Clone(Object original)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original is Component ? ((Component)original).gameObject : original as GameObject;
			if (src == null)
			{
				Object o = original.ShallowCopy();
				o.name = original.name + "(Clone)";
				return o;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<GameObject> made = new List<GameObject>();
			GameObject root = CloneTree(src, null, map, made);
			foreach (KeyValuePair<object, object> p in map)
				if (p.Key is Component && !(p.Key is Transform)) CopyFields(p.Key, p.Value, map, 0);
			root.name = src.name + "(Clone)";
			foreach (GameObject go in made)
			{
				StandInPlayer.sObjects.Add(go);
				foreach (Component c in go.mComponents) if (c is MonoBehaviour) StandInPlayer.sBehaviours.Add((MonoBehaviour)c);
			}
			if (root.activeInHierarchy) root.ActiveChanged(true);
			return original is Component ? (Object)map[original] : root;
		}

		static GameObject CloneTree(GameObject s, Transform parent, Dictionary<object, object> map, List<GameObject> made)
		{
			GameObject d = new GameObject(s.name, false);
			made.Add(d);
			d.tag = s.tag; d.layer = s.layer; d.mActive = s.mActive;
			map[s] = d; map[s.transform] = d.transform;
			d.transform.mLocalPosition = s.transform.mLocalPosition;
			d.transform.mLocalRotation = s.transform.mLocalRotation;
			d.transform.mLocalScale = s.transform.mLocalScale;
			foreach (Component c in s.mComponents)
			{
				if (c is Transform || !c) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.mGameObject = d;
				d.mComponents.Add(n);
				map[c] = n;
			}
			if (parent != null) d.transform.Link(parent);
			foreach (Transform t in s.transform.mChildren) CloneTree(t.gameObject, d.transform, map, made);
			return d;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serialized(f.FieldType))
						f.SetValue(dst, Copy(f.GetValue(src), map, depth) ?? (f.FieldType == typeof(string) ? "" : null)); // Unity's serializer keeps no null string
		}

		// The kinds of field Unity's serializer keeps.
		static bool Serialized(Type t)
		{
			// Any struct passes here; Unity keeps only its own structs and those marked
			// Serializable.
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serialized(t.GetElementType());
			// Element types are checked recursively, so lists of lists or of arrays pass here;
			// Unity's serializer keeps no nested collections.
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0]);
			return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
				&& (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		static object Copy(object v, Dictionary<object, object> map, int depth)
		{
			// A null field of a serializable class type stays null here; Unity's serializer gives
			// it a new instance.
			if (v == null) return null;
			object r;
			if (v is Object) return map.TryGetValue(v, out r) ? r : v;
			Type t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (v is Array)
			{
				Array a = (Array)v, n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map, depth), i);
				return n;
			}
			if (v is IList)
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) n.Add(Copy(e, map, depth));
				return n;
			}
			if (depth >= 7) return null;
			object o = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, o, map, depth + 1);
			return o;
		}
	}
}

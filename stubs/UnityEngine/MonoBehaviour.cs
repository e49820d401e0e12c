// Stand-in for the Unity engine: the base of the game's scripts (messages by reflection, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool mAwoken, mStarted;

		static readonly Dictionary<string, MethodInfo[]> sMethods = new Dictionary<string, MethodInfo[]>();

		// Every method of this name (any access, declared here or in a base class), most derived first.
		internal static MethodInfo[] Methods(Type t, string name)
		{
			string key = t.FullName + ":" + name;
			MethodInfo[] r;
			lock (sMethods)
			{
				if (sMethods.TryGetValue(key, out r)) return r;
				List<MethodInfo> l = new List<MethodInfo>();
				for (Type b = t; b != null && b != typeof(MonoBehaviour); b = b.BaseType)
					foreach (MethodInfo m in b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) l.Add(m);
				sMethods[key] = r = l.ToArray();
			}
			return r;
		}

		// Calls the method called name with arg (or with none); true when there was one.
		internal bool Call(string name, params object[] args)
		{
			object arg = args.Length > 0 ? args[0] : null;
			MethodInfo pick = null;
			foreach (MethodInfo m in Methods(GetType(), name))
			{
				ParameterInfo[] p = m.GetParameters();
				if (p.Length == 1 && args.Length > 0 && (arg == null ? !p[0].ParameterType.IsValueType : p[0].ParameterType.IsInstanceOfType(arg))) { pick = m; break; }
				if (p.Length == 0 && pick == null) pick = m;
			}
			if (pick == null) return false;
			try
			{
				object r = pick.Invoke(this, pick.GetParameters().Length == 1 ? new object[] { arg } : null);
				if (r is IEnumerator && mGameObject != null) StartCoroutine((IEnumerator)r);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return true;
		}

		internal void RunAwake()
		{
			if (mAwoken) return;
			mAwoken = true;
			Call("Awake");
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine);
			StandInPlayer.sCoroutines.Add(c);
			c.Step();
			return c;
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine c in StandInPlayer.sCoroutines) if (c.mOwner == this) c.mDone = true;
		}
	}
}

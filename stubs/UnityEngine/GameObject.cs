// Stand-in for the Unity engine: a scene object holding components and, through its Transform, children.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> mComponents = new List<Component>();
		internal bool mActive = true, mKeep, mDying, mAsset; // mAsset: a prefab registered as a resource (never awakes)
		Transform mTransform;

		public string tag = "Untagged";
		public int layer;

		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool register)
		{
			this.name = name;
			mTransform = new Transform();
			mTransform.mGameObject = this;
			mComponents.Add(mTransform);
			if (register) StandInPlayer.sObjects.Add(this);
		}

		public Transform transform { get { return mTransform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return mActive; } }
		public bool activeInHierarchy { get { return mActive && !mDying && !mDestroyed && (mTransform.parent == null || mTransform.parent.gameObject.activeInHierarchy); } }
		/// <summary>
		/// Any string is compared here; Unity's CompareTag reports an error for a tag that is not
		/// defined.
		/// </summary>
		public bool CompareTag(string t) { return tag == t; }

		public Animation animation { get { return GetComponent<Animation>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		public void SetActive(bool value)
		{
			if (mActive == value) return;
			bool before = activeInHierarchy;
			mActive = value;
			if (before != activeInHierarchy && !mAsset) ActiveChanged(!before);
		}

		// Runs Awake / OnEnable / OnDisable through the tree whose active-in-hierarchy state just changed.
		internal void ActiveChanged(bool now)
		{
			foreach (Component c in mComponents.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (activeInHierarchy != now) return;
				if (now && c) c.Activated();
				if (mb == null || !mb) continue;
				if (now)
				{
					mb.RunAwake();
					if (mb.enabled && mb) mb.Call("OnEnable");
				}
				else if (mb.mAwoken)
				{
					if (mb.enabled) mb.Call("OnDisable");
					mb.StopAllCoroutines();
				}
			}
			foreach (Transform t in mTransform.mChildren.ToArray())
				if (t.gameObject.mActive && t.gameObject.activeInHierarchy == now) t.gameObject.ActiveChanged(now);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type t)
		{
			Component c = (Component)Activator.CreateInstance(t, true);
			Attach(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && activeInHierarchy && !mAsset)
			{
				mb.RunAwake();
				if (mb && mb.enabled) mb.Call("OnEnable");
			}
			return c;
		}
		internal void Attach(Component c)
		{
			c.mGameObject = this;
			mComponents.Add(c);
			if (c is MonoBehaviour && !mAsset) StandInPlayer.sBehaviours.Add((MonoBehaviour)c);
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(Type t)
		{
			foreach (Component c in mComponents) if (t.IsInstanceOfType(c) && c) return c;
			return null;
		}
		public T[] GetComponents<T>() where T : Component
		{
			List<T> l = new List<T>();
			foreach (Component c in mComponents) if (c is T && c) l.Add((T)c);
			return l.ToArray();
		}
		public T GetComponentInChildren<T>() where T : Component
		{
			T[] a = GetComponentsInChildren<T>(false);
			return a.Length > 0 ? a[0] : null;
		}
		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<T> l = new List<T>();
			Collect(l, includeInactive);
			return l.ToArray();
		}
		void Collect<T>(List<T> l, bool inactive) where T : Component
		{
			if (!inactive && !activeInHierarchy) return;
			foreach (Component c in mComponents) if (c is T && c) l.Add((T)c);
			foreach (Transform t in mTransform.mChildren) t.gameObject.Collect(l, inactive);
		}

		public void SendMessage(string m) { SendMessage(m, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string m, object v) { SendMessage(m, v, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string m, object v, SendMessageOptions o)
		{
			if (!Send(m, v) && o == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + m + " has no receiver!");
		}
		internal bool Send(string m, object v)
		{
			bool any = false;
			if (!activeInHierarchy) return false;
			foreach (Component c in mComponents.ToArray())
				if (c is MonoBehaviour && c) any |= v == null ? ((MonoBehaviour)c).Call(m) : ((MonoBehaviour)c).Call(m, v);
			return any;
		}
		public static GameObject Find(string name)
		{
			// Only the plain name is matched; Unity's GameObject.Find also takes a slash-separated
			// path through the hierarchy.
			foreach (GameObject go in StandInPlayer.Objects()) if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
	}
}

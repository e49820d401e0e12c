// Stand-in for the Unity engine: the player's loop (frames, destroys, scene switches) and the registry of live objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Drives the imitated engine loop for tests and keeps the registries it runs from: live
	/// objects, behaviours, coroutines, scenes in build order and resources. Each Frame advances
	/// Time and runs pending Social callbacks. It then calls Start on newly live behaviours,
	/// repeating until a pass starts none, so behaviours added by a Start start in that frame. Next
	/// come Update, a coroutine pass, LateUpdate, component ticks, Physics, a second coroutine
	/// pass, Input's end of frame and the destroys that are due. A pending scene load runs last;
	/// unless it is additive, it first destroys the root objects not marked to keep.
	/// </summary>
	public static class StandInPlayer
	{

		internal static readonly List<GameObject> sObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
		internal static readonly List<string> sScenes = new List<string>();
		internal static readonly Dictionary<string, Action> sBuilders = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Object> sResources = new Dictionary<string, Object>();
		static readonly List<KeyValuePair<Object, float>> sDestroy = new List<KeyValuePair<Object, float>>();
		internal static string sPendingLevel;
		internal static bool sPendingAdditive;
		internal static AsyncOperation sPendingOp;

		// The last address Application.OpenURL was asked to open.
		public static string LastOpenedURL { get; internal set; }

		// Whether Application.Quit was called.
		public static bool QuitRequested { get; internal set; }

		// What Application.platform reports (Android unless set).
		public static void SetPlatform(RuntimePlatform p) { Application.platform = p; }

		internal static GameObject[] Objects() { return sObjects.ToArray(); }
		static bool Live(MonoBehaviour mb) { return mb && mb.enabled && mb.gameObject.activeInHierarchy; }

		// Scenes in build order: the first registered is level 0. build makes the scene's objects.
		public static void RegisterScene(string name, Action build)
		{
			if (!sScenes.Contains(name)) sScenes.Add(name);
			sBuilders[name] = build;
		}

		// What Resources.Load(path) returns. A GameObject registered here becomes an asset (a prefab): out of the scene.
		public static void RegisterResource(string path, Object asset)
		{
			sResources[path] = asset;
			GameObject go = asset as GameObject;
			if (go == null) return;
			foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
			{
				sObjects.Remove(t.gameObject);
				t.gameObject.mAsset = true;
				foreach (Component c in t.gameObject.mComponents) if (c is MonoBehaviour) sBehaviours.Remove((MonoBehaviour)c);
			}
		}

		public static void Frame(float deltaTime)
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = deltaTime;
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Social.RunPending();
			for (bool any = true; any; )
			{
				any = false;
				foreach (MonoBehaviour mb in sBehaviours.ToArray())
					if (!mb.mStarted && Live(mb)) { mb.mStarted = any = true; mb.Call("Start"); }
			}
			MonoBehaviour[] all = sBehaviours.ToArray();
			foreach (MonoBehaviour mb in all) if (mb.mStarted && Live(mb)) mb.Call("Update");
			foreach (Coroutine c in sCoroutines.ToArray()) if (c.Ready(false)) c.Step();
			foreach (MonoBehaviour mb in all) if (mb.mStarted && Live(mb)) mb.Call("LateUpdate");
			foreach (GameObject go in Objects())
				if (go.activeInHierarchy)
					foreach (Component c in go.mComponents.ToArray())
						if (c && (!(c is Behaviour) || ((Behaviour)c).enabled)) c.Tick(Time.deltaTime);
			Physics.Step();
			foreach (Coroutine c in sCoroutines.ToArray()) if (c.Ready(true)) c.Step();
			sCoroutines.RemoveAll(c => c.mDone || !c.mOwner);
			Input.EndFrame();
			foreach (KeyValuePair<Object, float> d in sDestroy.ToArray())
				if (d.Value <= Time.time) { sDestroy.Remove(d); DestroyNow(d.Key); }
			if (sPendingLevel != null) LoadPending();
		}

		static void LoadPending()
		{
			string name = sPendingLevel;
			AsyncOperation op = sPendingOp;
			sPendingLevel = null; sPendingOp = null;
			if (!sPendingAdditive)
				foreach (GameObject go in Objects())
					if (go.transform.parent == null && !go.mKeep) DestroyNow(go);
			Application.sLoadedLevel = sScenes.IndexOf(name);
			Application.sLoadedLevelName = name;
			Time.sLevelLoadTime = Time.time;
			Action build;
			if (sBuilders.TryGetValue(name, out build) && build != null) build();
			if (op != null) op.Finish();
		}

		internal static void MarkDestroy(Object obj, float when) { sDestroy.Add(new KeyValuePair<Object, float>(obj, when)); }

		internal static void DestroyNow(Object obj)
		{
			if (!obj) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				bool was = go.activeInHierarchy;
				go.mDying = true;
				if (was) go.ActiveChanged(false);
				Kill(go);
				go.transform.Unlink();
				return;
			}
			Component c = obj as Component;
			if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
			if (c is MonoBehaviour)
			{
				MonoBehaviour mb = (MonoBehaviour)c;
				if (mb.mAwoken && mb.enabled && mb.gameObject.activeInHierarchy) mb.Call("OnDisable");
				if (mb.mAwoken) mb.Call("OnDestroy");
				Forget(mb);
			}
			if (c != null) c.gameObject.mComponents.Remove(c);
			obj.mDestroyed = true;
		}

		static void Kill(GameObject go)
		{
			foreach (Component c in go.mComponents.ToArray())
				if (c is MonoBehaviour && ((MonoBehaviour)c).mAwoken && c) ((MonoBehaviour)c).Call("OnDestroy");
			foreach (Transform t in go.transform.mChildren.ToArray()) Kill(t.gameObject);
			foreach (Component c in go.mComponents)
			{
				c.mDestroyed = true;
				if (c is MonoBehaviour) Forget((MonoBehaviour)c);
			}
			go.mDestroyed = true;
			sObjects.Remove(go);
		}

		static void Forget(MonoBehaviour mb)
		{
			sBehaviours.Remove(mb);
			foreach (Coroutine c in sCoroutines) if (c.mOwner == mb) c.mDone = true;
		}

		public static void Quit()
		{
			foreach (MonoBehaviour mb in sBehaviours.ToArray()) if (mb && mb.gameObject.activeInHierarchy) mb.Call("OnApplicationQuit");
		}

		// For tests: drops every object at once (no callbacks) and sets the player back to its start.
		public static void Reset()
		{
			foreach (GameObject go in sObjects) { go.mDestroyed = true; foreach (Component c in go.mComponents) c.mDestroyed = true; }
			foreach (Object o in sResources.Values) if (o is GameObject) o.mDestroyed = true;
			sScenes.Clear(); sBuilders.Clear(); sResources.Clear();
			sPendingLevel = null; sPendingOp = null; LastOpenedURL = null;
			Application.sLoadedLevel = 0; Application.sLoadedLevelName = null; QuitRequested = false; Application.platform = RuntimePlatform.Android;
			Time.Reset(); Input.Reset(); Physics.Reset(); PlayerPrefs.Reset(); Screen.Reset(); Social.Reset();
		}
	}
}

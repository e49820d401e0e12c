// Stand-in for the Unity engine: plays named clips; playing states advance each frame and stop at their end unless they loop.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// States are built lazily from the serialized clip and name lists plus the default clip. Tick
	/// first advances the enabled states, then the queued copies already started, and then starts
	/// waiting copies whose layer has gone idle. At each step it sends the clip events passed on
	/// the way.
	/// </summary>
	public class Animation : Behaviour, IEnumerable
	{
		[SerializeField] List<AnimationClip> mClips = new List<AnimationClip>();
		[SerializeField] List<string> mNames = new List<string>();
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		List<AnimationState> mStates;
		readonly List<AnimationState> mQueued = new List<AnimationState>(), mClones = new List<AnimationState>();

		List<AnimationState> States
		{
			get
			{
				if (mStates != null) return mStates;
				mStates = new List<AnimationState>();
				for (int i = 0; i < mClips.Count; i++) mStates.Add(new AnimationState(mClips[i], mNames[i]));
				if (clip != null && !mNames.Contains(clip.name)) mStates.Add(new AnimationState(clip, clip.name));
				return mStates;
			}
		}

		public AnimationState this[string name] { get { foreach (AnimationState s in States) if (s.name == name) return s; return null; } }
		public IEnumerator GetEnumerator() { return States.ToArray().GetEnumerator(); }
		public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s != null ? s.clip : null; }
		public void AddClip(AnimationClip c, string name)
		{
			RemoveClip(name);
			mClips.Add(c); mNames.Add(name);
			States.Add(new AnimationState(c, name));
		}
		void RemoveClip(string name)
		{
			int i = mNames.IndexOf(name);
			if (i >= 0) { mClips.RemoveAt(i); mNames.RemoveAt(i); }
			States.RemoveAll(s => s.name == name);
		}

		public bool isPlaying { get { return States.Exists(s => s.enabled) || mClones.Count > 0; } }
		public bool IsPlaying(string name) { return States.Exists(s => s.enabled && s.name == name) || mClones.Exists(s => s.mBase == name); }

		public bool Play()
		{
			if (clip == null) return false;
			if (this[clip.name] == null) AddClip(clip, clip.name);
			return Play(clip.name);
		}
		internal override void Activated() { if (playAutomatically && clip != null) Play(); }
		public bool Play(string name)
		{
			AnimationState s = this[name];
			if (s == null) { Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!"); return false; }
			Start(s);
			return true;
		}
		// Stops the others in its layer and plays it.
		void Start(AnimationState s)
		{
			foreach (AnimationState o in States) if (o != s && o.layer == s.layer) Halt(o);
			mClones.RemoveAll(o => o != s && o.layer == s.layer);
			s.enabled = true; s.weight = 1f;
		}
		static void Halt(AnimationState s) { s.enabled = false; s.time = 0f; }

		/// <summary>
		/// Both overloads play the state at once at full weight and ignore fadeLength, unlike
		/// Unity, which blends it in over that time.
		/// </summary>
		public void CrossFade(string name) { Play(name); }
		public void CrossFade(string name, float fadeLength) { Play(name); }

		public AnimationState CrossFadeQueued(string name) { return CrossFadeQueued(name, 0.3f, QueueMode.CompleteOthers); }
		// A copy of the state that plays once the others in its layer are done.
		public AnimationState CrossFadeQueued(string name, float fadeLength, QueueMode q)
		{
			// QueueMode is ignored: the copy always waits until its layer is idle, as with
			// CompleteOthers, whereas Unity's PlayNow starts it at once.
			AnimationState b = this[name];
			if (b == null) return null;
			AnimationState s = new AnimationState(b.clip, b.name) { name = name + " - Queued Clone", layer = b.layer, speed = b.speed, wrapMode = b.wrapMode, blendMode = b.blendMode };
			mQueued.Add(s);
			return s;
		}

		public void Stop() { foreach (AnimationState s in States) Halt(s); mQueued.Clear(); mClones.Clear(); }

		internal override void Tick(float dt)
		{
			foreach (AnimationState s in States.ToArray())
			{
				if (!s.enabled) continue;
				float from = s.time;
				bool end = Advance(s, dt);
				float to = s.time;
				if (end) Halt(s);
				Fire(s, from, to, end);
			}
			foreach (AnimationState s in mClones.ToArray())
			{
				float from = s.time;
				bool end = Advance(s, dt);
				if (end) mClones.Remove(s);
				Fire(s, from, s.time, end);
			}
			foreach (AnimationState q in mQueued.ToArray())
			{
				if (States.Exists(s => s.enabled && s.layer == q.layer) || mClones.Exists(s => s.layer == q.layer)) continue;
				mQueued.Remove(q);
				q.enabled = true;
				mClones.Add(q);
			}
		}
		// Sends the clip's events whose time playback passed from "from" to "to" (those past the end when it ended).
		void Fire(AnimationState s, float from, float to, bool end)
		{
			if (s.clip == null || s.speed <= 0f) return;
			WrapMode w = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
			float len = s.length;
			foreach (AnimationEvent e in s.clip.mEvents.ToArray())
				if (w == WrapMode.Loop && len > 0f)
				{
					for (float t = e.time + Mathf.Floor(from / len) * len; t < to; t += len) if (t >= from) gameObject.SendMessage(e.functionName);
				}
				else if (e.time >= from && (e.time < to || end)) gameObject.SendMessage(e.functionName);
		}
		// Moves the state on; true when it has come to its end and stops.
		bool Advance(AnimationState s, float dt)
		{
			s.time += dt * s.speed;
			WrapMode w = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
			if (w == WrapMode.Loop) return false;
			return s.speed >= 0f ? s.time >= s.length : s.time <= 0f;
		}
	}
}

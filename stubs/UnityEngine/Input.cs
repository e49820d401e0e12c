// Stand-in for the Unity engine: touches, keys, mouse and tilt; the Set* members are the device's part.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static Touch[] sTouches = new Touch[0];
		static readonly HashSet<KeyCode> sHeld = new HashSet<KeyCode>(), sDown = new HashSet<KeyCode>(), sUp = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> sAxes = new Dictionary<string, float>();
		static Vector3 sMouse, sAcceleration;

		public static int touchCount { get { return sTouches.Length; } }
		public static Touch GetTouch(int i) { return sTouches[i]; }

		public static bool GetKey(KeyCode k) { return sHeld.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return sDown.Contains(k); }
		public static bool GetKeyUp(KeyCode k) { return sUp.Contains(k); }
		public static bool anyKeyDown { get { return sDown.Count > 0; } }
		public static bool GetMouseButton(int b) { return GetKey(KeyCode.Mouse0 + b); }
		public static bool GetMouseButtonDown(int b) { return GetKeyDown(KeyCode.Mouse0 + b); }
		public static bool GetMouseButtonUp(int b) { return GetKeyUp(KeyCode.Mouse0 + b); }
		public static Vector3 mousePosition { get { return sMouse; } }
		public static Vector3 acceleration { get { return sAcceleration; } }
		/// <summary>
		/// This stub always reports Unknown, while Unity reports the orientation the device is
		/// actually in.
		/// </summary>
		public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Unknown; } }
		/// <summary>
		/// An axis that was never set gives 0 here, unlike Unity, which throws an ArgumentException
		/// for an axis not set up in its Input Manager; the value also comes back exactly as set,
		/// with no smoothing.
		/// </summary>
		public static float GetAxis(string name) { float v; return sAxes.TryGetValue(name, out v) ? v : 0f; }

		// The device's part. Touches stay until changed; at the end of a frame Ended/Canceled ones go and the rest hold still.
		public static void SetTouches(params Touch[] touches) { sTouches = (Touch[])touches.Clone(); }
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed && sHeld.Add(key)) sDown.Add(key);
			else if (!pressed && sHeld.Remove(key)) sUp.Add(key);
		}
		public static void SetMouseButton(int button, bool pressed) { SetKey(KeyCode.Mouse0 + button, pressed); }
		public static void SetMousePosition(Vector3 position) { sMouse = position; }
		public static void SetAcceleration(Vector3 a) { sAcceleration = a; }
		public static void SetAxis(string name, float value) { sAxes[name] = value; }

		internal static void EndFrame()
		{
			sDown.Clear(); sUp.Clear();
			List<Touch> l = new List<Touch>();
			foreach (Touch t in sTouches)
			{
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) continue;
				Touch n = t; n.phase = TouchPhase.Stationary; n.deltaPosition = Vector2.zero;
				l.Add(n);
			}
			sTouches = l.ToArray();
		}

		internal static void Reset()
		{
			sTouches = new Touch[0]; sHeld.Clear(); sDown.Clear(); sUp.Clear(); sAxes.Clear();
			sMouse = sAcceleration = Vector3.zero;
		}
	}
}

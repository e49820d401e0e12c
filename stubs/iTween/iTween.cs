// Stand-in for iTween: Catmull-Rom path math, and shake / scale tweens run by this component in the frame loop.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { spring }
	public enum LoopType { none, pingPong }

	bool mShake;
	Vector3 mFrom, mTo;
	float mTime = 1f, mElapsed, mDir = 1f;
	LoopType mLoop = LoopType.none;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	// The path with a control point added before its start and after its end, mirrored from the neighbour node.
	internal static Vector3[] ControlPoints(Vector3[] path)
	{
		int n = path.Length;
		Vector3[] p = new Vector3[n + 2];
		Array.Copy(path, 0, p, 1, n);
		p[0] = path[0] + (path[0] - path[1]);
		p[n + 1] = path[n - 1] + (path[n - 1] - path[n - 2]);
		return p;
	}

	// Catmull-Rom through pts[1]..pts[Length-2], t from 0 to 1 over the whole curve.
	static Vector3 Interp(Vector3[] pts, float t)
	{
		int sections = pts.Length - 3;
		int cur = Mathf.Min(Mathf.FloorToInt(t * sections), sections - 1);
		float u = t * sections - cur;
		Vector3 a = pts[cur], b = pts[cur + 1], c = pts[cur + 2], d = pts[cur + 3];
		return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
	}

	public static Vector3 PointOnPath(Vector3[] path, float percent)
	{
		if (path.Length < 2) return path[0];
		return Interp(ControlPoints(path), Mathf.Clamp01(percent));
	}

	// Length of the curve, summed over 20 chords per node.
	public static float PathLength(Vector3[] path)
	{
		if (path.Length < 2) return 0f;
		Vector3[] pts = ControlPoints(path);
		int steps = path.Length * 20;
		float length = 0f;
		Vector3 prev = Interp(pts, 0f);
		for (int i = 1; i <= steps; i++)
		{
			Vector3 pt = Interp(pts, (float)i / steps);
			length += Vector3.Distance(prev, pt);
			prev = pt;
		}
		return length;
	}

	// Jitters the object's position around where it stands, by up to amount, fading out over time; then puts it back.
	public static void ShakePosition(GameObject target, Vector3 amount, float time)
	{
		iTween old = Running(target, true);
		iTween tw = target.AddComponent<iTween>();
		tw.mShake = true;
		tw.mFrom = old != null ? old.mFrom : target.transform.position;
		tw.mTo = amount;
		tw.mTime = time;
	}

	// Scales the object to "x"/"y"/"z" over "time" seconds with the spring ease (the one the game asks for), looping as "looptype" says.
	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Hashtable a = new Hashtable();
		foreach (DictionaryEntry e in args) a[e.Key.ToString().ToLowerInvariant()] = e.Value;
		Running(target, false);
		iTween tw = target.AddComponent<iTween>();
		tw.mFrom = target.transform.localScale;
		Vector3 to = tw.mFrom;
		if (a.ContainsKey("x")) to.x = Convert.ToSingle(a["x"]);
		if (a.ContainsKey("y")) to.y = Convert.ToSingle(a["y"]);
		if (a.ContainsKey("z")) to.z = Convert.ToSingle(a["z"]);
		tw.mTo = to;
		if (a.ContainsKey("time")) tw.mTime = Convert.ToSingle(a["time"]);
		if (a.ContainsKey("looptype")) tw.mLoop = (LoopType)a["looptype"];
	}

	// Stops every tween running on the object.
	public static void Stop(GameObject target)
	{
		foreach (iTween tw in target.GetComponents<iTween>()) { tw.enabled = false; Destroy(tw); }
	}

	// A new tween of a kind replaces the one of that kind already running on the object.
	static iTween Running(GameObject target, bool shake)
	{
		foreach (iTween tw in target.GetComponents<iTween>())
			if (tw.mShake == shake && tw.enabled) { tw.enabled = false; Destroy(tw); return tw; }
		return null;
	}

	// Overshoots the target and settles back onto it.
	static float Spring(float t) { return 1f - (1f - t) * (1f - t) * Mathf.Cos(2.5f * Mathf.PI * t); }

	void Update()
	{
		mElapsed += Time.deltaTime;
		float t = mTime > 0f ? Mathf.Clamp01(mElapsed / mTime) : 1f;
		bool end = t >= 1f;
		if (mShake)
		{
			Vector3 r = new Vector3(UnityEngine.Random.Range(-mTo.x, mTo.x), UnityEngine.Random.Range(-mTo.y, mTo.y), UnityEngine.Random.Range(-mTo.z, mTo.z));
			transform.position = end ? mFrom : mFrom + r * (1f - t);
		}
		else
		{
			float k = Spring(mDir > 0f ? t : 1f - t);
			transform.localScale = mFrom + (mTo - mFrom) * k;
			if (end && mLoop == LoopType.pingPong)
			{
				mElapsed = 0f;
				mDir = -mDir;
				return;
			}
		}
		if (end) { enabled = false; Destroy(this); }
	}
}

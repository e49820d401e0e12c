// Stand-in for iTween: a named path of nodes placed in the scene, found by name among the live objects.
using System;
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	public string pathName = "";
	public List<Vector3> nodes = new List<Vector3>();

	static Type sSplineType;

	public static Vector3[] GetPath(string requestedName)
	{
		foreach (iTweenPath p in FindObjectsOfType(typeof(iTweenPath)))
			if (string.Equals(p.pathName, requestedName, StringComparison.OrdinalIgnoreCase)) return p.nodes.ToArray();
		Debug.LogWarning("iTweenPath: no path named " + requestedName);
		return null;
	}

	// The path as the game's constant-distance Catmull-Rom spline (CRSplineConstantDistance, a type of the
	// game's own assembly, so it is built here by name and handed back as dynamic), running through every
	// node: the ends get a control point mirrored from the neighbour node, as iTween.PointOnPath does.
	public static dynamic GetCRSpline(string requestedName)
	{
		Vector3[] path = GetPath(requestedName);
		if (path == null) return null;
		Vector3[] pts = iTween.ControlPoints(path);
		if (sSplineType == null)
			foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
				if ((sSplineType = asm.GetType("CRSplineConstantDistance")) != null) break;
		return Activator.CreateInstance(sSplineType, new object[] { pts });
	}
}

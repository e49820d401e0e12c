// Stand-in for the Unity engine: position, rotation and scale in a parent chain, and the children.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Only local position, rotation and scale are stored, and every world value is recomputed up
	/// the parent chain on each read. Dividing by a zero scale gives 0. Setting parent keeps the
	/// world pose, ignores a new parent that is this transform or one below it, and reports any
	/// change in activity to the object. Link and Unlink rewire the hierarchy without any of that.
	/// </summary>
	public class Transform : Component
	{
		internal Vector3 mLocalPosition, mLocalScale = Vector3.one;
		internal Quaternion mLocalRotation = Quaternion.identity;
		internal readonly List<Transform> mChildren = new List<Transform>();
		Transform mParent;

		public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
		public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = value; } }
		public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }

		public Vector3 position
		{
			get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
			set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
			set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}
		public Vector3 lossyScale { get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Transform parent
		{
			get { return mParent; }
			set { Reparent(value); }
		}
		// As Unity: the world position, rotation and scale stay.
		void Reparent(Transform p)
		{
			if (p == mParent) return;
			for (Transform t = p; t != null; t = t.mParent) if (t == this) return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool before = gameObject.activeInHierarchy;
			if (mParent != null) mParent.mChildren.Remove(this);
			mParent = p;
			if (p != null) p.mChildren.Add(this);
			position = pos; rotation = rot;
			Vector3 ps = p == null ? Vector3.one : p.lossyScale;
			mLocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			if (before != gameObject.activeInHierarchy) gameObject.ActiveChanged(!before);
		}
		// Detaches without callbacks (destroying).
		internal void Unlink() { if (mParent != null) mParent.mChildren.Remove(this); mParent = null; }
		internal void Link(Transform p) { mParent = p; p.mChildren.Add(this); }

		public Transform root { get { Transform t = this; while (t.mParent != null) t = t.mParent; return t; } }
		public int childCount { get { return mChildren.Count; } }
		public Transform GetChild(int i) { return mChildren[i]; }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = mLocalPosition + mLocalRotation * Vector3.Scale(mLocalScale, p);
			return mParent == null ? v : mParent.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(mLocalRotation) * ((mParent == null ? p : mParent.InverseTransformPoint(p)) - mLocalPosition);
			return new Vector3(Div(v.x, mLocalScale.x), Div(v.y, mLocalScale.y), Div(v.z, mLocalScale.z));
		}
		public Matrix4x4 worldToLocalMatrix
		{
			get
			{
				Vector3 s = mLocalScale;
				Matrix4x4 m = Matrix4x4.Scale(new Vector3(Div(1f, s.x), Div(1f, s.y), Div(1f, s.z)))
					* Matrix4x4.TRS(Vector3.zero, Quaternion.Inverse(mLocalRotation), Vector3.one) * Matrix4x4.TRS(-mLocalPosition, Quaternion.identity, Vector3.one);
				return mParent == null ? m : m * mParent.worldToLocalMatrix;
			}
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public void Rotate(float x, float y, float z) { mLocalRotation = mLocalRotation * Quaternion.Euler(x, y, z); }
		public void Rotate(Vector3 axis, float angle) { mLocalRotation = mLocalRotation * Quaternion.AngleAxis(angle, axis); }
		public void RotateAroundLocal(Vector3 axis, float angle) { Rotate(axis, angle); }
	}
}

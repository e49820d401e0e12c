// Stand-in for the Unity engine: a sphere collider (centre and radius in local space).
namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override bool GetSphere(out Vector3 c, out float r)
		{
			Vector3 s = transform.lossyScale;
			c = transform.TransformPoint(center);
			r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			return true;
		}
		internal override void GetBox(out Vector3 min, out Vector3 max)
		{
			Vector3 c; float r;
			GetSphere(out c, out r);
			min = c - Vector3.one * r; max = c + Vector3.one * r;
		}
	}
}

// Stand-in for the Unity engine: the base of colliders (world bounds, trigger flag, ray test).
namespace UnityEngine
{
	public class Collider : Component
	{
		[SerializeField] bool mEnabled = true;
		public bool isTrigger;

		public bool enabled { get { return mEnabled; } set { mEnabled = value; } }

		// The world box around the collider; spheres also give centre and radius.
		internal virtual void GetBox(out Vector3 min, out Vector3 max) { min = max = transform.position; }
		internal virtual bool GetSphere(out Vector3 c, out float r) { c = transform.position; r = 0f; return false; }

		internal struct Shape { internal Collider col; internal bool sphere; internal Vector3 c, min, max; internal float r; }
		internal Shape GetShape()
		{
			Shape s = new Shape { col = this };
			s.sphere = GetSphere(out s.c, out s.r);
			GetBox(out s.min, out s.max);
			return s;
		}
		internal static bool Overlaps(Shape a, Shape b)
		{
			if (a.sphere && b.sphere) return (a.c - b.c).sqrMagnitude <= (a.r + b.r) * (a.r + b.r);
			if (a.sphere || b.sphere)
			{
				Shape s = a.sphere ? a : b, x = a.sphere ? b : a;
				return (Vector3.Max(x.min, Vector3.Min(x.max, s.c)) - s.c).sqrMagnitude <= s.r * s.r;
			}
			return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y && a.min.z <= b.max.z && b.min.z <= a.max.z;
		}

		public bool Raycast(Ray ray, out RaycastHit hit, float distance)
		{
			hit = new RaycastHit();
			Vector3 o = ray.origin, d = ray.direction, c;
			float r, t;
			if (GetSphere(out c, out r))
			{
				Vector3 m = o - c;
				float b = Vector3.Dot(m, d), q = Vector3.Dot(m, m) - r * r, disc = b * b - q;
				if (disc < 0f || (q > 0f && b > 0f)) return false;
				t = Mathf.Max(0f, -b - Mathf.Sqrt(disc));
			}
			else
			{
				Vector3 min, max;
				GetBox(out min, out max);
				float tmin = 0f, tmax = float.MaxValue;
				for (int i = 0; i < 3; i++)
				{
					if (Mathf.Abs(d[i]) < 1e-8f) { if (o[i] < min[i] || o[i] > max[i]) return false; continue; }
					float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
					if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
					tmin = Mathf.Max(tmin, t1); tmax = Mathf.Min(tmax, t2);
					if (tmin > tmax) return false;
				}
				t = tmin;
			}
			// A ray that starts inside the shape hits at distance zero here; Unity's raycasts find
			// no collider that the ray starts in.
			if (t > distance) return false;
			// Only collider, distance and point are filled; Unity also sets the surface normal.
			hit.collider = this; hit.distance = t; hit.point = ray.GetPoint(t);
			return true;
		}
	}
}

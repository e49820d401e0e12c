// Stand-in for the Unity engine: ray casts against colliders and the once-a-frame trigger check.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		static List<Collider[]> sContacts = new List<Collider[]>();

		static List<Collider> Live()
		{
			List<Collider> l = new List<Collider>();
			foreach (GameObject go in StandInPlayer.Objects())
				if (go.activeInHierarchy)
					foreach (Component c in go.mComponents) if (c is Collider && ((Collider)c).enabled && c) l.Add((Collider)c);
			return l;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask) { return Raycast(new Ray(origin, direction), out hit, distance, layerMask); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
		{
			hit = new RaycastHit();
			bool any = false;
			foreach (Collider c in Live())
			{
				RaycastHit h;
				if ((layerMask & (1 << c.gameObject.layer)) == 0 || !c.Raycast(ray, out h, distance)) continue;
				if (!any || h.distance < hit.distance) hit = h;
				any = true;
			}
			return any;
		}

		// Overlapping pairs with a trigger among them get OnTriggerEnter, then OnTriggerStay, then OnTriggerExit.
		internal static void Step()
		{
			List<Collider.Shape> all = Live().ConvertAll(c => c.GetShape());
			List<Collider[]> now = new List<Collider[]>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i].col, b = all[j].col;
					// No Rigidbody is needed here for trigger messages, unlike Unity, where one of
					// the two colliders must have one attached.
					if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Collider.Overlaps(all[i], all[j])) now.Add(new Collider[] { a, b });
				}
			foreach (Collider[] p in now) Send(p, Had(sContacts, p) ? "OnTriggerStay" : "OnTriggerEnter");
			List<Collider[]> old = sContacts;
			sContacts = now;
			foreach (Collider[] p in old) if (!Had(now, p) && p[0] && p[1]) Send(p, "OnTriggerExit");
		}
		static bool Had(List<Collider[]> l, Collider[] p)
		{
			foreach (Collider[] q in l) if (ReferenceEquals(q[0], p[0]) && ReferenceEquals(q[1], p[1])) return true;
			return false;
		}
		static void Send(Collider[] p, string m)
		{
			if (p[0] && p[1] && p[0].gameObject.activeInHierarchy) p[0].gameObject.Send(m, p[1]);
			if (p[0] && p[1] && p[1].gameObject.activeInHierarchy) p[1].gameObject.Send(m, p[0]);
		}

		internal static void Reset() { sContacts.Clear(); }
	}
}

// Stand-in for the Unity engine (UnityEngine.dll): 2D colliders as axis-aligned boxes. Each frame
// with time running, two active colliders that start to touch get OnTriggerEnter2D (when either is a
// trigger) or OnCollisionEnter2D, once, on both objects' scripts. A ray meets the nearest box.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Behaviour { }

	public class Collider2D : Behaviour
	{
		internal static readonly List<Collider2D> s_All = new List<Collider2D>();
		public bool isTrigger;

		public Collider2D() { s_All.Add(this); }

		internal virtual Vector2 HalfSize { get { return Vector2.zero; } }
		internal Vector2 Center { get { return transform.position; } }
		/// <summary>
		/// The extents ignore the transform's rotation, so a rotated box stays axis-aligned here,
		/// while Unity's BoxCollider2D turns with its transform.
		/// </summary>
		internal Vector2 Half
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Vector2(HalfSize.x * Mathf.Abs(s.x), HalfSize.y * Mathf.Abs(s.y));
			}
		}
		internal bool Contains(Vector2 p)
		{
			Vector2 c = Center, h = Half;
			return Mathf.Abs(p.x - c.x) <= h.x && Mathf.Abs(p.y - c.y) <= h.y;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1f, 1f);
		internal override Vector2 HalfSize { get { return size * 0.5f; } }
	}

	public class Collision2D
	{
		public Collider2D collider;
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
	}

	public static class Physics2D
	{
		static readonly HashSet<long> s_Touching = new HashSet<long>();

		public static RaycastHit2D GetRayIntersection(Ray ray, float distance)
		{
			RaycastHit2D best = new RaycastHit2D();
			float bestT = float.PositiveInfinity;
			foreach (Collider2D c in Active())
			{
				if (ray.direction.z == 0f) continue;
				float t = (c.transform.position.z - ray.origin.z) / ray.direction.z;
				if (t < 0f || t > distance || t >= bestT) continue;
				Vector3 p = ray.origin + ray.direction * t;
				if (!c.Contains(p)) continue;
				bestT = t;
				best = new RaycastHit2D { collider = c };
			}
			return best;
		}

		static List<Collider2D> Active()
		{
			Collider2D.s_All.RemoveAll(c => c.m_Destroyed);
			return Collider2D.s_All.FindAll(c => c.isActiveAndEnabled);
		}

		/// <summary>
		/// Pairs touch and get messages with no Rigidbody2D present, whereas Unity sends these
		/// messages only when one of the pair has a Rigidbody2D.
		/// </summary>
		internal static void Simulate()
		{
			List<Collider2D> list = Active();
			var center = new Vector2[list.Count];
			var half = new Vector2[list.Count];
			for (int i = 0; i < list.Count; i++)
			{
				center[i] = list[i].Center;
				half[i] = list[i].Half;
			}
			var now = new HashSet<long>();
			var began = new List<KeyValuePair<Collider2D, Collider2D>>();
			for (int i = 0; i < list.Count; i++)
			{
				for (int j = i + 1; j < list.Count; j++)
				{
					if (Mathf.Abs(center[i].x - center[j].x) >= half[i].x + half[j].x || Mathf.Abs(center[i].y - center[j].y) >= half[i].y + half[j].y) continue;
					long key = Key(list[i], list[j]);
					now.Add(key);
					if (!s_Touching.Contains(key)) began.Add(new KeyValuePair<Collider2D, Collider2D>(list[i], list[j]));
				}
			}
			s_Touching.Clear();
			s_Touching.UnionWith(now);
			foreach (var pair in began)
			{
				Collider2D a = pair.Key, b = pair.Value;
				if (a.isTrigger || b.isTrigger)
				{
					if (a.isActiveAndEnabled && b.isActiveAndEnabled) a.gameObject.SendMessage("OnTriggerEnter2D", b, SendMessageOptions.DontRequireReceiver);
					if (a.isActiveAndEnabled && b.isActiveAndEnabled) b.gameObject.SendMessage("OnTriggerEnter2D", a, SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					if (a.isActiveAndEnabled && b.isActiveAndEnabled) a.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = b }, SendMessageOptions.DontRequireReceiver);
					if (a.isActiveAndEnabled && b.isActiveAndEnabled) b.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = a }, SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		static long Key(Collider2D a, Collider2D b)
		{
			int x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
		}

		internal static void Restart() { s_Touching.Clear(); }
	}
}

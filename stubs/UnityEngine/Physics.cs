// Stands in for UnityEngine.Physics, Physics2D and LayerMask: ray, sphere and overlap queries over the colliders of active objects, rigidbody steps, trigger and collision messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] names = MakeNames();

		static string[] MakeNames()
		{
			var n = new string[32];
			n[0] = "Default"; n[1] = "TransparentFX"; n[2] = "Ignore Raycast"; n[4] = "Water"; n[5] = "UI";
			n[8] = "Gui"; n[10] = "Bounce"; n[11] = "Obstacles"; n[12] = "Statues"; n[13] = "Sky"; n[14] = "BBHead"; n[15] = "RagdollBBHead";
			return n;
		}

		int mask;

		public static implicit operator int(LayerMask m) => m.mask;
		public static implicit operator LayerMask(int v) => new LayerMask { mask = v };

		public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
	}

	public struct RaycastHit
	{
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public Vector3 relativeVelocity { get; internal set; }
		public ContactPoint[] contacts { get; internal set; }
		public GameObject gameObject => collider.gameObject;
	}

	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	public static partial class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public const int AllLayers = ~0;

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
		static Dictionary<(int, int), Contact> contacts = new Dictionary<(int, int), Contact>();
		static readonly bool hooked = Hook();

		class Contact { public Collider a, b; public bool trigger; }

		static bool Hook()
		{
			Engine.OnReset += () => { ignored.Clear(); contacts.Clear(); gravity = new Vector3(0f, -9.81f, 0f); };
			return true;
		}

		static (int, int) Key(Collider a, Collider b)
		{
			int x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? (x, y) : (y, x);
		}

		internal static IEnumerable<T> Live<T>() where T : Component => Object.FindObjectsOfType(typeof(T)).Cast<T>();

		static IEnumerable<Collider> Colliders(int layerMask) =>
			Live<Collider>().Where(c => c.enabled && c.HasShape && (layerMask & (1 << c.gameObject.layer)) != 0);

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			if (ignore) ignored.Add(Key(collider1, collider2));
			else ignored.Remove(Key(collider1, collider2));
		}

		// A ray (grow 0) or a sphere of radius grow swept along dir against one collider, by sphere tracing.
		internal static bool Cast(Collider c, Vector3 origin, Vector3 dir, float grow, float maxDistance, bool startHits, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			if (dir.sqrMagnitude < 1e-12f) return false;
			var b = c.bounds;
			b.Expand(grow * 2f + 0.002f);
			if (!Slab(b, origin, dir, out float enter, out float exit) || enter > maxDistance) return false;
			if (c.Distance(origin, grow) <= 0f)
			{
				if (!startHits) return false;
				hit = new RaycastHit { collider = c, point = Vector3.zero, normal = -dir, distance = 0f };
				return true;
			}
			float t = Mathf.Max(0f, enter), end = Mathf.Min(maxDistance, exit);
			for (int i = 0; i < 200 && t <= end; i++)
			{
				var p = origin + dir * t;
				float d = c.Distance(p, grow);
				if (d < 1e-4f)
				{
					var n = c.Normal(p, grow);
					hit = new RaycastHit { collider = c, point = p - n * grow, normal = n, distance = t };
					return true;
				}
				t += d;
			}
			return false;
		}

		static bool Slab(Bounds b, Vector3 o, Vector3 d, out float enter, out float exit)
		{
			enter = float.NegativeInfinity; exit = float.PositiveInfinity;
			var min = b.min; var max = b.max;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < min[i] || o[i] > max[i]) return false;
					continue;
				}
				float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
				if (t1 > t2) { var tmp = t1; t1 = t2; t2 = tmp; }
				enter = Mathf.Max(enter, t1); exit = Mathf.Min(exit, t2);
			}
			return enter <= exit && exit >= 0f;
		}

		static RaycastHit[] CastAll(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, bool startHits)
		{
			var dir = direction.normalized;
			var hits = new List<RaycastHit>();
			foreach (var c in Colliders(layerMask))
				if (Cast(c, origin, dir, radius, maxDistance, startHits, out var h)) hits.Add(h);
			return hits.OrderBy(h => h.distance).ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var all = CastAll(ray.origin, ray.direction, 0f, maxDistance, layerMask, false);
			hitInfo = all.Length > 0 ? all[0] : default(RaycastHit);
			return all.Length > 0;
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
			=> CastAll(ray.origin, ray.direction, 0f, maxDistance, layerMask, false);

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
			=> CastAll(origin, direction, 0f, maxDistance, layerMask, false);

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var all = CastAll(origin, direction, radius, maxDistance, layerMask, false);
			hitInfo = all.Length > 0 ? all[0] : default(RaycastHit);
			return all.Length > 0;
		}

		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
			=> CastAll(origin, direction, radius, maxDistance, layerMask, true);

		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
			=> CastAll(ray.origin, ray.direction, radius, maxDistance, layerMask, true);

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
			=> Colliders(layerMask).Where(c => c.Distance(position, radius) <= 0f).ToArray();

		// Closest points of two colliders' cores by alternating projection (both are convex).
		static float Separation(Collider a, Collider b, out Vector3 pa, out Vector3 pb)
		{
			pa = a.CoreClosest(b.bounds.center);
			pb = b.CoreClosest(pa);
			for (int i = 0; i < 24; i++)
			{
				var next = a.CoreClosest(pb);
				bool done = (next - pa).sqrMagnitude < 1e-10f;
				pa = next;
				pb = b.CoreClosest(pa);
				if (done) break;
			}
			return (pa - pb).magnitude - a.Radius - b.Radius;
		}

		static partial void Simulate(float dt)
		{
			foreach (var rb in Live<Rigidbody>().ToList()) rb.Step(dt);

			var cols = Live<Collider>().Where(c => c.enabled && c.HasShape).ToList();
			var bodies = cols.Select(c => c.attachedRigidbody).ToList();
			var bounds = cols.Select(c => c.bounds).ToList();
			var now = new Dictionary<(int, int), Contact>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = 0; j < cols.Count; j++)
				{
					Rigidbody ra = bodies[i], rb = bodies[j];
					if (ra == null || (rb != null && j <= i) || ra == rb) continue;
					var a = cols[i]; var b = cols[j];
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && !(ra != null && !ra.isKinematic) && !(rb != null && !rb.isKinematic)) continue;
					var key = Key(a, b);
					if (ignored.Contains(key) || !bounds[i].Intersects(bounds[j])) continue;
					float sep = Separation(a, b, out var pa, out var pb);
					if (sep > 0.01f) continue;
					now[key] = new Contact { a = a, b = b, trigger = trigger };
					bool da = ra != null && !ra.isKinematic, db = rb != null && !rb.isKinematic;
					// Only a dynamic body against a static or kinematic collider is pushed apart
					// here, and only along the line between the closest points, with no bounce or
					// friction; two dynamic bodies that touch get their messages but are never
					// separated, unlike Unity, which resolves contacts between dynamic bodies too.
					if (!trigger && da != db) PushOut(da ? ra : rb, da ? pa - pb : pb - pa, sep);
				}

			var before = contacts;
			contacts = now;
			foreach (var kv in now)
			{
				bool stay = before.TryGetValue(kv.Key, out var old) && old.trigger == kv.Value.trigger;
				Send(kv.Value, stay ? "Stay" : "Enter");
			}
			foreach (var kv in before)
			{
				var c = kv.Value;
				if (now.TryGetValue(kv.Key, out var n) && n.trigger == c.trigger) continue;
				if (c.a != null && c.b != null && c.a.Live && c.b.Live) Send(c, "Exit");
			}
		}

		// A dynamic body is moved out of a static or kinematic collider and loses its velocity into it.
		static void PushOut(Rigidbody body, Vector3 outward, float sep)
		{
			if (sep >= 0f || outward.sqrMagnitude < 1e-10f) return;
			var n = outward.normalized;
			body.transform.position -= n * sep;
			float vn = Vector3.Dot(body.velocity, n);
			if (vn < 0f) body.velocity -= n * vn;
		}

		static void Send(Contact c, string phase)
		{
			if (c.a == null || c.b == null) return;
			if (c.trigger)
			{
				Deliver(c.a, "OnTrigger" + phase, c.b);
				if (c.a != null && c.b != null) Deliver(c.b, "OnTrigger" + phase, c.a);
				return;
			}
			Deliver(c.a, "OnCollision" + phase, MakeCollision(c.a, c.b));
			if (c.a != null && c.b != null) Deliver(c.b, "OnCollision" + phase, MakeCollision(c.b, c.a));
		}

		static Collision MakeCollision(Collider self, Collider other)
		{
			Separation(self, other, out var ps, out var po);
			var n = ps - po;
			n = n.sqrMagnitude > 1e-10f ? n.normalized : (self.bounds.center - other.bounds.center).normalized;
			Rigidbody rs = self.attachedRigidbody, ro = other.attachedRigidbody;
			var vs = rs != null ? rs.velocity : Vector3.zero;
			var vo = ro != null ? ro.velocity : Vector3.zero;
			// The Collision carries a single contact point built from the closest points of the
			// two cores, unlike Unity, which can report several contacts per collision.
			return new Collision
			{
				collider = other,
				relativeVelocity = vo - vs,
				contacts = new[] { new ContactPoint { point = po + n * other.Radius, normal = n } },
			};
		}

		static void Deliver(Collider c, string message, object arg)
		{
			var go = c.gameObject;
			var rb = c.attachedRigidbody;
			go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			if (rb != null && rb.gameObject != go && rb.gameObject != null)
				rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; set; }
		public float distance { get; set; }
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		/// <summary>
		/// Each collider is tested by its axis-aligned bounds box, not its shape, so a ray can hit
		/// the empty corners around a circle or a rotated box, unlike Unity's Physics2D, which
		/// tests the real shape; a hit carries only a collider and a distance.
		/// </summary>
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var dir = direction.normalized;
			var hits = new List<RaycastHit2D>();
			foreach (var c in Physics.Live<Collider2D>())
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				var b = c.bounds;
				float enter = 0f, exit = distance;
				bool hit = true;
				for (int i = 0; i < 2 && hit; i++)
				{
					float o = origin[i], d = dir[i], lo = b.min[i], hi = b.max[i];
					if (Mathf.Abs(d) < 1e-9f) { hit = o >= lo && o <= hi; continue; }
					float t1 = (lo - o) / d, t2 = (hi - o) / d;
					if (t1 > t2) { var tmp = t1; t1 = t2; t2 = tmp; }
					enter = Mathf.Max(enter, t1); exit = Mathf.Min(exit, t2);
					hit = enter <= exit;
				}
				if (hit) hits.Add(new RaycastHit2D { collider = c, distance = enter });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
	}
}

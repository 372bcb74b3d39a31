// Stands in for UnityEngine's colliders: sphere, box, capsule and mesh (by its bounds) as convex shapes the physics part queries.
using System;

namespace UnityEngine
{
	public abstract class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

		internal bool Live => enabled && gameObject != null && gameObject.activeInHierarchy;

		// The shape is a convex core (point, segment or box) grown by a radius.
		internal abstract bool HasShape { get; }
		internal abstract float Radius { get; }
		internal abstract Vector3 CoreClosest(Vector3 p);
		internal abstract Bounds CoreBounds();
		internal virtual Vector3 BoxNormal(Vector3 p) => Vector3.up;

		public Bounds bounds
		{
			get
			{
				if (!HasShape) return new Bounds(transform.position, Vector3.zero);
				var b = CoreBounds();
				b.Expand(Radius * 2f);
				return b;
			}
		}

		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			var b = bounds;
			return Vector3.Min(Vector3.Max(position, b.min), b.max);
		}

		internal float Distance(Vector3 p, float grow) => (p - CoreClosest(p)).magnitude - Radius - grow;

		internal Vector3 Normal(Vector3 p, float grow)
		{
			var d = p - CoreClosest(p);
			if (Radius + grow > 1e-4f && d.sqrMagnitude > 1e-10f) return d.normalized;
			return BoxNormal(p);
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			if (!Live || !HasShape) return false;
			return Physics.Cast(this, ray.origin, ray.direction.normalized, 0f, maxDistance, false, out hitInfo);
		}

		void Box(Vector3 center, Vector3 size, out Vector3 c, out Vector3[] axes, out Vector3 half)
		{
			c = transform.TransformPoint(center);
			var r = transform.rotation;
			var s = transform.lossyScale;
			axes = new[] { r * Vector3.right, r * Vector3.up, r * Vector3.forward };
			half = new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f;
		}

		internal Vector3 BoxClosest(Vector3 center, Vector3 size, Vector3 p)
		{
			Box(center, size, out var c, out var axes, out var half);
			var d = p - c;
			var q = c;
			for (int i = 0; i < 3; i++) q += axes[i] * Mathf.Clamp(Vector3.Dot(d, axes[i]), -half[i], half[i]);
			return q;
		}

		internal Vector3 BoxFaceNormal(Vector3 center, Vector3 size, Vector3 p)
		{
			Box(center, size, out var c, out var axes, out var half);
			var d = p - c;
			int best = 0;
			float bestRatio = -1f, sign = 1f;
			for (int i = 0; i < 3; i++)
			{
				float v = Vector3.Dot(d, axes[i]);
				float ratio = half[i] > 1e-6f ? Mathf.Abs(v) / half[i] : float.MaxValue;
				if (ratio > bestRatio) { bestRatio = ratio; best = i; sign = v < 0 ? -1f : 1f; }
			}
			return axes[best] * sign;
		}

		internal Bounds BoxBounds(Vector3 center, Vector3 size)
		{
			Box(center, size, out var c, out var axes, out var half);
			var e = Vector3.zero;
			for (int i = 0; i < 3; i++)
				e += new Vector3(Mathf.Abs(axes[i].x), Mathf.Abs(axes[i].y), Mathf.Abs(axes[i].z)) * half[i];
			return new Bounds(c, e * 2f);
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal override bool HasShape => true;
		internal override float Radius
		{
			get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); }
		}
		internal override Vector3 CoreClosest(Vector3 p) => transform.TransformPoint(center);
		internal override Bounds CoreBounds() => new Bounds(transform.TransformPoint(center), Vector3.zero);
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;

		internal override bool HasShape => true;

		internal override float Radius
		{
			get
			{
				var s = transform.lossyScale;
				float a = Mathf.Abs(s[(direction + 1) % 3]), b = Mathf.Abs(s[(direction + 2) % 3]);
				return radius * Mathf.Max(a, b);
			}
		}

		internal void Segment(out Vector3 a, out Vector3 b)
		{
			var axis = Vector3.zero;
			axis[direction] = 1f;
			float half = Mathf.Max(0f, height * Mathf.Abs(transform.lossyScale[direction]) * 0.5f - Radius);
			var c = transform.TransformPoint(center);
			var d = transform.rotation * axis * half;
			a = c - d;
			b = c + d;
		}

		internal override Vector3 CoreClosest(Vector3 p)
		{
			Segment(out var a, out var b);
			var ab = b - a;
			float len = ab.sqrMagnitude;
			if (len < 1e-10f) return a;
			return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
		}

		internal override Bounds CoreBounds()
		{
			Segment(out var a, out var b);
			var bo = new Bounds(a, Vector3.zero);
			bo.Encapsulate(b);
			return bo;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override bool HasShape => true;
		internal override float Radius => 0f;
		internal override Vector3 CoreClosest(Vector3 p) => BoxClosest(center, size, p);
		internal override Vector3 BoxNormal(Vector3 p) => BoxFaceNormal(center, size, p);
		internal override Bounds CoreBounds() => BoxBounds(center, size);
	}

	public class MeshCollider : Collider
	{
		public bool convex { get; set; }
		public Mesh sharedMesh { get; set; }

		internal override bool HasShape => sharedMesh != null;
		internal override float Radius => 0f;
		internal override Vector3 CoreClosest(Vector3 p) => BoxClosest(sharedMesh.bounds.center, sharedMesh.bounds.size, p);
		internal override Vector3 BoxNormal(Vector3 p) => BoxFaceNormal(sharedMesh.bounds.center, sharedMesh.bounds.size, p);
		internal override Bounds CoreBounds() => BoxBounds(sharedMesh.bounds.center, sharedMesh.bounds.size);
	}

	public abstract class Collider2D : Component
	{
		public bool enabled { get; set; } = true;
		public abstract Bounds bounds { get; }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		public Vector2 offset { get; set; }

		public override Bounds bounds
		{
			get
			{
				var b = new Bounds(transform.TransformPoint(offset), Vector3.zero);
				for (int i = 0; i < 4; i++)
					b.Encapsulate(transform.TransformPoint(new Vector3(offset.x + size.x * ((i & 1) - 0.5f), offset.y + size.y * ((i >> 1) - 0.5f), 0f)));
				return b;
			}
		}
	}
}

// Stand-in for UnityEngine.Collider, BoxCollider, SphereCollider, CapsuleCollider and MeshCollider (engine physics shapes): a sphere, or a box in the transform's space (capsules and meshes as their bounds), used by the Physics queries and trigger/collision messages.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Collider : Component {
		// Every collider created (AddComponent, Instantiate); destroyed ones are dropped by Physics.
		internal static readonly List<Collider> all = new List<Collider>();

		bool on = true;

		public Collider() { all.Add(this); }

		public bool enabled { get { return on; } set { on = value; } }
		public bool isTrigger { get; set; }

		internal bool Live => !destroyed && owner != null && on && owner.activeInHierarchy;
		internal Rigidbody attachedRigidbody => owner?.GetComponentInParent<Rigidbody>();

		internal virtual bool IsSphere => false;
		internal virtual Vector3 SphereCenter => transform.position;
		internal virtual float SphereRadius => 0f;

		// The box of non-sphere shapes, in the transform's local space.
		internal virtual void LocalBox(out Vector3 center, out Vector3 size) {
			center = Vector3.zero;
			size = Vector3.one;
		}

		// World axis-aligned bounds (of the rotated box for box shapes).
		public Bounds bounds {
			get {
				if (IsSphere) {
					float d = SphereRadius * 2f;
					return new Bounds(SphereCenter, new Vector3(d, d, d));
				}
				LocalBox(out Vector3 c, out Vector3 size);
				Transform t = transform;
				Quaternion r = t.rotation;
				Vector3 h = Vector3.Scale(size * 0.5f, t.lossyScale);
				Vector3 ax = Abs(r * new Vector3(h.x, 0f, 0f)), ay = Abs(r * new Vector3(0f, h.y, 0f)), az = Abs(r * new Vector3(0f, 0f, h.z));
				return new Bounds(t.TransformPoint(c), (ax + ay + az) * 2f);
			}
		}

		static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }

		// The point of the shape nearest to position; position itself when it is inside.
		public Vector3 ClosestPoint(Vector3 position) {
			if (IsSphere) {
				Vector3 d = position - SphereCenter;
				float r = SphereRadius;
				return d.sqrMagnitude <= r * r ? position : SphereCenter + d.normalized * r;
			}
			LocalBox(out Vector3 c, out Vector3 size);
			Vector3 p = transform.InverseTransformPoint(position), h = size * 0.5f;
			p = new Vector3(Mathf.Clamp(p.x, c.x - h.x, c.x + h.x), Mathf.Clamp(p.y, c.y - h.y, c.y + h.y), Mathf.Clamp(p.z, c.z - h.z, c.z + h.z));
			return transform.TransformPoint(p);
		}

		public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }

		internal bool Overlaps(Vector3 point, float radius) {
			return (ClosestPoint(point) - point).sqrMagnitude <= radius * radius;
		}

		// Sweeps a sphere of the given radius (0: a ray) from origin along the unit direction dir; a hit at distance >= 0 that does not start inside the shape.
		internal bool Sweep(Vector3 origin, Vector3 dir, float radius, out float distance, out Vector3 point, out Vector3 normal) {
			distance = 0f;
			point = normal = Vector3.zero;
			if (IsSphere) {
				Vector3 c = SphereCenter, oc = origin - c;
				float rr = SphereRadius + radius, b = Vector3.Dot(oc, dir), cc = oc.sqrMagnitude - rr * rr;
				float disc = b * b - cc;
				if (cc <= 0f || disc < 0f) return false;
				distance = -b - Mathf.Sqrt(disc);
				if (distance < 0f) return false;
				normal = (origin + dir * distance - c).normalized;
				point = c + normal * SphereRadius;
				return true;
			}
			LocalBox(out Vector3 bc, out Vector3 size);
			Transform t = transform;
			Vector3 scale = t.lossyScale;
			Vector3 lo = t.InverseTransformPoint(origin), ld = t.InverseTransformPoint(origin + dir) - lo;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1;
			for (int i = 0; i < 3; i++) {
				float h = size[i] * 0.5f + radius / Math.Max(Math.Abs(scale[i]), 1e-6f);
				float min = bc[i] - h, max = bc[i] + h;
				if (Math.Abs(ld[i]) < 1e-9f) {
					if (lo[i] < min || lo[i] > max) return false;
					continue;
				}
				float t1 = (min - lo[i]) / ld[i], t2 = (max - lo[i]) / ld[i];
				if (t1 > t2) (t1, t2) = (t2, t1);
				if (t1 > tmin) { tmin = t1; axis = i; }
				if (t2 < tmax) tmax = t2;
				if (tmax < tmin) return false;
			}
			if (axis < 0 || tmin < 0f) return false;
			distance = tmin;
			Vector3 n = Vector3.zero;
			n[axis] = (ld[axis] > 0f ? -1f : 1f) / (scale[axis] == 0f ? 1f : scale[axis]);
			normal = (t.rotation * n).normalized;
			Vector3 at = origin + dir * distance;
			point = radius > 0f ? ClosestPoint(at) : at;
			return true;
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = size; }
	}

	public class SphereCollider : Collider {
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal override bool IsSphere => true;
		internal override Vector3 SphereCenter => transform.TransformPoint(center);
		internal override float SphereRadius {
			get {
				Vector3 s = transform.lossyScale;
				return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			}
		}
	}

	public class CapsuleCollider : Collider {
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		// Axis of the height: 0 = x, 1 = y, 2 = z.
		public int direction { get; set; } = 1;

		internal override void LocalBox(out Vector3 c, out Vector3 s) {
			c = center;
			float d = radius * 2f;
			s = new Vector3(d, d, d);
			s[Mathf.Clamp(direction, 0, 2)] = Math.Max(height, d);
		}
	}

	public class MeshCollider : Collider {
		public Mesh sharedMesh { get; set; }

		// The mesh's bounds; a unit box while it has no mesh.
		internal override void LocalBox(out Vector3 c, out Vector3 s) {
			if (sharedMesh == null) {
				base.LocalBox(out c, out s);
				return;
			}
			Bounds b = sharedMesh.bounds;
			c = b.center;
			s = b.size;
		}
	}
}

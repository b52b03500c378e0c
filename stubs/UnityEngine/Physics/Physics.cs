// Stand-in for UnityEngine.Physics, RaycastHit, Collision, ContactPoint and QueryTriggerInteraction (engine physics queries and contact messages): rays and sphere casts test the collider shapes; the fixed step moves bodies and sends OnTrigger*/OnCollision* Enter/Stay/Exit to overlapping colliders. No forces but gravity (Rigidbody); the only collision response keeps moving bodies out of the static world.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

	public struct RaycastHit {
		internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance) {
			this.collider = collider;
			this.point = point;
			this.normal = normal;
			this.distance = distance;
		}

		public Collider collider { get; }
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
	}

	public struct ContactPoint {
		internal ContactPoint(Vector3 point, Vector3 normal) {
			this.point = point;
			this.normal = normal;
		}

		public Vector3 point { get; }
		// Points away from the other collider, towards the receiver.
		public Vector3 normal { get; }
	}

	// What a collider receives about the other one; the rigidbody's object stands for the other when it has one.
	public class Collision {
		internal Collision(Collider self, Collider other, bool touching) {
			collider = other;
			rigidbody = other.attachedRigidbody;
			Rigidbody own = self.attachedRigidbody;
			relativeVelocity = (own ? own.velocity : Vector3.zero) - (rigidbody ? rigidbody.velocity : Vector3.zero);
			contacts = touching ? new[] { Physics.Contact(self.bounds, other.bounds) } : new ContactPoint[0];
		}

		public Collider collider { get; }
		public Rigidbody rigidbody { get; }
		public GameObject gameObject => rigidbody ? rigidbody.gameObject : collider.gameObject;
		public Transform transform => rigidbody ? rigidbody.transform : collider.transform;
		public Vector3 relativeVelocity { get; }
		public ContactPoint[] contacts { get; }
		public int contactCount => contacts.Length;
	}

	public static class Physics {
		// Every layer but "Ignore Raycast".
		const int DefaultRaycastLayers = ~(1 << 2);

		// Overlapping pairs of the last step, by instance ids (lower first), and whether each was a trigger contact.
		static Dictionary<(int, int), (Collider a, Collider b, bool trigger)> contacts = new Dictionary<(int, int), (Collider a, Collider b, bool trigger)>();

		// The project's layer collision matrix (set by the host, as the project settings hold it): for each layer, the layers its colliders never touch.
		static readonly int[] ignoredLayers = new int[32];

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) {
			if (ignore) { ignoredLayers[layer1] |= 1 << layer2; ignoredLayers[layer2] |= 1 << layer1; }
			else { ignoredLayers[layer1] &= ~(1 << layer2); ignoredLayers[layer2] &= ~(1 << layer1); }
		}

		internal static bool GetIgnoreLayerCollision(int layer1, int layer2) => (ignoredLayers[layer1] & (1 << layer2)) != 0;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) {
			return Raycast(ray.origin, ray.direction, out hitInfo);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) {
			return Raycast(origin, direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) {
			return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			return Raycast(origin, direction, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) {
			return Nearest(Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, false), out hitInfo);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) {
			return Raycast(origin, direction, out RaycastHit _, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) {
			return Cast(origin, direction, 0f, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal, false).ToArray();
		}

		public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask) {
			return Fill(Cast(origin, direction, 0f, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal, false), results);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) {
			return Linecast(start, end, out hitInfo, DefaultRaycastLayers);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) {
			Vector3 d = end - start;
			return Raycast(start, d, out hitInfo, d.magnitude, layerMask, QueryTriggerInteraction.UseGlobal);
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask) {
			return Linecast(start, end, out RaycastHit _, layerMask);
		}

		// A single sphere cast skips colliders the sphere already overlaps at its start.
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance) {
			return Nearest(Cast(origin, direction, radius, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal, false), out hitInfo);
		}

		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance) {
			return SphereCastAll(origin, radius, direction, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
		}

		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask) {
			return SphereCastAll(origin, radius, direction, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
		}

		// Colliders overlapping the sphere at its start are hit at distance 0, point zero, normal against the direction.
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) {
			return Cast(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction, true).ToArray();
		}

		public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance) {
			return Fill(Cast(origin, direction, radius, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal, true), results);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) {
			return Overlap(position, radius, layerMask).ToArray();
		}

		public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results) {
			List<Collider> found = Overlap(position, radius, DefaultRaycastLayers);
			int n = Math.Min(found.Count, results.Length);
			found.CopyTo(0, results, 0, n);
			return n;
		}

		static List<Collider> Overlap(Vector3 position, float radius, int layerMask) {
			var found = new List<Collider>();
			foreach (Collider c in Query(layerMask, QueryTriggerInteraction.UseGlobal)) {
				if (c.Overlaps(position, radius)) found.Add(c);
			}
			return found;
		}

		// Enabled colliders of active objects on the mask's layers; triggers unless ignored.
		static List<Collider> Query(int layerMask, QueryTriggerInteraction q) {
			var list = new List<Collider>();
			foreach (Collider c in Collider.all) {
				if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (c.isTrigger && q == QueryTriggerInteraction.Ignore) continue;
				list.Add(c);
			}
			return list;
		}

		static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction q, bool initialOverlaps) {
			var hits = new List<RaycastHit>();
			float len = direction.magnitude;
			Vector3 dir = len > 0f ? direction / len : Vector3.zero;
			foreach (Collider c in Query(layerMask, q)) {
				if (c.Overlaps(origin, radius)) {
					if (initialOverlaps) hits.Add(new RaycastHit(c, Vector3.zero, -dir, 0f));
					continue;
				}
				if (len > 0f && c.Sweep(origin, dir, radius, out float d, out Vector3 p, out Vector3 n) && d <= maxDistance) hits.Add(new RaycastHit(c, p, n, d));
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		static bool Nearest(List<RaycastHit> hits, out RaycastHit hitInfo) {
			hitInfo = hits.Count > 0 ? hits[0] : default;
			return hits.Count > 0;
		}

		static int Fill(List<RaycastHit> hits, RaycastHit[] results) {
			int n = Math.Min(hits.Count, results.Length);
			hits.CopyTo(0, results, 0, n);
			return n;
		}

		// One contact for a pair: the middle of the overlap of the bounds, the normal along the axis of least overlap, towards a.
		internal static ContactPoint Contact(Bounds a, Bounds b) {
			Vector3 min = Vector3.Max(a.min, b.min), max = Vector3.Min(a.max, b.max), depth = max - min;
			int axis = depth.x <= depth.y && depth.x <= depth.z ? 0 : depth.y <= depth.z ? 1 : 2;
			Vector3 n = Vector3.zero;
			n[axis] = a.center[axis] >= b.center[axis] ? 1f : -1f;
			return new ContactPoint((min + max) * 0.5f, n);
		}

		// One fixed step: bodies move, then contact messages for the pairs that began, go on and ended.
		internal static void Simulate(float dt) {
			Rigidbody.all.RemoveAll(b => b.destroyed);
			var pushed = new List<(Collider, Collider)>();
			foreach (Rigidbody b in Rigidbody.all.ToArray()) {
				if (!b.destroyed && b.gameObject.activeInHierarchy) {
					b.Step(dt);
					Depenetrate(b, pushed);
				}
			}

			Collider.all.RemoveAll(c => c.destroyed);
			// Colliders with a body come first; a pair needs at least one of them.
			var shapes = new List<(Collider c, Rigidbody rb, Bounds b)>();
			int moving = 0;
			foreach (Collider c in Collider.all) {
				if (!c.Live) continue;
				Rigidbody rb = c.attachedRigidbody;
				if (rb) shapes.Insert(moving++, (c, rb, c.bounds));
				else shapes.Add((c, null, c.bounds));
			}
			var now = new Dictionary<(int, int), (Collider a, Collider b, bool trigger)>();
			for (int i = 0; i < moving; i++) {
				var a = shapes[i];
				for (int j = i + 1; j < shapes.Count; j++) {
					var b = shapes[j];
					if (b.rb == a.rb) continue;
					if (GetIgnoreLayerCollision(a.c.gameObject.layer, b.c.gameObject.layer)) continue;
					bool trigger = a.c.isTrigger || b.c.isTrigger;
					// Solid contacts need a body that is not kinematic.
					if (!trigger && a.rb.isKinematic && (!b.rb || b.rb.isKinematic)) continue;
					if (!a.b.Intersects(b.b) || !Touching(a.c, b.c)) continue;
					int ia = a.c.instanceID, ib = b.c.instanceID;
					now[ia < ib ? (ia, ib) : (ib, ia)] = (a.c, b.c, trigger);
				}
			}

			// A body pushed out of the world this step touched it.
			foreach (var (own, w) in pushed) {
				int ia = own.instanceID, ib = w.instanceID;
				if (own.Live && w.Live) now[ia < ib ? (ia, ib) : (ib, ia)] = (own, w, false);
			}
			var before = contacts;
			contacts = now;
			foreach (var kv in before) {
				if (!now.TryGetValue(kv.Key, out var p) || p.trigger != kv.Value.trigger) Send(kv.Value.a, kv.Value.b, kv.Value.trigger, "Exit");
			}
			foreach (var kv in now) {
				bool stays = before.TryGetValue(kv.Key, out var p) && p.trigger == kv.Value.trigger;
				Send(kv.Value.a, kv.Value.b, kv.Value.trigger, stays ? "Stay" : "Enter");
			}
		}

		// A moving body's solid colliders are pushed out of solid colliders without a body (floors, walls) along the
		// axis of least overlap, as bounds; its velocity into them stops, and the pair counts as a contact.
		static void Depenetrate(Rigidbody body, List<(Collider, Collider)> pushed) {
			if (body.isKinematic) return;
			foreach (Collider own in body.GetComponentsInChildren<Collider>()) {
				if (!own.Live || own.isTrigger || own.attachedRigidbody != body) continue;
				foreach (Collider w in Collider.all.ToArray()) {
					if (!w.Live || w.isTrigger || w.attachedRigidbody || GetIgnoreLayerCollision(own.gameObject.layer, w.gameObject.layer)) continue;
					Bounds a = own.bounds, b = w.bounds;
					if (!a.Intersects(b)) continue;
					Vector3 depth = Vector3.Min(a.max, b.max) - Vector3.Max(a.min, b.min);
					int axis = depth.x <= depth.y && depth.x <= depth.z ? 0 : depth.y <= depth.z ? 1 : 2;
					if (depth[axis] <= 1e-5f) continue;
					pushed.Add((own, w));
					float dir = a.center[axis] >= b.center[axis] ? 1f : -1f;
					Vector3 push = Vector3.zero;
					push[axis] = depth[axis] * dir;
					body.transform.position += push;
					Vector3 v = body.velocity;
					if (v[axis] * dir < 0f) {
						v[axis] = 0f;
						body.velocity = v;
					}
				}
			}
		}

		// Bounds already overlap; spheres are tested exactly.
		static bool Touching(Collider a, Collider b) {
			if (a.IsSphere) return b.Overlaps(a.SphereCenter, a.SphereRadius);
			if (b.IsSphere) return a.Overlaps(b.SphereCenter, b.SphereRadius);
			return true;
		}

		static void Send(Collider a, Collider b, bool trigger, string phase) {
			Deliver(a, b, trigger, phase);
			Deliver(b, a, trigger, phase);
		}

		// To the collider's object and to its body's object when that is another one; inactive or destroyed receivers get nothing.
		static void Deliver(Collider self, Collider other, bool trigger, string phase) {
			if (self.destroyed || self.gameObject == null || !self.gameObject.activeInHierarchy) return;
			string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
			object arg = trigger ? other : new Collision(self, other, phase != "Exit");
			GameObject go = self.gameObject;
			Rigidbody rb = self.attachedRigidbody;
			go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			if (rb && rb.gameObject != go && rb.gameObject.activeInHierarchy) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}

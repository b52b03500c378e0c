// Stand-in for UnityEngine.Bounds (engine math): a real axis-aligned box with the engine's queries.
namespace UnityEngine {
	public struct Bounds {
		Vector3 mid;
		Vector3 half;

		public Bounds(Vector3 center, Vector3 size) { mid = center; half = size * 0.5f; }

		public Vector3 center { get { return mid; } set { mid = value; } }
		public Vector3 size { get { return half * 2f; } set { half = value * 0.5f; } }
		public Vector3 min => mid - half;
		public Vector3 max => mid + half;

		public void SetMinMax(Vector3 min, Vector3 max) {
			half = (max - min) * 0.5f;
			mid = min + half;
		}

		public bool Contains(Vector3 point) {
			Vector3 lo = min, hi = max;
			return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
		}

		public bool Intersects(Bounds bounds) {
			Vector3 lo = min, hi = max, olo = bounds.min, ohi = bounds.max;
			return lo.x <= ohi.x && hi.x >= olo.x && lo.y <= ohi.y && hi.y >= olo.y && lo.z <= ohi.z && hi.z >= olo.z;
		}

		// The point in or on the box nearest to the given point.
		public Vector3 ClosestPoint(Vector3 point) {
			Vector3 lo = min, hi = max;
			return new Vector3(Mathf.Clamp(point.x, lo.x, hi.x), Mathf.Clamp(point.y, lo.y, hi.y), Mathf.Clamp(point.z, lo.z, hi.z));
		}

		public override string ToString() => "Center: " + mid + ", Extents: " + half;
	}
}

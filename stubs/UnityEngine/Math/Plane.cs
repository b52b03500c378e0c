// Stand-in for UnityEngine.Plane (engine math): a real plane given by its normal and distance from the origin.
using System;

namespace UnityEngine {
	public struct Plane {
		Vector3 facing;
		float offset;

		public Plane(Vector3 inNormal, float d) { facing = inNormal.normalized; offset = d; }

		public void SetNormalAndPosition(Vector3 inNormal, Vector3 inPoint) {
			facing = inNormal.normalized;
			offset = -Vector3.Dot(facing, inPoint);
		}

		public Vector3 ClosestPointOnPlane(Vector3 point) => point - facing * (Vector3.Dot(facing, point) + offset);

		// True when the ray meets the plane in front of its origin; enter is the distance along the ray
		// (negative when the plane lies behind, 0 when parallel).
		public bool Raycast(Ray ray, out float enter) {
			float vdot = Vector3.Dot(ray.direction, facing);
			float ndot = -Vector3.Dot(ray.origin, facing) - offset;
			if (Math.Abs(vdot) < 1E-06f) {
				enter = 0f;
				return false;
			}
			enter = ndot / vdot;
			return enter > 0f;
		}

		public override string ToString() => "(normal:" + facing + ", distance:" + offset.ToString("F1") + ")";
	}
}

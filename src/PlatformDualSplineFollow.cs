/*
 * Moves a platform along two splines at once, one for each of its ends. Both ends go from the
 * first point to the last in travelTime seconds, then back (or round again when loop is set); the
 * platform sits midway between them and turns to lie along the line from the first end to the
 * second. Each spline is a Catmull-Rom curve through its points, so the ends pass through every
 * point. A SplineMoveLock on the same object holds the platform still while it is locked.
 */
using UnityEngine;

public class PlatformDualSplineFollow : MonoBehaviour {
	public Transform[] splineA;
	public Transform[] splineB;
	public float travelTime = 5f;
	public bool loop;

	SplineMoveLock moveLock;
	float t;
	float direction = 1f;

	void Start() {
		moveLock = GetComponent<SplineMoveLock>();
	}

	void FixedUpdate() {
		if(splineA == null || splineB == null || splineA.Length < 2 || splineB.Length < 2 || travelTime <= 0f) {
			return;
		}
		if(moveLock && moveLock.IsLocked()) {
			return;
		}

		t += direction * Time.fixedDeltaTime / travelTime;
		if(t >= 1f) {
			if(loop) {
				t -= 1f;
			} else {
				t = 1f;
				direction = -1f;
			}
		} else if(t <= 0f) {
			t = 0f;
			direction = 1f;
		}

		Vector3 a = evaluate(splineA, t);
		Vector3 b = evaluate(splineB, t);
		transform.position = (a + b) * 0.5f;
		Vector3 across = b - a;
		if(across.sqrMagnitude > 0.0001f) {
			transform.rotation = Quaternion.LookRotation(across);
		}
	}

	static Vector3 evaluate(Transform[] points, float t) {
		int segments = points.Length - 1;
		float f = Mathf.Clamp(t, 0f, 1f) * segments;
		int i = Mathf.Min((int)f, segments - 1);
		float u = f - i;
		// The end points are repeated beyond the ends of the curve.
		Vector3 p0 = points[Mathf.Max(i - 1, 0)].position;
		Vector3 p1 = points[i].position;
		Vector3 p2 = points[i + 1].position;
		Vector3 p3 = points[Mathf.Min(i + 2, segments)].position;
		return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u * u + (3f * p1 - p0 - 3f * p2 + p3) * u * u * u);
	}
}

/*
 * A platform that carries what stands on it. Each frame it measures how far it has moved and how
 * far it has turned about the vertical axis since the frame before; MovingPlatformRider adds both
 * to the rider that GroundSensor finds standing on it. Whatever moves the platform (animation,
 * physics step or another script) is measured the same way.
 */
using UnityEngine;

public class MovingPlatform : MonoBehaviour {
	Vector3 lastPosition;
	float lastAngle;
	Vector3 delta;
	float deltaAngle;

	void OnEnable() {
		lastPosition = transform.position;
		lastAngle = transform.eulerAngles.y;
		delta = Vector3.zero;
		deltaAngle = 0f;
	}

	void Update() {
		delta = transform.position - lastPosition;
		lastPosition = transform.position;

		// The turn is taken the short way round, so 350 to 10 degrees is +20, not -340.
		float angle = transform.eulerAngles.y;
		deltaAngle = angle - lastAngle;
		if(deltaAngle > 180f) {
			deltaAngle -= 360f;
		} else if(deltaAngle < -180f) {
			deltaAngle += 360f;
		}
		lastAngle = angle;
	}

	public Vector3 GetDelta() {
		return delta;
	}

	public float GetDeltaAngle() {
		return deltaAngle;
	}
}

/*
 * Spins its transform about axis (local space) at speed degrees per second, starting from the
 * rotation it had at Start. Subclasses change speed while it runs.
 */
using UnityEngine;

public class Rotator : MonoBehaviour {
	public float speed = 90f;
	public Vector3 axis = Vector3.up;

	Quaternion startRotation;
	float angle;

	protected virtual void Start() {
		startRotation = transform.localRotation;
	}

	protected virtual void Update() {
		angle = Mathf.Repeat(angle + speed * Time.deltaTime, 360f);
		transform.localRotation = startRotation * Quaternion.AngleAxis(angle, axis);
	}
}

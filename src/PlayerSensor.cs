/*
 * Sets a flag while a Player-tagged collider is inside its trigger and supplies a target point,
 * which it also draws as a yellow sphere when selected in the editor.
 */
using UnityEngine;

public class PlayerSensor : MonoBehaviour {

	public bool active;
	public Transform target;

	private void OnTriggerEnter(Collider other) {
		if (other.CompareTag("Player")) {
			active = true;
		}
	}

	private void OnTriggerExit(Collider other) {
		if (other.CompareTag("Player")) {
			active = false;
		}
	}

	public Vector3 GetTarget() {
		return target.position;
	}

	private void OnDrawGizmosSelected() {
		Gizmos.color = Color.yellow;
		Gizmos.DrawSphere(target.position, 1);
	}
}

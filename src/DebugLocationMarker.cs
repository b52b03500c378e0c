/*
 * Draws an editor gizmo at the object's position in the chosen color: three two-unit axis lines
 * through it and a small cube.
 */
using UnityEngine;

public class DebugLocationMarker : MonoBehaviour {
	public Color color = Color.yellow;
	Vector3 cubeSize = new Vector3(0.4f, 0.4f, 0.4f);

	void OnDrawGizmos() {
		Gizmos.color = color;
		Vector3 pos = transform.position;
		Gizmos.DrawLine(pos - Vector3.forward, pos + Vector3.forward);
		Gizmos.DrawLine(pos - Vector3.up, pos + Vector3.up);
		Gizmos.DrawLine(pos - Vector3.left, pos + Vector3.left);
		Gizmos.DrawCube(pos, cubeSize);
	}
}

/*
 * An editor marker for a wave enemy that holds its prefab, delay and scale. Its gizmo draws the
 * configured meshes, or a unit cube when there are none, plus a white ring of radius 3.5×scale.
 * DidSpawn is a hook that subclasses override to set up the spawned object.
 */
using UnityEngine;

public class WaveEnemy : MonoBehaviour {
	public GameObject prefab;
	public float spawnDelay;
	public float scale=1f;
	[HideInInspector]
	public Color renderColor=Color.white;
	[Space]
	public Mesh[] debugMesh;
	public Vector3 debugScale=new Vector3(1, 1, 1);
	public Vector3 debugRotation;

	void OnDrawGizmos() {
		Gizmos.color=renderColor;
		if(debugMesh.Length>0) {
			for(int j=0; j<debugMesh.Length; j++) {
				Gizmos.DrawMesh(
					debugMesh[j],
					transform.position,
					transform.rotation*Quaternion.Euler(debugRotation),
					debugScale
				);
			}
		}
		else {
			Gizmos.DrawCube(transform.position, Vector3.one);
		}
		Gizmos.color=Color.white;
		drawGizmoCircle(transform.position, scale*3.5f);
	}

	void drawGizmoCircle(Vector3 p, float radius) {
		int gizmoRingResolution=24;
		float angle=0f;
		// Quaternion.Euler takes degrees, so each step is 15° (360/24) and the ring is a 24-sided
		// polygon in the XZ plane around p.
		float radsIncrement=360f/gizmoRingResolution;
		for(int j=0; j<gizmoRingResolution; j++) {
			Vector3 start=Quaternion.Euler(0f, j*radsIncrement, 0f)*Vector3.right*radius;
			Vector3 end=Quaternion.Euler(0f, (j+1)*radsIncrement, 0f)*Vector3.right*radius;
			Gizmos.DrawLine(p+start, p+end);
			angle+=radsIncrement;
		}
	}

	public virtual void DidSpawn(GameObject spawnedObject) {}
}

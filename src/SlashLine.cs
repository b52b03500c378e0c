/*
 * Slash effect that grows in and is sliced away through shader values, then destroys itself when
 * the cut completes. It can be turned toward a fixed yaw based on the camera when spawned.
 */
using UnityEngine;

public class SlashLine : MonoBehaviour {
	private Vector3 vScale;
	private float scale;
	private MeshRenderer mesh;
	/// <summary>
	/// Starting at -0.3, the cut stays at 0 for 0.3 times cutTime; with cutTime 0.5 the object
	/// lives 0.65 s.
	/// </summary>
	private float cutValue = -0.3f;
	public float cutTime = 0.5f;
	public float spawnSpeed = 20.0f;
	public float forceRotationInfluence = 0.5f;

	void Awake () {
		mesh = GetComponentInChildren<MeshRenderer>();
		mesh.material.SetFloat("_SliceAmount2", scale);
		mesh.material.SetFloat("_SliceAmount", 0);
		if(forceRotationInfluence > 0){
			calcRotation();
		}
	}

	void calcRotation(){
		Vector3 fromCamera = transform.position - PlayerGlobal.GetCamera().transform.position;
		fromCamera.y = 0;
		float sideDot = Vector3.Dot(fromCamera.normalized, transform.right);
		bool inFront = Vector3.Dot(fromCamera.normalized, transform.forward) > 0.1f;
		float targetAngle = 315.0f;
		if(!inFront){
			targetAngle = 135.0f;
		}
		// Yaw moves toward 315 when the forward points away from the camera (dot above 0.1), else
		// toward 135, by the side dot weighted by forceRotationInfluence.
		float angle = Mathf.LerpAngle(transform.rotation.eulerAngles.y, targetAngle, Mathf.Abs(sideDot)*forceRotationInfluence);
		Vector3 euler = transform.rotation.eulerAngles;
		euler.y = angle;
		transform.rotation = Quaternion.Euler(euler);
	}

	void Update () {
		scale = Mathf.Lerp(scale, 1.0f, Time.deltaTime*spawnSpeed);
		cutValue += Time.deltaTime/cutTime;
		float cut = cutValue;
		if(cut < 0){
			cut = 0;
		}
		mesh.material.SetFloat("_SliceAmount2", scale);
		mesh.material.SetFloat("_SliceAmount", cut);
		if(cutValue >= 1.0f){
			Destroy(gameObject);
		}
	}
}

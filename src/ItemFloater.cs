/*
 * Bobs the object on a local y sine of height `yDistance` and spins it about y. Random start
 * phases keep copies out of step. Both speeds are added once per frame, not scaled by time.
 */
using UnityEngine;

public class ItemFloater : MonoBehaviour {

	public float yDistance;
	public float ySpeed;
	public float rotationSpeed;
	float angle;
	float ySine;

	Vector3 offset;

	// Use this for initialization
	void Start () {
		angle = Random.Range(0.0f,360.0f);
		ySine = Random.Range(0.0f,360.0f);
	}
	
	// Update is called once per frame
	void Update () {
		if(rotationSpeed > 0){
			angle += rotationSpeed;
			transform.localRotation = Quaternion.Euler(0,angle,0);
		}

		offset.y = Mathf.Sin(ySine) * yDistance;
		ySine += ySpeed;

		transform.localPosition = offset;
	}
}

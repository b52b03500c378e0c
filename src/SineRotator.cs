/*
 * Rocks the object about z between -maxAngle and +maxAngle degrees on a sine wave, ignoring time
 * scale.
 */
using UnityEngine;

public class SineRotator : MonoBehaviour {

	public float maxAngle;
	public float speed;
	
	float angle;
	float value;

	void Update () {
		value += Time.unscaledDeltaTime * speed;
		if(value >= 2*Mathf.PI)
		{
			value -= 2*Mathf.PI;
		}
		angle = Mathf.Sin(value) * maxAngle;
		transform.rotation = Quaternion.Euler(0, 0, angle);
	}
}

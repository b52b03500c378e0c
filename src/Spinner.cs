/*
 * Spins the object about the y axis by speed degrees each frame, setting its rotation directly.
 */
using UnityEngine;

public class Spinner : MonoBehaviour
{
	public float speed;
	float angle;

	void Update()
	{
		transform.rotation = Quaternion.Euler(0f, angle, 0f);
		angle += speed;
	}
}

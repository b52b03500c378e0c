/*
 * Spins the object about its local Z axis by rotateSpeed degrees per second, starting at
 * startAngle.
 */
using UnityEngine;

public class BillboardAndRotate : MonoBehaviour
{
	private float currentAngle;
	public float startAngle;
	public float rotateSpeed;

	private void Start()
	{
		currentAngle = startAngle;
	}

	private void LateUpdate()
	{
		currentAngle = currentAngle + rotateSpeed * Time.deltaTime;

		// Replaces the whole local rotation each frame, so other rotation set on this transform is
		// overwritten.
		transform.localRotation = Quaternion.Euler(0f, 0f, currentAngle);
	}
}

/*
 * Each frame, either jitters a part around its starting local position or spins it about local Z
 * in proportion to how far it moved.
 */
using UnityEngine;


public class BusPart : MonoBehaviour
{
	public bool shake;

	public float rotSpeed;

	private Vector3 oldPos;
	private float angle;

	private Vector3 shakeOffset;
	private Vector3 initialPos;
	
	// Use this for initialization
	void Start ()
	{
		initialPos = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () {

		if(shake)
		{
			shakeOffset.x = Random.Range(-rotSpeed, rotSpeed);
			shakeOffset.y = Random.Range(-rotSpeed, rotSpeed);
			shakeOffset.z = Random.Range(-rotSpeed, rotSpeed);

			transform.localPosition = initialPos + shakeOffset;
		}
		else
		{
			// World-space distance moved since last frame; e.g. 0.1 units at rotSpeed 50 adds 5
			// degrees. On the first frame oldPos is still zero.
			float speed = Vector3.Distance(transform.position, oldPos);
			angle += (speed * rotSpeed);
			oldPos = transform.position;
			transform.localRotation = Quaternion.Euler(0, 0, -angle);
		}
	}
}

/*
 * Each physics step pushes the body up while it is more than tolerance below waterLevel and pulls
 * it down while it is above waterLevel. In the band between, it damps spin by 10% per step.
 * Vertical velocity is then scaled by friction.
 */
using UnityEngine;

public class Bouyant : MonoBehaviour
{
	public Transform moveAwayFromPoint;
	float tolerance = 0.5f;
	public float accel = 1;
	public float gravity = 1;
	public float friction = 0.95f;
	public Transform waterLevel;
	Rigidbody body;
	void Start()
	{
		body = GetComponent<Rigidbody>();
		if(moveAwayFromPoint)
		{
			// The start velocity is a unit vector pointing away from moveAwayFromPoint.
			body.velocity = (transform.position - moveAwayFromPoint.position).normalized;
		}
		body.angularVelocity = new Vector3(Random.Range(-1f,1f), Random.Range(-1f,1f), Random.Range(-1f,1f)) * 0.6f;
	}
	void FixedUpdate()
	{
		Vector3 nextVelocity = body.velocity;
		if(transform.position.y < waterLevel.position.y - tolerance)
		{
			nextVelocity.y += accel;
		}
		else
		{
			if(transform.position.y > waterLevel.position.y)
			{
				nextVelocity.y -= gravity;
			}
			else
			{
				body.angularVelocity *= 0.9f;
			}
		}
		nextVelocity.y *= friction;
		body.velocity = nextVelocity;
	}
}

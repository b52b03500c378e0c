/*
 * Moves a broken pot's shard back into place in two phases. Recover carries it from wherever
 * physics left it to a point pushed outward along its direction from realStartPos. Glue then
 * slides it inward onto its resting spot.
 */
using UnityEngine;

public class PotShard : MonoBehaviour
{
	Vector3 startPos;
	Vector3 endPos;

	Quaternion startRot;
	Quaternion endRot;
	bool startedRecover;

	Vector3 normalVector;

	public void Init (Vector3 realStartPos, Quaternion realStartRot)
	{
		startPos = realStartPos + transform.localPosition;
		startRot = transform.localRotation;
		normalVector = transform.localPosition;

		// A shard sitting at the origin has no direction, so up is used instead.
		if (normalVector.magnitude < 0.001f) {
			normalVector = Vector3.up;
		}

		normalVector.Normalize ();
	}

	float glueTween = 1f;
	Vector3 diff;
	Vector3 angleAxis;

	public void Recover (float tween)
	{
		if (!startedRecover) {
			startedRecover = true;
			endPos = transform.position;
			endRot = transform.rotation;
            
			// The first call records the current pose and removes the rigidbody so physics stops
			// moving the shard.
			Destroy (GetComponent<Rigidbody> ());

			diff = endPos - startPos;
            
			angleAxis = Quaternion.Euler (0f, -90f, 0f) * diff.normalized;

		}

		diff = (endPos - (startPos + (normalVector * glueTween)));
		// A tween of 0 keeps endPos, and 1 reaches the outward point.
		transform.position = endPos - (diff * tween);
		transform.rotation = Quaternion.Lerp (endRot, startRot, tween);
        
        
	}

	public void Glue (float tween)
	{
		// For example, a local offset of (0, 0.3, 0.4) gives a normal of (0, 0.6, 0.8), and a
		// tween of 0.25 puts the shard at startPos + (0, 0.45, 0.6).
		glueTween = 1f - tween;
		transform.position = startPos + (normalVector * glueTween);
        

	}
}

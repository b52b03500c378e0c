/*
 * Moves this transform, used as an arm IK target, toward the player as seen from root, at a fixed
 * height of height plus one. Each frame it eases toward a point: the player's own position while
 * the player is closer than minDist, or else minDist toward the player plus up to one more unit.
 * That extra unit scales with how far past minDist the player stands, reaching full at maxDist.
 * World x is then held to one side of zero, chosen by limitLeft.
 */
using UnityEngine;

public class ArmIKTarget : MonoBehaviour
{
	//anchor point on thee ground should be directly below the spirit
	//so the hands should also be localized to the transform
	public Transform root;

	public float minDist;
	public float maxDist;

	public float height;

	public bool limitLeft = false;

	Transform track;

	Vector3 hPos;

	Vector3 currentPosition;

	void Start()
	{
		track = PlayerGlobal.instance.transform;
	}

	float angle;

	void Update()
	{
		Vector3 dir = track.position - root.position;
		float dist = dir.magnitude;

		// Only the y of hPos is ever set, so adding it to a point just lifts that point by height
		// plus one.
		hPos.y = height + 1;

		// With height at zero or below, x and z keep their last values; only y and the side clamp
		// are refreshed.
		if (height > 0)
		{
			if (dist < minDist)
			{
				// The ease factor is deltaTime times 5; at 60 fps that closes about 8% of the
				// remaining gap each frame.
				currentPosition = Vector3.Lerp(transform.position, root.position + dir + hPos, Time.deltaTime * 5);
			}
			else
			{
				Vector3 sub = dir.normalized * minDist;
				dir = dir.normalized * (dist - minDist);
				float dirMag = dir.magnitude;

				// Example: minDist 2, maxDist 6, player 4 away gives dirMag 2 and per 0.5, so the
				// target is 2.5 units out from root.
				float per = dirMag / (maxDist - minDist);
				if (per > 1)
					per = 1;

				currentPosition = Vector3.Lerp(transform.position, root.position + sub + dir.normalized * per + hPos, Time.deltaTime * 5);
			}
		}
		currentPosition.y = height + 1;

		if (limitLeft)
		{
			if (currentPosition.x > 0)
				currentPosition.x = 0;
		}
		else
		{
			if (currentPosition.x < 0)
				currentPosition.x = 0;
		}

		transform.position = currentPosition;
	}

	void updateAngle(Vector3 diff)
	{
		float to = Mathf.Atan2(diff.z, -diff.x) * Mathf.Rad2Deg;
		angle = Mathf.LerpAngle(angle, to, 1);
		transform.localRotation = Quaternion.Euler(0, angle - 30, 0);
	}
}

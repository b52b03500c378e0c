/*
 * A detachable body piece. SeparateAim unparents it, keeping its world pose, and records that
 * pose. LookAt turns it toward a point at a limited rate. RevertToNormal eases it back to the
 * recorded pose over half a second in Update, and RejoinSplit reparents it to the parent captured
 * at Start. RedeemerPartControl calls these across all parts.
 */
using UnityEngine;

public class RedeemerPart : MonoBehaviour
{
	public float timeToMove = 3.0f;
	public Transform rootBone;

	public Transform targetRoot2;
	public Transform targetBone2;
	public AnimationCurve movementCurve;
	public AnimationCurve rotationCurve;

	public AnimationCurve separationSnapCurve;

	public float separationModifier = 1.0f;
	public float localSeparationModifier = 1.0f;

	public RedeemerThruster thruster;

	private Transform parent;

	private Transform targetTransform;
	private Transform targetRootTransform;

	private Vector3 startPosition;
	private Quaternion startRotation;
	private bool separate;

	private bool rejoin;

	private float delay;

	private float tween;

	private bool splitAim = false;

	private Vector3 revertFromPos;
	private Quaternion revertFromRotation;
	private float revertToNormal = 0;

	// Start is called before the first frame update
	void Start()
	{
		parent = transform.parent;
	}

	// Update is called once per frame
	void Update()
	{
		if (revertToNormal > 0)
		{
			revertToNormal -= Time.deltaTime / 0.5f;
			// revertToNormal runs from 1 to 0, moving from the pose at the RevertToNormal call
			// back to the recorded start pose. Lerp clamps the last frame's slightly negative
			// value to 0.
			transform.rotation = Quaternion.Lerp(startRotation, revertFromRotation, revertToNormal);
			transform.position = Vector3.Lerp(startPosition, revertFromPos, revertToNormal);
		}
	}

	/** aim all alone */
	public void SeparateAim()
	{
		// The guard keeps the first recorded pose if SeparateAim is called twice before
		// RejoinSplit.
		if (!splitAim)
		{
			tween = 0;
			splitAim = true;

			// set up split aim
			transform.SetParent(null, true);
			startRotation = transform.rotation;
			startPosition = transform.position;
		}
	}

	/** rejoin the parent */
	public void RejoinSplit()
	{
		// Position snaps back but rotation is kept as it is before reparenting, and world pose is
		// preserved.
		transform.position = startPosition;
		transform.SetParent(parent, true);
		splitAim = false;
	}

	/** check if detached from main body */
	public bool IsSeparate()
	{
		return separate;
	}

	/** do the default less awkward look at! */
	public void LookAtPlayer()
	{
		LookAt(PlayerGlobal.instance.transform.position);
	}

	public void LookAt(Vector3 p)
	{
		Vector3 dir = p - transform.position;
		dir.Normalize();
		// Heading in degrees around y. Example: a direction of (1, 0, 0) gives 90.
		float z = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
		// Yaw eases toward the heading and pitch toward 10 degrees, each at twice the frame time;
		// roll is kept.
		float y = Mathf.LerpAngle(transform.rotation.eulerAngles.y, z, Time.deltaTime * 2f);
		float x = Mathf.LerpAngle(transform.rotation.eulerAngles.x, 10f, Time.deltaTime * 2f);

		transform.rotation = Quaternion.Euler(x, y, transform.rotation.eulerAngles.z);
	}

	/** revert to normal look at code */
	public void RevertToNormal()
	{
		revertFromRotation = transform.rotation;
		revertFromPos = transform.position;
		revertToNormal = 1;
	}

	public bool IsReverted()
	{
		// True before any revert and once the half-second ease back has finished.
		return revertToNormal <= 0;
	}
}

/*
 * Turns each listed bone toward the direction this object last moved, rotated by angleOffset about
 * Y. The influence builds while the object moves and fades while it stands still.
 */
using UnityEngine;

public class MageBones : MonoBehaviour {

	Vector3 oldPos;
	Vector3 direction;

	public Transform[] bones;
	public float[] weights;
	float[] offsets;
	Quaternion[] baseRotation;
	public float angleOffset;
	public float strength = 1;

	// Start is called before the first frame update
	void Start() {
		baseRotation = new Quaternion[bones.Length];
		for (int i = 0; i < bones.Length; i++){
			baseRotation[i] = bones[i].rotation;
		}
	}

	float power;
	Vector3 pointDirection;

	void LateUpdate() {
		direction = transform.position - oldPos;
		if (direction.magnitude > 0) {
			pointDirection = direction;
			// Influence rises and falls at 1 per second, so a full turn takes about a second to
			// build or fade.
			if (power < 1) {
				power += Time.deltaTime;
			}
		} else {
			if (power > 0) {
				power -= Time.deltaTime;
			}
		}
		updateBones();
		
		// Stored after the bones are updated, so the next frame measures one frame's movement.
		oldPos = transform.position;
	}

	void updateBones() {
		Vector3 targetPoint = pointDirection.normalized;
		targetPoint = Quaternion.Euler(0, angleOffset, 0) * targetPoint;
		for (int i = 0; i < bones.Length; i++) {
			// All bones share one target facing.
			Quaternion q = Quaternion.LookRotation(targetPoint, transform.up);
			// The first blend scales how far toward the facing to go by strength×power; the second
			// eases there at 5×dt.
			q = Quaternion.Lerp(bones[i].rotation, q, strength * power);
			bones[i].rotation = Quaternion.Lerp(bones[i].rotation, q, Time.deltaTime * 5);
		}
	}
}

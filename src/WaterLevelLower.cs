/*
 * Raises the object above its starting height by curve(tween) × maxHeight while unlocked, and
 * lowers it back while locked. A full rise or fall takes raiseSpeed seconds.
 */
using UnityEngine;

public class WaterLevelLower : BaseLock {

	public float raiseSpeed = 1f;
	public float maxHeight = 3f;
	public AnimationCurve curve;
	public bool turnOffAfter = false;
	float startHeight = 0f;
	float currentAdditionalHeight = 0f;
	float tween = 0f;
	Vector3 pos;

	protected override void Start(){
		base.Start ();
		startHeight = transform.position.y;

		// An unlocked or inverted lock starts at full height.
		if (IsUnlocked () || invertLock) {
			tween = 1f;
		}
	}
		
	protected override void forceOpen(){
		base.forceOpen ();
		tween = 1f;
		currentAdditionalHeight = curve.Evaluate (tween) * maxHeight;
		pos = transform.position;
		pos.y = startHeight + currentAdditionalHeight;
		transform.position = pos;
	}

	// Update is called once per frame
	protected override void Update () {
		base.Update ();
		if (IsUnlocked ()) {
			if (tween < 1f) {
				tween += Time.deltaTime / raiseSpeed;
			} else {
				// With turnOffAfter set, the object deactivates once it is fully raised.
				if (turnOffAfter) {
					gameObject.SetActive (false);
				}
			}
		} else {
			if (tween > 0f) {
				tween -= Time.deltaTime / raiseSpeed;
			}
		}
		// Example: with maxHeight 3 and a curve value of 0.5, the object sits 1.5 units above its
		// start. The tween can step slightly outside 0 to 1 before the curve is evaluated.
		currentAdditionalHeight = curve.Evaluate (tween) * maxHeight;
		pos = transform.position;
		pos.y = startHeight + currentAdditionalHeight;
		transform.position = pos;
	}
}

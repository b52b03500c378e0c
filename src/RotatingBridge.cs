/*
 * A lock-driven bridge that swings to 90 degrees of yaw once unlocked, easing along curve over
 * maxRotationTime. A bridge that is already unlocked snaps open in Start.
 */
using UnityEngine;

public class RotatingBridge : BaseLock {

	public AnimationCurve curve;
	public float maxRotationTime = 1f;
	float tween = 0f;
	float angle = 0f;


	protected override void Start(){
		base.Start ();
		if (IsUnlocked ()) {
			forceOpen ();
		}
	}

	protected override void forceOpen(){
		base.forceOpen ();
		tween = 1f;
		angle = 90f;
		transform.rotation = Quaternion.Euler (0f, angle, 0f);
	}

	// Update is called once per frame
	protected override void Update () {
		base.Update ();
		if (IsUnlocked () && tween < 1f) {
			tween += Time.deltaTime / maxRotationTime;
			if (tween > 1f)
				tween = 1f;
			// The curve output is scaled to degrees: a value of 0.5 gives 45.
			angle = curve.Evaluate (tween) * 90f;
			transform.rotation = Quaternion.Euler (0, angle, 0);
		}
	}
}

/*
 * Slides bridgeMesh along its local x axis, following key. Unlocking sets retracted, which moves
 * the mesh to x = length, and locking moves it back to 0. StartMovement flips the state and
 * restarts timer, which runs from 0 to 1 over timeToMove seconds through the tween curve. Reaching
 * 1 shakes the screen, and setting test toggles the bridge once.
 */
using UnityEngine;

public class SlideBridge : MonoBehaviour {

	public BaseKey key;
	public GameObject bridgeMesh;
	public bool retracted;
	public float length;
	public AnimationCurve tween;
	public float timeToMove;
	public bool test;
	private float timer;
	private Vector3 pos;
	private void Start () {
		// The mesh is held at local z -3 and y 0.
		pos.z = -3f;
		// timer starts at 1, so the bridge sits at its rest end with no movement and no shake.
		timer = 1f;
	}

	private void Update () {
		if (key) {
			if (key.IsUnlocked()) {
				if (!retracted) {
					StartMovement(!retracted);
				}
			} else if (key.IsLocked()) {
				if (retracted) {
					StartMovement(!retracted);
				}
			}
		}
		if (test) {
			StartMovement(!retracted);
			test = false;
		}

		if (timer < 1f) {
			timer += Time.deltaTime / timeToMove;
			if (timer >= 1f) {
				lockIntoPlace();
			}
		}
		if (retracted) {
			pos.x = length * tween.Evaluate (timer);
			bridgeMesh.transform.localPosition = pos;
		} else {
			pos.x = length - (length * tween.Evaluate (timer));
			bridgeMesh.transform.localPosition = pos;
		}
	}

	public void StartMovement (bool r) {
		if (retracted == r) return;
		retracted = r;
		timer = 0f;
	}

	private void lockIntoPlace () {
		ScreenShake.ShakeXY (5f, 5f, 6, 0f, null);
	}
}

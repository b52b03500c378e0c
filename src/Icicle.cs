/*
 * Drops an icicle in a straight line from a start point to a landing point over fallTime seconds,
 * as set by Fall, while the shadow at the landing spot grows along a curve. On arrival it plays a
 * sound, shakes the screen, spawns the smash effect and hides its meshes, then destroys itself 2
 * seconds later.
 */
using UnityEngine;

public class Icicle : MonoBehaviour {

	public float fallTime;
	public GameObject smashPrefab;
	public Transform shadow;
	public AnimationCurve shadowScale;
	float timer;
	Vector3 startPos, endPos, shadowPos;
	float killTimer;
	MeshRenderer[] mesh;

	void Start () {
		mesh = GetComponentsInChildren<MeshRenderer>();
	}
	
	void Update () {
		if (killTimer > 0f) {
			killTimer -= Time.deltaTime;
			if (killTimer <= 0f) {
				Destroy(gameObject);
			}
		} else {
			// timer goes from 0 to 1 over fallTime seconds. Setting killTimer in smash switches
			// Update to the countdown branch from the next frame.
			timer += Time.deltaTime / fallTime;
			transform.position = Vector3.Lerp(startPos, endPos, timer);
			if (timer >= 1f) {
				//hit
				smash();
			}
			shadow.position = shadowPos;
			shadow.localScale = Vector3.one * shadowScale.Evaluate(timer);
		}
	}

	public void Fall(Vector3 from, Vector3 to) {
		startPos = from;
		endPos = to;
		shadowPos = endPos + Vector3.up * 0.05f;
		//sfx
		SoundEngine.Event("BettyFallingSnowballAppear", gameObject);
	}

	void smash() {
		//sfx
		SoundEngine.Event("BettyFallingSnowballLand", gameObject);
		ScreenShake.ShakeXY(4f, 40f, 8);
		Instantiate(smashPrefab, endPos, Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0f));
		killTimer = 2f;
		for (int i = 0; i < mesh.Length; i++) {
			mesh[i].enabled = false;
		}
	}
}

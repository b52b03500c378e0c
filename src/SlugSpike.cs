/*
 * A spike that grows from zero scale to a random height with a random tilt, holds for maxTime,
 * then sinks, narrows and destroys itself, with a random jitter added to its height.
 */
using UnityEngine;

public class SlugSpike : MonoBehaviour {

	public float maxTime;
	public float shakePower;
	public float shakeFrequency = 0.025f;

	Vector3 scale;
	float timer;
	float rScale;
	float delay = 0.3f;

	Vector3 shake;
	float shakeTimer = 0f;

	// Start is called before the first frame update
	void Start() {
		scale = new Vector3(0, 0, 0);
		transform.localScale = scale;
		rScale = Random.Range(1f, 2f);
		transform.rotation = Quaternion.Euler(Random.Range(-20f, 20f), Random.Range(0f, 360f), Random.Range(-20f, 20f));
	}

	// Update is called once per frame
	void Update() {
		// Nothing shows during the first 0.3 s.
		if (delay > 0) {
			delay -= Time.deltaTime;
			return;
		}

		if (timer < maxTime) {
			// Height grows at 5 per second toward a random 1–2; width reaches 1 in about 0.2 s.
			if (scale.y < rScale) {
				scale.y += Time.deltaTime * 5;
			}
			timer += Time.deltaTime;
			if (scale.x < 1) {
				scale.x += Time.deltaTime * 5;
				scale.z = scale.x;
			}
		} else {
			// Height sinks at 2 per second, and the width shrinks only once height is at or below
			// 0.5.
			if (scale.y > 0.1f) {
				scale.y -= Time.deltaTime * 2;
			}
			if (scale.y <= 0.5f) {
				scale.x -= Time.deltaTime;
				scale.z -= Time.deltaTime;
				if (scale.x <= 0) {
					Destroy(gameObject);
				}
			}
		}

		// A new height jitter is picked every shakeFrequency seconds, which is 40 times a second
		// at 0.025.
		if (shakeTimer <= 0) {
			shake.y = Random.Range(0f, shakePower);
			shakeTimer += shakeFrequency;
		}
		shakeTimer -= Time.deltaTime;

		transform.localScale = scale + shake;
	}
}

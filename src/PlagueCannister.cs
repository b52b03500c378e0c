/*
 * Shakes a can with random rotation that grows and fades along shakeCurve over maxTime seconds
 * while pulsing the _Decay value on all child materials. It then spawns the explosion and drives
 * _Decay from 1 to 2 over half a second before destroying itself.
 */
using UnityEngine;

public class PlagueCannister : MonoBehaviour {

	public Transform can;
	public AnimationCurve shakeCurve;
	public float maxTime = 2;
	float shakePower = 2;

	float timer;
	ParticleSystem pSys;
	Vector3 canStartPos;

	Vector3 offset;

	public GameObject explosionPrefab;

	MeshRenderer[] mRend;
	float glow;

	float deadTimer = 0;

	void Start() {
		mRend = GetComponentsInChildren<MeshRenderer>();
		canStartPos = can.localPosition;
	}

	// Update is called once per frame
	void Update() {
		if (deadTimer <= 0 ) {
			// Normalised lifetime: with maxTime 2 it reaches 1 after 2 s.
			timer += Time.deltaTime / maxTime;

			offset.x = Random.Range(-1f, 1f);
			offset.y = Random.Range(-1f, 1f);
			offset.z = Random.Range(-1f, 1f);

			float scale = shakeCurve.Evaluate(timer);
			can.localRotation = Quaternion.Euler(offset * scale * shakePower);

			if (timer >= 1) {
				Instantiate(explosionPrefab, transform.position, Quaternion.identity);
				deadTimer = 1;
			}

			// Three sine cycles over the lifetime, scaled by the curve and halved.
			glow = Mathf.Sin(timer * Mathf.PI * 2 * 3) * scale * 0.5f;
			for (int i = 0; i < mRend.Length; i++){
				mRend[i].material.SetFloat("_Decay", glow);
			}
		} else {
			// deadTimer falls from 1 at 2 per second, so the fade takes 0.5 s and _Decay
			// (2−deadTimer) climbs from 1 to 2.
			deadTimer -= Time.deltaTime * 2;
			for (int i = 0; i < mRend.Length; i++) {
				mRend[i].material.SetFloat("_Decay", 2 - deadTimer);
			}
			if (deadTimer <= 0) {
				Destroy(gameObject);
			}
		}

	}

	void startExplode() {
		pSys = GetComponentInChildren<ParticleSystem>();
		pSys.Play();
	}
}

/*
 * A pooled flame column activated by On or SpawnAt. Its timer falls from 1 to 0 over maxActiveTime
 * seconds while it scales itself by the two curves sampled at 1 minus the timer, and then it
 * switches itself off through Off. Touching a collider tagged Player deals 1 damage to that
 * collider's DamageablePlayer.
 */
using UnityEngine;

public class FireColumn : MonoBehaviour {

	public float maxActiveTime;
	public AnimationCurve curveXZ;
	public AnimationCurve curveY;
	public float maxHeight;
	public float maxWidth;

	float timer;
	bool isActive;

	ParticleSystem pSystem;
	Material material;
	// Use this for initialization

	float randomModifier = 1f;
	float heightMulti = 1f;
	Vector3 scale;
	void Start () {
		
	}
	void updateAnimation() {
		scale.z = scale.x = curveXZ.Evaluate(1f-timer) * maxWidth;
		// Height gets a random 0.9 to 1.1 factor per activation and the caller's multiplier, so
		// with maxHeight 4 and h 0.5 the peak is 1.8 to 2.2 times the curve value.
		scale.y = curveY.Evaluate(1f-timer) * maxHeight * randomModifier * heightMulti;
		transform.localScale = scale;
	}
	// Update is called once per frame
	void Update () {
		if (isActive) {
			timer -= Time.deltaTime / maxActiveTime;
			if (timer <= 0f) {
				Off();
			}
			updateAnimation();
		}
	}
	public bool IsActive() {
		return isActive;
	}
	public void Off() {
		reset();
		gameObject.SetActive(false);
		if (pSystem == null) {
			pSystem = GetComponentInChildren<ParticleSystem>();
		}
		pSystem.Stop();
	}
	public void On() {
		timer = 1f;
		isActive = true;
		randomModifier = Random.Range(0.9f, 1.1f);
		if (pSystem == null) {
			pSystem = GetComponentInChildren<ParticleSystem>();
		}
		pSystem.Play();
		gameObject.SetActive(true);
		updateAnimation();
	}
	public void SpawnAt(Vector3 p, float h = 1f) {
		Debug.Log("FireColumnPool SpawnAt: " + p);
		heightMulti = h;
		transform.position = p;
		On();
	}
	void reset() {
		isActive = false;
	}
	void OnTriggerEnter(Collider other) {
		if (other.CompareTag("Player")) {
			DamageablePlayer p = other.GetComponent<DamageablePlayer>();
			if (p) {
				p.ReceiveDamage(1f, 1f, transform.position, transform.position);
			}
		}
	}
}

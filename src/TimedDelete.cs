/*
 * Destroys its GameObject once timer seconds have passed while it is enabled. Bullets and loose
 * particle effects switch it on when they are fired or left behind, and may shorten the timer.
 */
using UnityEngine;

public class TimedDelete : MonoBehaviour {
	public float timer = 5f;

	void Update() {
		timer -= Time.deltaTime;
		if(timer <= 0f) {
			Destroy(gameObject);
		}
	}
}

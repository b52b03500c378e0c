/*
 * Keeps a list of Damageable components on Player-tagged colliders inside its trigger, plays
 * sounds on entry and exit, and applies a poison tick to each one every fixed step while active.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlagueExplosion : Explosion {

	List<Damageable> dmgList = new List<Damageable>();
	List<float> valueList = new List<float>();

	private void OnTriggerEnter(Collider other) {
		if (other.CompareTag("Player")) {
			Damageable dmgable = other.GetComponent<Damageable>();
			// The Contains check lists each Damageable once and plays the enter sound only on its
			// first entry.
			if (!dmgList.Contains(dmgable)) {
				dmgList.Add(dmgable);
				SoundEngine.Event("PoisonEnter", gameObject);
			}
		}
	}

	private void OnTriggerExit(Collider other) {
		if (other.CompareTag("Player")) {
			Damageable dmgable = other.GetComponent<Damageable>();
			if (dmgList.Contains(dmgable)) {
				dmgList.Remove(dmgable);
				SoundEngine.Event("PoisonExit", gameObject);
			}
		}
	}

	private void OnDestroy() {
		// If destroyed while the player is still inside, plays the exit sound and sets the
		// PoisonAmount value to 0.
		if (dmgList.Count > 0) {
			SoundEngine.Event("PoisonExit", gameObject);
			SoundEngine.SetFloat("PoisonAmount", 0, null);
		}
	}

	bool active = true;
	void FixedUpdate() {
		if (active) {
			// Ticking stops once the inherited timer passes maxTime−1.5: with maxTime 5, after
			// 3.5.
			if (timer > maxTime - 1.5f) {
				active = false;
			}

			bool killPlayer = false;

			for (int i = 0; i < dmgList.Count; i++) {
				if (dmgList[i].ApplyPoisonTick(2, vignetteShift)) {
					killPlayer = true;
				}

				// Once a tick reports a kill, no further steps apply poison.
				if (killPlayer) {
					active = false;
				}
			}
		}
	}

	public Color vignetteShift;
}

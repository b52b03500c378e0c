/*
 * Tracks the Damageable objects inside its trigger. When a collider on worldLayer enters, it
 * damages every tracked object: 1 point to the Player and 3 to anything else, after clearing
 * invulnerability.
 */
using System.Collections.Generic;
using UnityEngine;

public class SlamBlockSensor : MonoBehaviour {

	public SlamBlock master;
	public bool direction;
	public LayerMask worldLayer;
	private List <Damageable> dmgList = new List <Damageable>();

	private void OnTriggerEnter (Collider other) {
		if (matchedLayer (other)) {
			DoDamage();
		}
		Damageable g = other.gameObject.GetComponent <Damageable>();
		// Duplicates are skipped, so each object is hit once per world contact.
		if (g && !dmgList.Contains(g)) {
			dmgList.Add (g);
		}
	}

	private void DoDamage () {
		for (int i=0; i<dmgList.Count; i+=1) {
			if (dmgList[i]) {
				float dmgToGive = 3f;
				if (dmgList[i].gameObject.CompareTag ("Player")) {
					dmgToGive = 1f;
				}
				// Invulnerability is reset so the hit lands even on something that was just
				// damaged.
				dmgList[i].SetInvul (0f);
				dmgList[i].ReceiveDamage (dmgToGive, 10f, transform.position, dmgList[i].transform.position, Damageable.DamageType.Standard, 1f);
			}
		}
	}

	private void OnTriggerExit (Collider other) {
		Damageable g = other.gameObject.GetComponent <Damageable>();
		if (g && dmgList.Contains(g)) {
			dmgList.Remove (g);
		}
	}

	private bool matchedLayer (Collider other) {
		return (1 << other.gameObject.layer & worldLayer) != 0;
	}
}

/*
 * A group of enemies: every AI_Brain below this object is told at Start that it belongs to it.
 */
using UnityEngine;

public class EnemyGroup : MonoBehaviour {
	void Start() {
		AI_Brain[] brains = GetComponentsInChildren<AI_Brain>();
		for(int i = 0; i < brains.Length; i++) {
			brains[i].SetEnemyGroup(this);
		}
	}
}

/*
 * Runs a single child EnemyWave once this lock unlocks. doUnlock sets spawn, then FixedUpdate
 * counts startDelayTime in fixed steps and starts the wave with spawnPrefab. When the wave reports
 * finished, FixedUpdate calls completeBattle, which stops spawning and unlocks the BaseKey on the
 * same object if that key is still locked.
 */
using UnityEngine;
using UnityEngine.Events;

public class EnemySpawner : BaseLock {

	public GameObject spawnPrefab;

	protected EnemyWave wave;
	protected bool spawn;

	private BaseKey completeKey;
	public float startDelayTime;
	protected float delayTimer;
	protected bool doneSpawn;
	protected override void Start() {
		base.Start();
		wave = GetComponentInChildren<EnemyWave>();
		completeKey = GetComponent<BaseKey>();
		// An already unlocked completion key disables the component, so FixedUpdate never runs.
		if (completeKey != null && completeKey.IsUnlocked(true)) {
			enabled = false;
			return;
		}
		if (KeysAreUnlocked()) {
			doUnlock();
		}

	}
	protected virtual void FixedUpdate() {
		if (spawn) {
			if (delayTimer >= startDelayTime) {
				if (wave.HasFinished()) {
					completeBattle();
					return;
				} else if (!wave.HasStartedSpawning() && !doneSpawn) {
					doneSpawn = true;
					wave.SpawnWave(spawnPrefab);
				}
			} else {
				if (isOver()) {
					completeBattle();
				}
				delayTimer += Time.fixedDeltaTime;
			}
		}
	}
	protected virtual bool isOver() {
		return IsLocked();
	}

	protected override void doUnlock() {
		Debug.Log("UNLOCK SPAWNER");
		base.doUnlock();
		spawn = true;
	}
	protected virtual void completeBattle() {
		if (completeKey == null) {
			spawn = false;
		} else if (completeKey.IsLocked()) {
			spawn = false;
			completeKey.Unlock();
		}
	}
}

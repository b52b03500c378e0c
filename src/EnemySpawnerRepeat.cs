/*
 * Restarts the wave each time it finishes until endKey is unlocked, then force-ends the wave and
 * completes as the base spawner does.
 */
using UnityEngine;

public class EnemySpawnerRepeat : EnemySpawner {
	public BaseKey endKey;
	protected override void completeBattle() {
		if (endKey != null && (!endKey.IsUnlocked())) {
			Debug.Log("REPEAT SPAWN");
			delayTimer = 0f;
			wave.Reset();
			doneSpawn = false;
		} else {
			Debug.Log("END SPAWN");
			wave.ManuallyEndWave();
			base.completeBattle();
		}
	}
	protected override bool isOver() {
		return endKey != null && endKey.IsUnlocked();
	}
}

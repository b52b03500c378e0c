/*
 * Base trap driven by two keys. Each FixedUpdate starts it when startKey is missing or unlocked,
 * and stops it once endKey is unlocked. StartTrap refuses to start while endKey is unlocked.
 */
using UnityEngine;

public class Trap : MonoBehaviour {
	public BaseKey startKey, endKey;

	protected bool isActive;
	public virtual void StopTrap () {
		isActive = false;
	}

	public virtual void StartTrap () {
		if ((endKey == null || endKey.IsLocked())) {
			isActive = true;
		}
	}

	protected virtual void FixedUpdate () {
		if (!isActive) {
			if ((startKey == null || startKey.IsUnlocked())) {
				StartTrap();
			}
		} else {
			if (endKey != null && endKey.IsUnlocked()) {
				StopTrap();
			}
		}
	}

	public bool IsActive () {
		return isActive;
	}
}

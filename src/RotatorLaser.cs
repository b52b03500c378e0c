/*
 * Spins at maxSpeed scaled by the share of linkedSwitches that are unlocked. Once all are
 * unlocked, End stops and hides the child TrapLaser objects and unlocks the attached BaseKey.
 * Update then winds the speed down to zero over three seconds.
 */
using UnityEngine;

public class RotatorLaser : Rotator {

	public BaseKey[] linkedSwitches;
	public float maxSpeed;
	private TrapLaser[] lasers;
	private BaseKey key;
	private bool finished;
	private float tween, startSpeed;

	protected override void Start () {
		base.Start();
		key = GetComponent <BaseKey>();


		lasers = GetComponentsInChildren <TrapLaser>();


		// A key that is already unlocked makes it start stopped, with its lasers hidden.
		if (key != null && key.IsUnlocked(true)) {
			finished = true;
			startSpeed = speed = 0f;
			tween = 0f;
			for (int i=0; i<lasers.Length; i+=1) {
				lasers[i].gameObject.SetActive(false);
			}
		}
	}

	private void checkList () {
		float counter = 0;
		for (int i=0; i<linkedSwitches.Length; i+=1) {
			if (linkedSwitches[i] != null && linkedSwitches[i].IsUnlocked()) {
				counter += 1;
			}
		}
		// Example: 2 of 4 switches unlocked gives half of maxSpeed. The 0.99 threshold ends it
		// only when every switch is unlocked.
		float temp = counter / linkedSwitches.Length;
		speed = temp * maxSpeed;
		if (temp >= 0.99f) {
			End();
		}
	}

	protected override void Update () {
		base.Update();
		if (finished) {
			if (speed > 0f) {	
				tween -= Time.deltaTime / 3f;
				if (tween < 0f) tween = 0f;
				// Speed follows startSpeed times tween, which falls from 1 to 0.
				speed = startSpeed * tween;
			}
		} else {
			checkList();
		}


	}

	public void End () {
		Debug.Log ("Turn off laser rotator");
		finished = true;
		startSpeed = speed;
		tween = 1f;
		for (int i=0; i<lasers.Length; i+=1) {
			lasers[i].StopTrap();
			lasers[i].gameObject.SetActive(false);
		}
		if (key != null) key.Unlock();
	}

	public bool IsFinished () {
		return finished;
	}


}

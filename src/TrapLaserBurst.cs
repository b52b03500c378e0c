/*
 * Repeatedly fires its child TrapLaser while active and past the initial maxDelayTime. It counts
 * down a timer of charge plus active plus recharge seconds and calls Burst each time it expires.
 * It stops after shootNumber shots, or never stops when shootNumber is 0 or less. Reaching the
 * shot limit stops the trap only while startKey is missing or locked.
 */
using UnityEngine;

public class TrapLaserBurst : Trap {
	public int shootNumber;
	public float maxDelayTime;
	public float laserChargeTime;
	public float laserActiveTime;
	public float laserRechargeTime;
	private TrapLaser laser;
	private int shotCount;
	private static int bulletTrapFireSoundFlag;

	private float timer;
	private float delayTimer;

	private void Start () {
		laser = GetComponentInChildren <TrapLaser>();
	}

	protected override void FixedUpdate () {
		// The flag is static, so its countdown is shared by all instances and decremented by each
		// one every step.
		if (bulletTrapFireSoundFlag > 0) {
			bulletTrapFireSoundFlag -= 1;
		}
		base.FixedUpdate();
		if (delayTimer > 0f) {
			delayTimer -= Time.fixedDeltaTime;
		} else {
			if (isActive) {
				if (shotCount < shootNumber || shootNumber <= 0) {
					if (timer > 0f) {
						timer -= Time.fixedDeltaTime;
						if (timer <= 0f) { 
							doShot();
						}
					}
				} 
			}
		}
		if (isActive) {
			if ((startKey == null || startKey.IsLocked())) {
				if (shootNumber > 0 && shotCount >= shootNumber) {
					StopTrap();
				}
			}
		}
	}

	public override void StartTrap () {
		base.StartTrap();
		delayTimer = maxDelayTime;
		shotCount = 0;
		// Example: charge 1, active 2 and recharge 1 give a first shot 4 seconds after the delay
		// ends.
		timer = (laserRechargeTime + laserActiveTime + laserChargeTime);
	}

	private void doShot () {
		if (bulletTrapFireSoundFlag <= 0) {
			bulletTrapFireSoundFlag = 3;
		}
		timer = (laserRechargeTime + laserActiveTime + laserChargeTime);
		shotCount += 1;
		// Burst receives the active time as the burst length and the charge time as the prep time.
		if (laser) laser.Burst (laserActiveTime, laserChargeTime);



	}
}

/*
 * Fires bullets from the trap's forward direction on a fixed interval after an optional start
 * delay, either a set number of shots or endlessly when shootNumber is 0 or less. StartTrap resets
 * the delay, the shot count and the timer; FixedUpdate counts these down and calls doShot, which
 * spawns a bullet and schedules the next one. A static counter shared by every instance keeps
 * simultaneous traps from stacking the fire sound.
 */
using UnityEngine;

public class TrapShoot : Trap {
    public GameObject bulletPrefab;
    public int shootNumber;
    public float timeBetweenShots;

    public float maxDelayTime;

    int shotCount;
    float timer;
    float delayTimer;

    /// <summary>
    /// Shared by all TrapShoot instances: after any trap plays the fire sound, none can play it
    /// again for 3 physics steps.
    /// </summary>
    static int bulletTrapFireSoundFlag = 0;
    static float bulletTrapFireSoundStepTime = -1f;

    protected override void FixedUpdate() {
        
        if(Time.fixedTime != bulletTrapFireSoundStepTime) {
            bulletTrapFireSoundStepTime = Time.fixedTime;
            if(bulletTrapFireSoundFlag > 0) {
                bulletTrapFireSoundFlag--;
            }
        }
        
        base.FixedUpdate();

        if(delayTimer > 0) {
            delayTimer -= Time.fixedDeltaTime;
        }
        else if(isActive) {
            // Only shoot if we are not looping or we have more shots to go in shootNumber
            if(shotCount < shootNumber || shootNumber <= 0) {
                if(timer > 0) {
                    timer -= Time.fixedDeltaTime;
                    if(timer <= 0) {
                        // Do the shot stuff
                        doShot();
                    }
                }
            }
        }


        // Stop
        if(isActive) {
            // Auto-stops only when there is no start key or it has been relocked, so a held-open
            // start key keeps the trap active even after the shot count runs out.
            if(startKey == null || startKey.IsLocked()) {
                if((shootNumber > 0) && (shotCount >= shootNumber)) {
                    StopTrap();
                }
            }
        }
    }


    public override void StartTrap() {
        base.StartTrap();
        delayTimer = maxDelayTime;
        shotCount = 0;
        timer = Time.fixedDeltaTime*0.5f;// Tiny bit of time so we don't do a shot at delay 0
    }

    void doShot() {
        if(bulletTrapFireSoundFlag <= 0) {
            // Play fired sound
            SoundEngine.Event("BulletTrapFire", this.gameObject);
            bulletTrapFireSoundFlag = 3;
        }
        
        // The interval is only restarted here, so the first shot comes half a step after the delay
        // and later shots come every timeBetweenShots.
        timer = timeBetweenShots;
        shotCount++;
        // Spawns 2 units ahead of the trap so the bullet does not start inside the trap's own
        // geometry.
        Bullet bullet = Instantiate(bulletPrefab, this.transform.position + this.transform.forward*2.0f, this.transform.rotation).GetComponent<Bullet>();
        if(bullet) {
            bullet.Shoot(this.transform.forward, 1);
        }

    }

}

/*
 * Drives a laser trap through three phases on each physics step: a charge-up, in which a thin
 * harmless beam shows and a glowing sphere grows along prepCurve; a live phase, in which the beam
 * is drawn at full thickness and damages whatever the raycast hits; and a decay phase once the
 * trap goes inactive. StartTrap resets the charge, and the live phase repeatedly checks the burst
 * timer and the start and end keys, any of which can call StopTrap. updateLaserHit does the
 * raycast, the beam scaling and the damage for both the charge and live phases, and
 * updateParticles then places the impact particles at the stored hit point.
 */
using UnityEngine;
using UnityEngine.Timeline;

public class TrapLaser_Basic : Trap {
    /// <summary>
    /// Maps charge progress, from 0 to 1, to the size of the charge sphere.
    /// </summary>
    public AnimationCurve prepCurve;
    /// <summary>
    /// Full beam width while live; damage only counts once the width reaches half of this.
    /// </summary>
    public float maxThickness = 0.4f;

    // Auto turns on by default
    public bool autoOn = true;
    /// <summary>
    /// Seconds needed to charge; Burst overwrites it with its prep argument.
    /// </summary>
    public float maxPrepTime = 1.0f;

    Light laserHitLight;
    MeshRenderer laserMesh;
    ParticleSystem particles;
    Transform laserScale;
    Transform prepSphere;
    Vector3 prepScale;
    float prepTimer;
    bool playSound;
    Vector3 forward;
    Vector3 tempForward;
    Vector3 laserScaleVector;
    Vector3 hitPoint;

    // Start is called before the first frame update
    void Start() {
        // Expects the beam scaler as the first child and the charge sphere as the second; changing
        // the child order breaks both.
        laserScale = this.transform.GetChild(0);
        prepSphere = this.transform.GetChild(1);
        laserMesh = GetComponentInChildren<MeshRenderer>();
        laserMesh.enabled = true;
        laserOnline = false;
        particles = GetComponentInChildren<ParticleSystem>();

        // The beam starts with zero width so nothing shows before the first activation.
        laserScaleVector.x = 0;
        laserScaleVector.y = laserScaleVector.x;
        laserScale.localScale = laserScaleVector;
    }

    void OnDisable() {

    }

    bool laserOnline;
    float burstTimer;

    protected override void FixedUpdate() {
        base.FixedUpdate();
        
        if(isActive) {
            // Prep time
            if(prepTimer < 1) {
                // During charging the beam is 5% of maxThickness, below the 50% damage threshold,
                // so it is visible but harmless.
                updateLaserHit(maxThickness*0.05f);
                // With maxPrepTime 1.0 and a 0.02 s fixed step, charging takes 50 steps; with
                // maxPrepTime 0.5 it takes 25.
                prepTimer += Time.fixedDeltaTime / maxPrepTime;
                // The random jitter grows with progress, so the sphere flickers more as charging
                // nears its end.
                prepScale.x = prepScale.y = prepScale.z = prepCurve.Evaluate(prepTimer) + Random.Range(0.0f, prepTimer*0.5f);
            }
            // Active
            else {
                updateActiveLaser();
            }
            prepSphere.localScale = prepScale;
        }
        // Not active
        else {
            decayLaser();
            // Shrinks the charge sphere quickly toward zero while the trap is off.
            prepScale.x = prepScale.y = prepScale.z = Mathf.Lerp(prepScale.x, 0.0f, Time.fixedDeltaTime * 30);
            prepSphere.localScale = prepScale;
            laserOnline = false;
        }
        updateParticles();
    }

    void updateActiveLaser() {
        // A burstTimer of 0 or less means no burst limit, so the laser runs until a key or another
        // caller stops it.
        if(burstTimer > 0) {
            burstTimer -= Time.fixedDeltaTime;
            if(burstTimer <= 0) {
                StopTrap();
                return;
            }
        }

        // Eases the sphere toward a fixed size of 0.4 while the beam is live.
        prepScale.x = prepScale.y = prepScale.z = Mathf.Lerp(prepScale.x, 0.4f, Time.fixedDeltaTime * 30);

        // The end key is checked before damage is applied, and the start key after it, so on a
        // step where the start key is locked the beam still hurts for that one step.
        if((endKey != null) && (endKey.IsUnlocked())) {
            StopTrap();
            return;
        }
        updateLaserHit(maxThickness);

        // Check startkey
        if((startKey != null) && (startKey.IsLocked())) {
            StopTrap();
        }
    }

    void updateParticles() {
        if(particles) {
            if(laserOnline) {
                if(!particles.isPlaying) {
                    particles.Play();
                }
            }
            else {
                particles.Stop();
            }
            tempForward = -transform.forward + Vector3.up;
            if(tempForward.magnitude > 0) {
                forward = tempForward.normalized;
            }
            particles.transform.position = hitPoint;
            particles.transform.forward = forward;
        }
    }

    void updateLaserHit(float thickness) {
        // With the default maxThickness of 0.4 the threshold is 0.2, so the 0.02 charge beam is
        // cold and the 0.4 live beam is hot.
        if(thickness < maxThickness*0.5f) {
            laserOnline = false;// We are not in full activation anymore so laser is no longer counting as hot so not damaging or particles
        }
        else {
            if(!laserOnline) {
                laserOnline = true;
            }
        }

        RaycastHit hit;
        // If nothing is hit within 500 units, the beam scale, the hit point and the damage are all
        // left as they were on the last step.
        if(Physics.Raycast(transform.position, transform.forward, out hit, 500)) {
            laserScaleVector.x = laserScaleVector.y = thickness;
            // The z scale is set to the hit distance, so the beam mesh stretches exactly to the
            // hit point.
            laserScaleVector.z = hit.distance;
            laserScale.localScale = laserScaleVector;
            if(laserHitLight) {
                laserHitLight.transform.position = hit.point + Vector3.up * 0.5f;
            }
            hitPoint = hit.point;

            if(laserOnline) {
                Damageable dam = hit.collider.gameObject.GetComponent<Damageable>();
                if(dam) {
                    // If we have invul and we are dashing remove invul here
                    DamageablePlayer damPlayer = dam.gameObject.GetComponent<DamageablePlayer>();
                    // While the player is dashing, their invulnerability is stripped first so that
                    // the laser damage still lands.
                    if(damPlayer && PlayerGlobal.instance.IsDashing()) {
                        damPlayer.RemoveInvul();
                    }
                    // Damage is applied on every physics step while the beam is live and touching
                    // the target.
                    dam.ReceiveDamage(1, 1, this.transform.position, dam.transform.position, Damageable.DamageType.Laser, 1);
                }
            }
        }
    }

    void decayLaser() {
        // Width shrinks 20 units per second; at a 0.02 s step a 0.4 beam loses 0.4 per step, so it
        // vanishes in one step.
        laserScaleVector.x -= Time.fixedDeltaTime*20;
        if(laserScaleVector.x <= 0) {
            laserScaleVector.x = 0;
        }
        laserScaleVector.y = laserScaleVector.x;
        laserScale.localScale = laserScaleVector;
    }

    public override void StartTrap() {
        if(!isActive) {
            base.StartTrap();
            if(isActive) {
                // This flag is set to false again by the first charge-phase updateLaserHit,
                // because the charge width is below the threshold.
                laserOnline = true;
                prepTimer = 0;
            }
        }
        
    }

    public override void StopTrap() {
        base.StopTrap();
        laserOnline = false;
    }

    // Burst timer is 0 if there is no burst
    public void Burst(float t, float prep = 1.0f) {
        burstTimer = t;
        if(burstTimer > 0.0f) {
            maxPrepTime = prep;
            StartTrap();
        }
    }

    public bool IsLaserFiring() {
        // True only after charging has completed, not during the harmless charge phase.
        return isActive && prepTimer >= 1.0f;
    }

}

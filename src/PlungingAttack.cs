/*
 * Runs the airborne plunge. Plunge stops the player and pauses input, a 0.9-second windup holds
 * them at zero vertical speed, and then vertical speed is set to 70. While plunging, horizontal
 * velocity is zeroed each step and a short downward ray looks for a sewer to enter and drift
 * toward. Landing or reaching a sewer calls impact, which starts a one-second landing timer and
 * spawns the damaging slam. When that timer ends the plunge stops and input unpauses unless a
 * cutscene or talk pause holds it, and a four-second timer cancels a plunge that never lands.
 */
using UnityEngine;

public class PlungingAttack : MonoBehaviour {

    public GameObject impactPrefab;
    public Color color;
    public float impactOffset;

    Animator anim;
    GroundSensor sensor;
    CharacterMovementControl movement;
    FeatherParticleController feathers;
    DashPower dashPower;

    bool isPlunging = false;
    float timer = 0f;
    float landingTimer = 0f;
    Vector3 sewerLerp;

    Rigidbody body;
    Vector3 velocity;
    SewerControl currentSewer;

    /// <summary>
    /// Seconds spent plunging without landing; reset by each Plunge.
    /// </summary>
    float plungingCancelTimer = 0f;

    void Start() {
        anim = GetComponentInChildren<Animator>();
        sensor = GetComponent<GroundSensor>();
        movement = GetComponent<CharacterMovementControl>();
        dashPower = GetComponent<DashPower>();
        body = GetComponent<Rigidbody>();
        feathers = GetComponentInChildren<FeatherParticleController>();
    }

    // --------- update -------
    void FixedUpdate() {
        // timer for begin of plunge
        if(timer > 0f) {
            // During the windup vertical speed is forced to 0 every step so the player hangs in
            // the air. On the step it runs out, speed 70 is set once.
            timer -= Time.fixedDeltaTime;
            if(timer <= 0f) {
                movement.SetVerticalSpeed(70f);
            } else {
                movement.SetVerticalSpeed(0f);
            }
        }

        // timer for holsteirn weapon
        if(landingTimer > 0f) {
            // When the landing timer runs out the plunge ends. Input is unpaused only if no
            // cutscene or conversation pause is active, so those keep control.
            landingTimer -= Time.fixedDeltaTime;
            if(landingTimer <= 0f) {
                if(!PlayerGlobal.instance.IsInputPausedCutscene() && !PlayerGlobal.instance.IsInputPausedTalk()) {
                    PlayerGlobal.instance.UnPauseInput();
                }
                stopPlunging();
                currentSewer = null;
            }
        }

        // if we are plunging, check for sewers and also cancel horizontal velocity
        if(isPlunging) {
            // stop velocity
            if(body) {
                // Only horizontal motion is removed; vertical speed is kept.
                velocity = body.velocity;
                velocity.x = 0;
                velocity.z = 0;
                body.velocity = velocity;
            }

            // look for sewer
            RaycastHit rHit;
            // The ray length is one step of travel at speed 70; for example, 1.4 units with a
            // 0.02-second step. Any hit carrying a SewerControl counts.
            if(Physics.Raycast(transform.position, Vector3.down, out rHit, 70f * Time.fixedDeltaTime)) {
                SewerControl sc = rHit.collider.GetComponent<SewerControl>();
                if(sc) {
                    impact();
                    currentSewer = sc;
                    sc.EnterSewer();
                }
            }
            // Draws the player horizontally toward the sewer centre by fixedDeltaTime × 4 of the
            // remaining gap; for example, 8% per 0.02-second step.
            if(currentSewer) {
                sewerLerp = currentSewer.transform.position;
                sewerLerp.y = transform.position.y;
                transform.position = Vector3.Lerp(transform.position, sewerLerp, Time.fixedDeltaTime * 4);
            }

        }

        // check ground am i done? 
        if(sensor.IsOnGround() && isPlunging && landingTimer <= 0f) {
            // need to impact / spawn effect
            impact();
        }


        // cancel cooldown 

        if(isPlunging && landingTimer <= 0f) {
            // Counts only while plunging and not yet landed. The running landing timer from impact
            // also keeps the ground check from calling impact again, and after 4 seconds the
            // plunge is cancelled.
            plungingCancelTimer += Time.fixedDeltaTime;
            if(plungingCancelTimer > 4f) {
                cancel();
            }
        }

    }
    // ------- public -----

    public void Plunge() {
        // Ignored while already plunging, or when canDoPlunge finds solid ground within 3 units
        // below.
        if(!isPlunging && canDoPlunge()) {
            currentSewer = null;
            Debug.Log("Plunge");
            SoundEngine.Event("PlungingAttackStart",gameObject);
            if(dashPower) {
                dashPower.CancelRoll();
            }
            isPlunging = true;
            // Stops all motion and pauses global input, which the landing timer, HolsterWeapon or
            // cancel later restore.
            movement.SetVelocity(Vector3.zero, true);
            PlayerGlobal.instance.PauseInput();
            anim.SetTrigger("plunge");
            // A 0.9-second windup before the vertical push; DoPlunge can end it early.
            timer = 0.9f;
            feathers.Emit(0.2f, 0.4f, 10);

            plungingCancelTimer = 0f;
        }
    }

    bool canDoPlunge() {
        // The ray checks solidLayers only; for example, ground 2 units below blocks the plunge,
        // while ground 5 units below allows it.
        if(!Physics.Raycast(transform.position, Vector3.down, 3f, Globals.instance.solidLayers)) {
            return true;
        } else {
            return false;
        }
    }

    public bool IsPlunging() {
        return isPlunging;
    }

    // -------- internal ----------
    void impact() {
        SoundEngine.Event("PlungingAttackLand", gameObject);
        feathers.Stop();
        // Starting the one-second landing timer also stops the ground check and the cancel timer
        // from acting until it ends.
        landingTimer = 1f;

        ScreenShake.ShakeXY(4, 20, 12);
        PlayerGlobal.instance.HeavyEnchantEffect(transform.position, 1f, 12f);
        JeffersonBackpack.Slam();

        if(impactPrefab) {
            GameObject impact =  Instantiate(impactPrefab, (transform.position + transform.forward * impactOffset), Quaternion.Euler(-90f, 0f, 0f));
            SlamImpact si = impact.GetComponent<SlamImpact>();
            if(si) {
                si.type = Damageable.DamageType.Slam;

                // Damage comes from PlayerGlobal and is cast as area damage with 3 as the second
                // argument.
                float dmg = PlayerGlobal.instance.GetPlungingDamage();

                si.AoeDamageCast(dmg, 3);
            }
            ParticleSystemRenderer[] renderers = impact.GetComponentsInChildren<ParticleSystemRenderer>();
            for(int i=0; i<renderers.Length; i+=1) {
                // Only the first renderer named GlowBits is tinted, at twice the configured
                // colour, and the method returns right after.
                if(renderers[i].name == "GlowBits") {
                    Debug.Log(" CHANGE COLOR: " + renderers[i].material.name);
                    renderers[i].material.SetColor("_EmissionColor", color * 2f);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// This path unpauses input without checking cutscene or talk pauses, and Stop zeroes vertical
    /// speed.
    /// </summary>
    void cancel() {
        Debug.Log("Cancel plunging attack");
        
        feathers.Stop();
        Stop();
        PlayerGlobal.instance.UnPauseInput();
    }

    public void HolsterWeapon() {
        Debug.Log("HOLSTER WEAPON");
        // Clearing the landing timer keeps FixedUpdate's landing branch from running again for
        // this plunge.
        landingTimer = 0f;
        if(!PlayerGlobal.instance.IsInputPausedCutscene() && !PlayerGlobal.instance.IsInputPausedTalk()) {
            PlayerGlobal.instance.UnPauseInput();
        }
        stopPlunging();
    }

    public void Stop() {
        stopPlunging();
        movement.SetVerticalSpeed(0f);
    }

    void stopPlunging() {
        isPlunging = false;
    }

    // timer
    public void DoPlunge() {
        // Skips the rest of the windup; with timer at 0, FixedUpdate no longer forces vertical
        // speed back to 0.
        timer = 0f;
        movement.SetVerticalSpeed(70f);
    }
}

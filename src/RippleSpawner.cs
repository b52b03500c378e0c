/*
 * Spawns water effects for an object within 40 units of the player. Each physics step a downward
 * ray, which also hits trigger colliders on the chosen layers, detects water beneath. Entering
 * water after being out long enough makes a splash, and while in water a ripple spawns every
 * frequency seconds at the hit point. The splash's particle collision plane is bound to either the
 * global water kill plane or the collider that was hit. Splash materials take the environment
 * ripple colour when its alpha is above zero.
 */
using UnityEngine;

public class RippleSpawner : MonoBehaviour {

    // public
    public float frequency;
    public float objectHeight = 1f;
    public float maxSpeed = 0.25f;
    public GameObject ripplePrefab;
    public GameObject splashPrefab;
    public Vector3 offset;
    public LayerMask layer;
    public float splashScale = 1f;


    float timer = 0f;
    float minimum = 0.1f;
    CharacterMovementControl movement;
    float percent;
    float dragPercent;
    float useFrequency;
    /// <summary>
    /// Grace time after leaving water during which re-entry makes no splash. It is refilled every
    /// wet step: 0.4 for the Player tag and 2 otherwise.
    /// </summary>
    float inWaterTimer = 0f;

    Vector3 positionDelta;
    Vector3 oldPosition;

    public bool alterRippleSpeed = false;

    public bool dontUseGlobalWaterPlane;

    void Start() {
        movement = GetComponent<CharacterMovementControl>();
        oldPosition = transform.position;
    }

    void FixedUpdate() {
        if(shouldCull()) {
            return;
        }
        // cast
        RaycastHit hit;
        // The ray starts objectHeight above the offset position and reaches down exactly to it.
        if(Physics.Raycast(offset + transform.position + Vector3.up * objectHeight, Vector3.down, out hit, objectHeight, layer, QueryTriggerInteraction.Collide)) {
            if(inWaterTimer <= 0) {
                spawnSplash(hit.point, hit.collider.transform);
            }
            // water trigger
            if(tag == "Player") {
                inWaterTimer = 0.4f;
            } else {
                inWaterTimer = 2f;
            }

            positionDelta = transform.position - oldPosition;
            positionDelta.y = 0;
            // Falls as horizontal speed rises; for example, moving 0.1 per step with maxSpeed 0.25
            // gives 0.6, and faster than maxSpeed gives a negative value.
            percent = (1f - positionDelta.magnitude / maxSpeed);

            useFrequency = frequency;

            // Counts up to frequency, then spawns and restarts. Out of water it keeps counting but
            // stops at frequency, so re-entry after that spawns a ripple on the first wet step.
            if(timer < useFrequency) {
                timer += Time.fixedDeltaTime;
            } else {
                timer = 0f;
                spawnRipple(hit.point);
            }
        } else {
            if(timer < useFrequency) {
                timer += Time.fixedDeltaTime;
            }

            if(inWaterTimer > 0f) {
                inWaterTimer -= Time.fixedDeltaTime;
            }
        }

        oldPosition = transform.position;
    }

    void spawnRipple(Vector3 point) {
        if(ripplePrefab) {
            GameObject rip = Instantiate(ripplePrefab, point + Vector3.up * 0.05f, Quaternion.identity);
            if(alterRippleSpeed) {
                Ripple r = rip.GetComponent<Ripple>();
                // Faster movement gives a shorter expansion: 4 × percent with a floor of 1.5. For
                // example, percent 0.6 gives 2.4, and 0.2 gives 1.5.
                r.expandTime = 4f * percent;
                if(r.expandTime < 1.5f) {
                    r.expandTime = 1.5f;
                }
            }
        }
    }

    void spawnSplash(Vector3 p, Transform t = null) {
        if(splashPrefab) {
            SoundEngine.Event("GeneralSplash", gameObject);

            GameObject splash = Instantiate(splashPrefab, p, Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f));
            splash.transform.localScale *= UnityEngine.Random.Range(0.9f, 1.1f) * splashScale;

            if(EnvironmentMeshControl.instance != null && EnvironmentMeshControl.instance.rippleColor.a > 0) {
                foreach(MeshRenderer renderer in splash.GetComponentsInChildren<MeshRenderer>()) {
                    renderer.material.SetColor("_BloodColor", EnvironmentMeshControl.instance.rippleColor);
                }
            }
            ParticleSystem ps = splash.GetComponent<ParticleSystem>();
            // The global kill plane is used unless dontUseGlobalWaterPlane is set, which the kill
            // plane's forceUseKillPlane overrides. Otherwise the collider hit by the ray becomes
            // the collision plane.
            if(!dontUseGlobalWaterPlane || (WaterArea.waterKillPlane != null && WaterArea.waterKillPlane.forceUseKillPlane)) {
                if(ps && WaterArea.waterKillPlane != null) {

                    var collider = ps.collision;
                    // get global water plane
                    
                    collider.SetPlane(0, WaterArea.waterKillPlane.transform);

                    if(EnvironmentMeshControl.instance != null && EnvironmentMeshControl.instance.rippleColor.a > 0) {
                        foreach(ParticleSystemRenderer renerer in ps.GetComponentsInChildren<ParticleSystemRenderer>()) {
                            renerer.material.SetColor("_Color", EnvironmentMeshControl.instance.rippleColor);
                        }
                    }

                }
            } else {
                if(ps && t) {

                    var collider = ps.collision;
                    collider.SetPlane(0, t);
                    if(EnvironmentMeshControl.instance != null && EnvironmentMeshControl.instance.rippleColor.a > 0) {
                        foreach(ParticleSystemRenderer renerer in ps.GetComponentsInChildren<ParticleSystemRenderer>()) {
                            renerer.material.SetColor("_Color", EnvironmentMeshControl.instance.rippleColor);
                        }
                    }
                }
            }
        }
    }

    void OnDrawGizmos() {
        Gizmos.DrawSphere(offset + transform.position, 0.2f);
        Gizmos.DrawSphere(offset + transform.position + Vector3.up * objectHeight, 0.2f);
    }

    bool shouldCull() {
        // Beyond 40 units from the player the step returns early, so timers and oldPosition are
        // not updated while culled.
        if(Vector3.Distance(transform.position, PlayerGlobal.instance.transform.position) > 40f) {
            return true;
        }

        return false;
    }
}

/*
 * Holds the hit-pause timer and the aim-assist searches used by projectiles. Wait and WaitFrames
 * drop Time.timeScale to 0.01 and store a real-time countdown. Update runs that countdown down
 * with unscaled time and then restores a scale of 1; a later call simply overwrites the countdown.
 * GetHomingVector fans raycasts around a bullet's direction, keeps live, hittable targets that are
 * not crossing its path too fast, and returns a direction toward one of them. GetHomingObject
 * returns the first homing target it meets along a finer fan. Both searches share static buffers,
 * and the pause methods need an instance to exist.
 */
using UnityEngine;

public class GameTools : MonoBehaviour {
    public static GameTools instance;
    private int waitFrames;

    float timer;

    float oldTimeScale;

    void Awake() {
        instance = this;
    }

    private void OnDestroy() {
        if (instance == this)
            instance = null;
    }


    const int MAX_ACTORS = 200;

    /// <summary>
    /// Shared scratch buffers. GetHomingVector fills at most 16 entries per call, and each call
    /// overwrites what the last one left.
    /// </summary>
    static Damageable[] potentialHomingTargets = new Damageable[MAX_ACTORS];
    static RaycastHit[] raycastHits = new RaycastHit[MAX_ACTORS];


    void Start() {
        GameConfig.Load();
        GameConfig.ApplyConfig();
    }

    void Update() {
        if (timer > 0) {
            timer -= Time.unscaledDeltaTime;
            if (timer <= 0) {
                timer = 0;
                SetGameTimeScale(1);
            }
        }
    }

    public static void SetGameTimeScale(float value) {
        Time.timeScale = value;
    }

    static bool isLowEndHardware() {
        return false;
    }

    public static void Wait(float t) {
        if (isLowEndHardware()) {
            // don't do anything on low end hardware
            return;
        }

        instance.oldTimeScale = Time.timeScale;

        SetGameTimeScale(0.01f);
        instance.timer = t;
    }

    public static void WaitFrames(int f) {
        if (isLowEndHardware()) {
            // don't do anything on low end hardware
            return;
        }

        instance.oldTimeScale = Time.timeScale;

        SetGameTimeScale(0.01f);
        // Frames are counted at 60 per second, so WaitFrames(6) pauses for 0.1 real seconds.
        instance.timer = f / 60f;
    }

    public static Vector3 GetHomingVector(Bullet b, Vector3 input, LayerMask layerMask, float homingAngle = 15, float maxDist=50, Damageable.DamageType type = Damageable.DamageType.Standard, float startOffset=0f, Damageable ignore = null) {
        if (b == null) {
            return input;
        }

        const int HOMING_SEARCH = 8;
        // Example: homingAngle 15 gives an increment of 1.875, so the 16 rays sit at ±1.875, ±3.75
        // and so on up to ±15 degrees around input; no ray follows input itself.
        float increment = homingAngle / HOMING_SEARCH;
        float totalAngle = 0;

        Vector3 v;
        RaycastHit hit;

        int numTargets = 0;
        totalAngle = 0;
        for (int i = 0; i < HOMING_SEARCH; ++i) {
            totalAngle += increment;
            for (float j = -1; j < 1.1f; j += 2) {
                v = Quaternion.Euler(0, totalAngle * j, 0) * input;

                // startOffset moves each ray's origin forward along its own direction.
                if (Physics.Raycast(b.transform.position + (v * startOffset), v, out hit, maxDist, layerMask)) {
                    Damageable d = hit.collider.gameObject.GetComponent<Damageable>();
                    if (d != ignore && d && d.IsAlive() && d.homingTarget && d.CanGetHitByDamageType(type)) {
                        // don't home towards enemies that are passing you by too fast
                        Rigidbody rb = d.GetComponent<Rigidbody>();
                        // A tangentSpeed above 12 means the target is moving across the line of
                        // sight too fast to chase.
                        if (rb && tangentSpeed(b.transform.position, d.transform.position, rb.velocity) > 12) {
                            continue;
                        }

                        potentialHomingTargets[numTargets] = d;
                        numTargets++;
                        if (numTargets >= MAX_ACTORS) {
                            break;
                        }
                    }
                }
            }
        }

        Damageable bestTarget = null;
        float bestSoFar = 99999f;

        Vector3 diff;

        for (int i = 0; i < numTargets; ++i) {
            diff = potentialHomingTargets[i].transform.position - b.transform.position;
            // Distances are compared on the horizontal plane only, though the returned direction
            // keeps the height difference.
            diff.y = 0;
            float m = diff.magnitude;

            if (m < bestSoFar) {
                bestTarget = potentialHomingTargets[i];
                bestSoFar = m;
            }
        }

        if (bestTarget != null) {
            diff = bestTarget.transform.position - b.transform.position;

            // Element 0 is the first accepted hit, found on the narrowest ray pair nearest the
            // input direction. The nearest target wins only when it is more than 4 units closer
            // than this one: with the first at 10 units, a nearest at 5 wins, but one at 7 does
            // not.
            Vector3 diffFirst = potentialHomingTargets[0].transform.position - b.transform.position;


            // This prevents weird homing where enemies (like swarm) move away from the player and the
            // direction becomes flipped. Kind of an unfortunate edge case.
            if (diff.magnitude + 4 < diffFirst.magnitude) {
                bestTarget.IsBeingHomedOn(b);
                return diff.normalized;
            }
            else {
                potentialHomingTargets[0].IsBeingHomedOn(b);
                return diffFirst.normalized;
            }
        }
        // With no accepted hit the input direction comes back unchanged, just as it does for a
        // null bullet.
        return input;
    }

    public static Damageable GetHomingObject(Vector3 startPos, Vector3 inputVector, LayerMask layerMask, float homingAngle = 15, float maxDist = 50, float startOffset = 0f, Damageable ignore = null) {
        // The first pass casts along inputVector on both turns of the inner loop, and each later
        // pass widens both sides by homingAngle/64. With 15 degrees, the widest ray sits near
        // 14.77 degrees.
        const int HOMING_SEARCH = 64;
        float increment = homingAngle / HOMING_SEARCH;
        float totalAngle = 0;

        Vector3 v;
        int numRaycasts;

        totalAngle = 0;
        for (int i = 0; i < HOMING_SEARCH; ++i) {
            for (float j = -1; j < 1.1f; j += 2) {
                if (i == 0) {
                    v = inputVector;
                }
                else {
                    v = Quaternion.Euler(0, totalAngle * j, 0) * inputVector;
                }

                numRaycasts = Physics.RaycastNonAlloc(startPos + (v * startOffset), v, raycastHits, maxDist, layerMask);
                if (numRaycasts > 0) {
                    // loop through raycast hits
                    for (int rayCount = 0; rayCount < numRaycasts; ++rayCount) {
                        Damageable d = raycastHits[rayCount].collider.gameObject.GetComponent<Damageable>();
                        // Unlike GetHomingVector, this takes the first homingTarget in the hit
                        // buffer's order, without checking life, damage type or speed.
                        if (d != ignore && d && d.homingTarget) {
                            return d;
                        }
                    }

                }
            }

            totalAngle += increment;
        }

        return null;
    }

    static float tangentSpeed(Vector3 observerPos, Vector3 targetPos, Vector3 targetVelocity) {
        Vector3 realtive = observerPos - targetPos;

        // The unit line from target to observer is turned 90 degrees about the vertical axis, so
        // the dot product measures the target's speed across the line of sight. A target moving 15
        // units per second straight sideways returns 15 and is skipped.
        return Mathf.Abs(Vector3.Dot(targetVelocity, Quaternion.Euler(0, 90, 0) * realtive.normalized));
    }
}

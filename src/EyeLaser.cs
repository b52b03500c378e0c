/*
 * Drives an eye-shaped laser trap from two keys. While startKey is unlocked, the eye wakes through
 * an animator trigger. When the wake animation reports back through Anim_WokeUp, the eye unlocks
 * its own key and starts tracking the player in LateUpdate. Relocking startKey puts it to sleep:
 * it turns back to its start angle and then replays the sleep animation. Unlocking endKey kills it
 * by handing its child rigidbodies to physics. The emission glow ramps up while the eye is awake
 * and alive and fades otherwise, and the first laser shot after waking pushes the eye bone back
 * with a short recoil.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class EyeLaser : MonoBehaviour
{
    SkinnedMeshRenderer[] renderers;
    Animator anim;

    public Color glowColor;
    public float maxGlow = 2;
    BaseKey startedKey;
    TrapLaser laserBeam;
    Material baseMaterial;

    public BaseKey startKey;
    public BaseKey endKey;

    bool alive = true;

    float recoil;
    float glowPower;

    bool awake;
    bool action;
    float angle;
    float elevationAngle;
    float startAngle;
    public float rotationTime;
    public Transform eyeBone;
    public float extraElevationAngle;

    Rigidbody[] bodies;
    RangedActivationCheck rCheck;
    bool recoiled;

    bool sleepanim;

    // Start is called before the first frame update
    void Start()
    {
        sleepanim = true;
        rCheck = GetComponent<RangedActivationCheck>();
        renderers = GetComponentsInChildren<SkinnedMeshRenderer>();
        // The first renderer's shared material is copied, and the copy replaces it only on
        // renderers using that same material. Glow changes then affect this eye alone, and
        // OnDestroy frees the copy.
        Material sharedBase = renderers[0].sharedMaterial;
        baseMaterial = new Material(sharedBase);
        for (int i = 0; i < renderers.Length; i++)
        {
            if (renderers[i].sharedMaterial == sharedBase)
            {
                renderers[i].sharedMaterial = baseMaterial;
            }
        }
        // glowPower is zero here, so the emission starts black.
        baseMaterial.SetColor("_EmissionColor", glowColor * glowPower);
        bodies = GetComponentsInChildren<Rigidbody>();
        anim = GetComponent<Animator>();
        anim.keepAnimatorControllerStateOnDisable = true;
        startedKey = GetComponent<BaseKey>();
        laserBeam = GetComponentInChildren<TrapLaser>();
    }

    void wake()
    {
        if (!awake)
        {
            sleepanim = false;
            awake = true;
            anim.SetTrigger("wake");
        }
    }

    void sleep()
    {
        if (awake)
        {
            awake = false;
            action = false;
            // The eye's own key is relocked whenever it sleeps or dies, undoing the unlock made in
            // Anim_WokeUp.
            startedKey.Lock();
            Debug.Log("SET BACK TO SLEEPEPEPEPEPEPEPEPEPEPEP");
        }
    }

    void die()
    {
        if (alive)
        {
            dropPhysics();
            alive = false;
            action = false;
            startedKey.Lock();
        }
    }

    void FixedUpdate()
    {
        // endKey is checked before startKey. Once die clears alive, the wake and sleep handling
        // below stops for good.
        if (endKey && endKey.IsUnlocked())
        {
            die();
        }

        if (startKey && alive)
        {
            if (startKey.IsUnlocked())
            {
                wake();
            }
            else
            {
                sleep();
            }
        }

        // recoiled is cleared only in Anim_WokeUp, so the recoil happens once per wake. It decays
        // at 2 units per second, so the starting 0.5 reaches zero in 0.25 seconds.
        if (!recoiled)
        {
            if (laserBeam && laserBeam.IsLaserFiring())
            {
                recoiled = true;
                recoil = 0.5f;
            }
        }

        if (recoil > 0)
        {
            recoil -= Time.fixedDeltaTime / 0.5f;
        }
    }

    void LateUpdate()
    {
        if (action)
        {
            Vector3 dif = PlayerGlobal.instance.transform.position - eyeBone.position;
            // Yaw comes from atan2 of x and z plus a 90 degree offset. For elevation, a player
            // level with the eye gives an angle of 90 to up, so the result is 0 before
            // extraElevationAngle is subtracted.
            float targetAngle = Mathf.Atan2(dif.x, dif.z) * Mathf.Rad2Deg + 90;
            float targetElevation = Vector3.Angle(dif.normalized, Vector3.up) - 90 - extraElevationAngle;

            // Each frame moves a fraction of the remaining yaw. The elevation uses a fixed 0.2
            // instead of rotationTime.
            angle = Mathf.LerpAngle(angle, targetAngle, Time.deltaTime / rotationTime);
            elevationAngle = Mathf.LerpAngle(elevationAngle, targetElevation, Time.deltaTime / 0.2f);

            eyeBone.localPosition -= Vector3.right * recoil;
            eyeBone.rotation = Quaternion.Euler(0, angle, elevationAngle);
        }
        else if (alive && !awake && !sleepanim)
        {
            // This parses as (deltaTime / rotationTime) * 2, so the eye returns to its start angle
            // twice as fast as it tracks.
            angle = Mathf.LerpAngle(angle, startAngle, Time.deltaTime / rotationTime*2);
            eyeBone.rotation = Quaternion.Euler(0, angle, elevationAngle);

            // Once the eye is within 5 degrees of its start angle, the sleep animation is
            // requested, and the sleepanim flag stops this branch.
            if (Mathf.Abs(Mathf.DeltaAngle(angle, startAngle)) <= 5)
            {
                restartSleepAnim();
            }
        }
        updateGlow();
    }

    void OnDestroy()
    {
        if (baseMaterial)
        {
            Destroy(baseMaterial);
        }
    }

    void restartSleepAnim()
    {
        if (!sleepanim)
        {
            sleepanim = true;
            anim.SetTrigger("sleep");
        }
    }

    public void Anim_WokeUp()
    {
        // If the eye was put back to sleep during the wake animation, it replays the sleep
        // animation instead of starting to track.
        if (awake)
        {
            recoiled = false;
            action = true;
            // The angle recorded here is the one the eye returns to when it goes back to sleep.
            startAngle = angle = eyeBone.eulerAngles.y;
            Debug.Log("UNLOCK ANIM FINISHED");
            startedKey.Unlock();
        }
        else
        {
            restartSleepAnim();
        }
    }

    void updateGlow()
    {
        if (awake && alive)
            {
            // The glow rises 2 units per second and falls 0.5 per second. With maxGlow 2, lighting
            // up takes about one second and fading takes four.
            if (glowPower < maxGlow)
            {
                glowPower += Time.deltaTime / 0.5f;
                baseMaterial.SetColor("_EmissionColor", glowColor * glowPower);
            }
        }
        else
        {
            if (glowPower > 0)
            {
                glowPower -= Time.deltaTime / 2f;
                baseMaterial.SetColor("_EmissionColor", glowColor * glowPower);
            }
        }
    }
    bool dropped;
    /// <summary>
    /// Turns off the animator and makes every child rigidbody non-kinematic so the eye collapses.
    /// The dropped flag keeps this to a single run.
    /// </summary>
    void dropPhysics()
    {
        if (!dropped)
        {
            anim.enabled = false;
            if (rCheck)
            {
                rCheck.ClearAnimator();
            }
            dropTween = 0;
            dropped = true;
            for (int i = 0; i < bodies.Length; i++)
            {
                bodies[i].isKinematic = false;
            }
        }
    }
    float dropTween;
}

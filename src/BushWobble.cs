/*
 * Rocks a bush about a horizontal axis when a rigidbody moves through its trigger, and fades in a
 * DynamicBone's weight after start. Contact resets timer to 1 and picks the axis perpendicular to
 * the mover's horizontal velocity. Update then runs timer down over wobbleTime seconds and applies
 * a sine rotation on top of the starting rotation, scaled by the strength curve and the mover's
 * speed.
 */
using UnityEngine;

public class BushWobble : MonoBehaviour
{
    public float wobbleSpeed;
    public float wobbleTime;
    public AnimationCurve wobbleStrengthCurve;
    public float maxAngle;
    
    float timer;
    float sineValue;
    Vector3 direction;
    Quaternion initialRot;

    // dynamic bone config
    public float windFreq;
    float windTimer;

    public float dynamicBoneTweenInTime;
    float dBoneDelay = 1f;
    DynamicBone dBone;
    float dBoneDampTarget;
    float dBoneTween;

    public string soundId = "BushWiggle";

    // Start is called before the first frame update
    void Start()
    {
        initialRot = transform.rotation;
        dBone = GetComponent<DynamicBone>();

        if(dBone && dynamicBoneTweenInTime > 0f)
        {
            dBone.SetWeight(0f);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(timer > 0f)
        {
            timer -= Time.deltaTime / wobbleTime;
            
            sineValue += Time.deltaTime * wobbleSpeed;

            // Speed scales the swing: a mover at 5 units per second gives a factor of 0.5; only
            // the upper bound is clamped, at 1, which means maxAngle.
            float x = Mathf.Sin(sineValue) * wobbleStrengthCurve.Evaluate(timer) * direction.magnitude * 0.1f;
            // limit to 1      
            if(x > 1f)
            {
                x = 1f;
            }

            transform.rotation = Quaternion.AngleAxis(x * maxAngle, direction.normalized) * initialRot;
        }

        if(dBone && dynamicBoneTweenInTime > 0f)
        {
            if(dBoneDelay > 0f)
            {
                dBoneDelay -= Time.deltaTime;
                // The weight stays 0 for the first second, then climbs over dynamicBoneTweenInTime
                // seconds; Lerp clamps it at 1.
                return;
            }

            dBoneTween += Time.deltaTime / dynamicBoneTweenInTime;
            dBone.SetWeight(Mathf.Lerp(0f, 1f, dBoneTween));
        }
    }

    void OnTriggerStay(Collider other)
    {
        Rigidbody bod = other.GetComponent<Rigidbody>();
        if(bod)
        {
            velocity = bod.velocity;
            velocity.y = 0f;

            if(velocity.magnitude > 0.1f)
            {
                // Turning the velocity 90 degrees about Y gives the axis that tilts the bush along
                // the line of travel.
                direction = Quaternion.Euler(0f, 90f, 0f) * bod.velocity;
                direction.y = 0f;

                if(timer <= 0f)
                {
                    sineValue = 0f;
                }

                // Contact resets timer to 1 on every physics step, so the sound only plays when
                // contact starts after the timer has fallen to 0.75, at least a quarter of
                // wobbleTime after the last contact.
                if(timer <= 0.75f && soundId != "")
                {
                    SoundEngine.Event(soundId, gameObject);
                }

                timer = 1f;
            }
        }
    }

    Vector3 velocity;
    void move(Vector3 v)
    {
        // remove y
        v.y = 0f;
        velocity = v;

        if(velocity.magnitude > 0.1f)
        {
            direction = Quaternion.Euler(0f, 90f, 0f) * velocity;
            direction.y = 0f;

            if(timer <= 0f)
            {
                sineValue = 0f;
            }

            if(timer <= 0.75f && soundId != "")
            {
                SoundEngine.Event(soundId, gameObject);
            }

            timer = 1f;
        }
    }
}

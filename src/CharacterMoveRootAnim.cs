/*
 * Drives the animator's "speed" parameter from movement input and turns the character toward its
 * input direction. applyVelocity sets only the vertical part of the Rigidbody velocity, unless
 * force also passes v to the base. Update is overridden empty. Speed changes are scaled by
 * fixedDeltaTime, so TakeMovementInput, Decelerate and Stop each change speed by one fixed step's
 * worth per call. FootUp sets a flag that changes the turn rate while a foot is down.
 */
using UnityEngine;

public class CharacterMoveRootAnim : CharacterMovementControl
{
    protected Animator anim;
    public float turningTime = 1;
    public float footDownModifier = 1;
    bool footUp = true;
    protected float speed = 0;
    public float randomisedRange = 0;

    protected override void Start()
    {
        base.Start();
        anim = GetComponentInChildren<Animator>();
        if (randomisedRange > 0)
        {
            // With randomisedRange 0.1, each factor falls in [0.9, 1.1], so acceleration and
            // maxSpeed vary per instance.
            float random = UnityEngine.Random.Range(-randomisedRange, randomisedRange);
            acceleration *= 1 + random;
            random = UnityEngine.Random.Range(-randomisedRange, randomisedRange);
            maxSpeed *= 1 + random;
        }
    }
    private void OnDisable()
    {
        if (anim)
            anim.enabled = false;
    }
    private void OnEnable()
    {
        if (anim)
            anim.enabled = true;
    }
    protected override void Update()
    {
        
    }

    public override void TakeMovementInput(Vector3 inputVector, float accelMulti = 1)
    {
        inputVector *= speedMultiplier;

        if (inputVector.magnitude > 0)
        {
            // Speed rises by acceleration per second of fixed time and is capped at maxSpeed.
            speed += acceleration * Time.fixedDeltaTime;
            if (speed > maxSpeed)
            {
                speed = maxSpeed;
            }

            base.TakeMovementInput(inputVector,accelMulti);
            lookDirection(inputVector.normalized);
        }
        else
        {
            // With no input, speed falls by 2 units per second and stops at 0.
            speed -= Time.fixedDeltaTime*2;
            if (speed <= 0)
            {
                speed = 0;
                
            }
        }
        anim.SetFloat("speed", speed);
    }

    public void Decelerate(float rate=2)
    {
        speed -= Time.fixedDeltaTime*rate;
        if (speed <= 0)
        {
            speed = 0;

        }
        anim.SetFloat("speed", speed);
    }

    public void Stop()
    {
        speed = 0;
        anim.SetFloat("speed", speed);
    }

    protected override void applyVelocity(Vector3 v, bool force=false)
    {
        var rb = GetComponent<Rigidbody>();
        var vel = rb.velocity;
        // The body's existing horizontal velocity is kept; only the vertical part comes from v.
        vel.y = v.y;
        rb.velocity = vel;
        if (force)
        {
            base.applyVelocity(v, false);
        }
    }

    //lerp the rotation to face them where they are moving towards
    protected void lookDirection(Vector3 v)
    {
        if (shouldUpdateRotation)
        {
            float r = turningTime;
            if (!footUp)
            {
                // With turningTime 1 and footDownModifier 2, r becomes 0.5, which doubles the turn
                // fraction per step.
                r = turningTime / footDownModifier;
            }
            UpdateRotation(Time.fixedDeltaTime / r, v,defaultRotationOffset);
        }
    }

    public void TurnTorwards(Vector3 p)
    {
        lookDirection((p - transform.position).normalized);
    }

    public override void SetVelocity(Vector3 v)
    {
        base.SetVelocity(v);
    }

    public void FootUp(int value)
    {
        // Any nonzero value counts as up.
        footUp = value == 0 ? false : true;
    }
}

/*
 * Implements a hold-to-charge flying dash on top of CharacterMovementControl. Charge is called
 * repeatedly while held; it raises charge toward 1 and lowers max speed as charge grows. Release
 * launches the dash if charge is at least 0.9, and otherwise ends through EndDash. While dashing,
 * FixedUpdate keeps the effects running, decays the launch burst and ends the dash once the body
 * slows. Start stores maxSpeed and slowDownMultiplier as the baselines that EndDash restores.
 */
using UnityEngine;

public class ChargeDashPower : MonoBehaviour
{
    public ParticleSystem particles;
    public float speedMultiplier = 2f;
    /// <summary>
    /// Seconds of holding needed for full charge. At 60 fps, with one call per frame, each call
    /// adds about 0.067, and charge caps at 1 after about 15 calls.
    /// </summary>
    private float chargeTime = 0.25f;

    CharacterMovementControl movement;
    private Rigidbody body;
    private float baseSpeed;
    private float baseFriction;
    private bool isDashing;
    PlayerAnimation animationControl;
    private float burstMultiplier;
    Vector3 oldPos;
    Vector3 difference;
    private FeatherParticleController feathers;
    private AILookAtIK lookIk;


    void Start()
    {
        movement = GetComponent<CharacterMovementControl>();
        animationControl = GetComponentInChildren<PlayerAnimation>();
        body = GetComponent<Rigidbody>();
        feathers = GetComponentInChildren<FeatherParticleController>();
        lookIk = PlayerGlobal.instance.GetComponentInChildren<AILookAtIK>();
        baseSpeed = movement.maxSpeed;
        baseFriction = movement.slowDownMultiplier;
    }

   

   
    private void FixedUpdate()
    {

        
        if (isDashing)
        {
            var em = particles.emission;
            em.rateOverDistance = 3f;

            if(feathers)
            {
                feathers.Emit(0.2f, 0.4f, 0.6f);
            }

            movement.acceleration = 1.6f;
            movement.slowDownMultiplier = 0.95f;


            difference = transform.position - oldPos;
            oldPos = transform.position;
            // The dash ends when speed falls below the normal max, or when the body moved less
            // than 0.35 units this step. Neither check applies until the burst has decayed to 1.
            if (body.velocity.magnitude < baseSpeed || difference.magnitude < 0.35f)
            {

                if (burstMultiplier <= 1)
                {
                    Debug.Log("End dash velocity too low");
                    EndDash();
                }
            }

            if (burstMultiplier > 1)
            {
                // The burst falls by 2 per second, so the launch value of 2 reaches 1 after 0.5
                // seconds. Max speed eases from baseSpeed × speedMultiplier × 2 down to × 1.
                burstMultiplier -= Time.fixedDeltaTime * 2f;
                if (burstMultiplier < 1)
                {
                    burstMultiplier = 1;
                }
                movement.maxSpeed = baseSpeed * speedMultiplier * burstMultiplier;
            }

        }
        else
        {
            movement.acceleration = 3.5f;
            movement.slowDownMultiplier = 0.8f;
            var em = particles.emission;
            em.rateOverDistance = 0f;
        }
    }


    void lookAtDirection(float power = 0)
    {
        var v = movement.GetInputVector();
        if (v.magnitude > 0.1f)
        {
            if(lookIk == null)
            {
                lookIk  = PlayerGlobal.instance.GetComponentInChildren<AILookAtIK>();
            }
            // Aims the IK 1 unit up and 4 units out along the input direction. Input weaker than
            // 0.1 leaves the current target unchanged.
            lookIk.LookAt(transform.position + Vector3.up + v.normalized * 4f, power);
        }
    }

    public void Charge()
    {
        charge = charge + Time.deltaTime / chargeTime;
        if (charge >= 1)
        {
            charge = 1;
        }

        if (charge > 0.2f)
        {
            animationControl.SetBool("prep_fly", true);
            // Above 0.2 charge, max speed shrinks linearly. For example, charge 0.75 leaves a
            // quarter of baseSpeed, and full charge gives 0.
            movement.maxSpeed = baseSpeed * (1 - charge);
        }

        lookAtDirection(charge);
    }

    public void Release()
    {
        if (charge >= 0.9f)
        {
            lookAtDirection();
            isDashing = true;
            charge = 0;
            burstMultiplier = 2f;
            animationControl.SetBool("prep_fly", false);
            animationControl.SetFlying(true);
            movement.maxSpeed = baseSpeed * speedMultiplier * burstMultiplier;
            // The launch direction comes from Buttons.LocalAxis3, not from the movement input. The
            // requested velocity is maxSpeed × burst, which is baseSpeed × speedMultiplier × 4 at
            // launch.
            var v = Buttons.LocalAxis3().normalized;

            
            ScreenShake.ShakeVector(v, scale:20f, noiseScale: 8, reduction:-1);
            movement.SetVelocity(v * movement.maxSpeed * burstMultiplier);
            

            // The movement velocity is copied to the Rigidbody so the body moves at launch speed
            // in this same step.
            body.velocity = movement.GetVelocity();
            movement.slowDownMultiplier = 0.95f;
        }
        else
        {
            EndDash();
        }

    }

    float charge = 0f;
    public bool IsDashing()
    {
        return isDashing;
    }

    public bool ShowWeapon()
    {
        return charge > 0.1f || isDashing;
    }

    public void EndDash()
    {
        animationControl.SetFlying(false);
        animationControl.SetBool("prep_fly", false);
        lookAtDirection();
        movement.slowDownMultiplier = baseFriction;
        isDashing = false;
        charge = 0;
        movement.maxSpeed = baseSpeed;
    }


}

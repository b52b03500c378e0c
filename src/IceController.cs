/*
 * Slides a character on ice. It keeps a slide velocity of its own that carries on after steering,
 * rolls and knocks, losing (1 - friction) of itself each physics step, and hands it to the
 * character's movement control as slip, so steering only slowly bends the slide.
 */
using UnityEngine;

public class IceController : MonoBehaviour
{
    public float friction = 0.985f;
    public float slipFactor = 0.85f;
    public float grip = 0.04f;
    public float rollGripTime = 0.3f;

    CharacterMovementControl movement;
    Vector3 velocity;
    float hookshotTimer;
    float rollTimer;

    void Start()
    {
        movement = GetComponent<CharacterMovementControl>();
    }

    void FixedUpdate()
    {
        if (!movement)
            return;

        Vector3 steer = movement.GetVelocity();
        steer.y = 0f;

        if (hookshotTimer > 0f || rollTimer > 0f)
        {
            // The hookshot pull and the roll drive the character themselves; the slide picks up
            // from their motion afterwards.
            hookshotTimer -= Time.fixedDeltaTime;
            rollTimer -= Time.fixedDeltaTime;
            velocity = steer;
            movement.SetSlipFactor(0f);
            movement.SetSlipVelocity(Vector3.zero);
            return;
        }

        // Steering pushes the slide a little each step, never past the faster of the two; without
        // it the slide only loses its friction share.
        float cap = Mathf.Max(velocity.magnitude, steer.magnitude);
        velocity += steer * grip;
        if (velocity.magnitude > cap)
            velocity = velocity.normalized * cap;
        velocity *= friction;

        movement.SetSlipFactor(slipFactor);
        movement.SetSlipVelocity(velocity * slipFactor);
    }

    public void DoRoll()
    {
        rollTimer = rollGripTime;
    }

    // Called every physics step while the hookshot pulls the player.
    public void SetIsHookShotting()
    {
        hookshotTimer = Time.fixedDeltaTime * 2f;
    }

    public Vector3 GetVelocity()
    {
        return velocity;
    }

    public void SetVelocity(Vector3 v)
    {
        velocity = v;
    }
}

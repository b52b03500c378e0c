/*
 * Moves an object toward a target each physics step. It either eases straight onto the target, or
 * accelerates with decaying velocity while held just above the player's height and grows its scale
 * in. A null target is replaced by the player's transform. EmitSparks fires the child particle
 * systems, and InDeathRange tests horizontal proximity.
 */
using UnityEngine;

public class AccelerationAim : MonoBehaviour
{
    public Transform target;
    public float acceleration;
    public float friction = 0.95f;
    public float deathRange;
    public bool hardTrack;

    private Vector3 velocity;
    private ParticleSystem[] particles;
    private float scale;
    private Vector3 vScale;

    void Start()
    {
        particles = GetComponentsInChildren<ParticleSystem>();
    }

    void FixedUpdate()
    {
        // Applies the previous step's scale times 3, so a hard-tracking object shrinks to zero
        // from the next step on.
        vScale.x = vScale.y = vScale.z = scale * 3;
        transform.localScale = vScale;

        if (target == null)
        {
            target = PlayerGlobal.instance.transform;
        }

        if (hardTrack)
        {
            scale = 0.0f;
            transform.position = Vector3.Lerp(transform.position, target.position, 5.0f * Time.fixedDeltaTime);
        }
        else
        {
            // Scale eases toward 1 at rate 4 per second, so the applied size approaches 3.
            scale = Mathf.Lerp(scale, 1.0f, Time.fixedDeltaTime * 4);
            var vNorm = target.position - transform.position;
            // velocity is a per-step displacement added straight to the position without scaling
            // by time again.
            velocity += vNorm.normalized * acceleration * Time.fixedDeltaTime;
            transform.position += velocity;
            transform.position = new Vector3(transform.position.x, PlayerGlobal.instance.transform.position.y + 0.2f, transform.position.z);
        }

        // Decays velocity each step by friction times the step time; with the default 0.95 and a
        // 0.02 step, about 1.9% is lost per step.
        velocity = Vector3.Lerp(velocity, Vector3.zero, Time.fixedDeltaTime * friction);
    }

    public void EmitSparks(int count, float angle = 0)
    {
        for (int i = 0; i < particles.Length; ++i)
        {
            particles[i].transform.localRotation = Quaternion.Euler(-60, angle, 0);
            particles[i].Emit(count);
        }
    }

    public bool InDeathRange(Vector3 p)
    {
        var vNorm = transform.position - p;
        vNorm.y = 0;
        // Height is ignored, so the test is a horizontal circle of radius deathRange.
        return vNorm.magnitude < deathRange;
    }
}

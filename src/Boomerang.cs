/*
 * A thrown projectile flies flat across the ground from where it is launched. Once it passes
 * maxDistance it slows and hovers, then steers back toward the thrower's transform and is caught
 * within 3 units. Throw must run before the first FixedUpdate, because body is only fetched there.
 * FixedUpdate drives the phase machine and keeps the particles on the ground, while Update only
 * spins the object. A wall ahead sends it straight to Returning. If the thrower goes missing, the
 * phase drops to None, which shrinks the object along killCurve and then destroys it.
 */
using UnityEngine;

public class Boomerang : MonoBehaviour
{
    public float spinSpeed = 1f;
    /// <summary>
    /// Seconds spent hovering before the return starts; timer counts up against it.
    /// </summary>
    public float waitTime = 0f;
    public float maxDistance = 20f;
    public float throwSpeed = 1f;

    public enum BoomerangePhase { None, Thrown, Hover, Returning }
    private BoomerangePhase phase = BoomerangePhase.None;
    private Rigidbody body;
    private Transform returnToTransform;
    private Vector3 targetPos;
    /// <summary>
    /// Throw resets this to 0 when the hover count begins.
    /// </summary>
    private float timer = 1f;

    private MeshRenderer mesh;
    private ParticleSystem particles;
    private bool rightSwing = false;
    private float spinAngle;
    private Vector3 startPos;

    private Vector3 targetOffset;
    private Vector3 velocity;

    private Vector3 oldPos;

    /// <summary>
    /// Progress from 0 to 1 of the shrink-out in the None phase.
    /// </summary>
    private float killTween;
    public AnimationCurve killCurve;
    /// <summary>
    /// Set by catchBoomer or at the end of the shrink; the next step destroys the object before
    /// doing anything else.
    /// </summary>
    bool destroy;

    void Start()
    {
        mesh = GetComponentInChildren<MeshRenderer>();
        particles = GetComponentInChildren<ParticleSystem>();
    }

    /// <summary>
    /// The flight direction is flattened to XZ, so a target above or below only sets the heading.
    /// For example, a target offset of (3,5,4) gives a velocity of (0.6,0,0.8) times throwSpeed.
    /// </summary>
    public void Throw(Transform from, Vector3 to, float initialAngle = 0f)
    {
        phase = BoomerangePhase.Thrown;
        startPos = transform.position;
        spinAngle = initialAngle;
        timer = 0f;
        returnToTransform = from;
        Vector3 dir = to - startPos;
        dir.y = 0f;
        body = GetComponent<Rigidbody>();
        body.velocity = dir.normalized * throwSpeed;
        updateSpin();
    }

    void Update()
    {
        updateSpin();
    }

    void updateParticles()
    {
        RaycastHit hit;
        // Within 3 units of ground, the particles snap to the hit point; otherwise they stay where
        // they are.
        if (particles && Physics.Raycast(transform.position, Vector3.down, out hit, 3f, Globals.instance.solidLayers))
        {
            particles.transform.position = hit.point;
        }
    }

    void FixedUpdate()
    {
        step();
        updateParticles();
    }

    void step()
    {
        if (destroy)
        {
            Destroy(gameObject);
            return;
        }

        // Runs before the switch, so a wall hit on this step already counts as Returning.
        checkCollisions();

        if (returnToTransform == null)
        {
            phase = BoomerangePhase.None;
        }

        switch (phase)
        {
            case BoomerangePhase.Thrown:
                // Distance is measured on XZ only. With maxDistance 20, a position 21 units out
                // switches to Hover.
                Vector3 totalDiff = startPos - transform.position;
                totalDiff.y = 0f;
                if (totalDiff.magnitude > maxDistance)
                {
                    phase = BoomerangePhase.Hover;
                    break;
                }

                if (returnToTransform == null)
                {
                    phase = BoomerangePhase.None;
                    break;
                }
                break;

            case BoomerangePhase.Hover:
                // Loses 5% of its speed each physics step; after 20 steps about 36% is left
                // (0.95^20).
                body.velocity *= 0.95f;

                timer += Time.fixedDeltaTime;
                if (timer >= waitTime)
                {
                    phase = BoomerangePhase.Returning;
                }
                break;

            case BoomerangePhase.Returning:
                if (returnToTransform != null)
                {
                    Vector3 d = returnToTransform.position - transform.position;
                    d.y = 0f;
                    // Accelerates toward the thrower at 20 units/s², then damps by 2% and caps at
                    // throwSpeed. This bends the path round instead of snapping straight back.
                    body.velocity += d.normalized * Time.fixedDeltaTime * 20f;
                    body.velocity *= 0.98f;

                    if (body.velocity.magnitude > throwSpeed)
                    {
                        body.velocity = body.velocity.normalized * throwSpeed;
                    }

                    if (d.magnitude < 3f)
                    {
                        catchBoomer();
                    }
                }

                break;

            case BoomerangePhase.None:

                // Scale is read from killCurve as killTween climbs; at 1 or more the object is
                // destroyed.
                if (killTween < 1f)
                {
                    killTween += Time.deltaTime;
                    transform.localScale = killCurve.Evaluate(killTween) * Vector3.one;
                    if (killTween >= 1f)
                    {
                        destroy = true;
                        Destroy(gameObject);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Tells the thrower the boomerang is back and detaches the particles so they outlive it. A
    /// TimedDelete on them gets 3 s, and their emission stops. The object itself goes on the next
    /// step.
    /// </summary>
    void catchBoomer()
    {
        if (returnToTransform)
        {
            returnToTransform.SendMessage("MSG_BoomReturn");
        }
        particles.transform.SetParent(null);
        var del = particles.gameObject.GetComponent<TimedDelete>();
        if (del)
        {
            del.timer = 3f;
        }
        particles.Stop();
        destroy = true;
        phase = BoomerangePhase.None;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            Damageable dmg = other.GetComponent<Damageable>();
            if (dmg)
            {
                // Damage comes from the thrower's position while one exists, otherwise from the
                // boomerang's own.
                Vector3 origin = returnToTransform ? returnToTransform.position : transform.position;
                dmg.ReceiveDamage(1f, 2f, origin, transform.position);
            }
        }
    }

    void updateSpin()
    {
        // spinSpeed is in turns per second: at 1 it spins 360 degrees each second.
        spinAngle += Time.deltaTime * 360f * spinSpeed;
        transform.localRotation = Quaternion.Euler(0, spinAngle, 0);
    }

    void checkCollisions()
    {
        // Skipped when the boomerang is nearly still, since its velocity then gives no usable
        // direction.
        if (body.velocity.magnitude > 0.1f)
        {
            if (Physics.Raycast(transform.position, body.velocity.normalized, 2f, Globals.instance.solidLayers))
            {
                // Setting timer to waitTime marks the hover as done; zeroing velocity makes the
                // return build up from rest.
                timer = waitTime;
                phase = BoomerangePhase.Returning;
                body.velocity *= 0f;
            }
        }
    }
}

/*
 * Companion drone that moves around a master transform, building its own velocity and writing it
 * to the Rigidbody each fixed step. In Idle it drifts back to its starting offset from the master.
 * In DecideAttack it orbits for 2 seconds, then returns to Idle. In Shoot and Attack it orbits and
 * fires at the player, two or four shots respectively, then switches to DecideAttack. SetState
 * sets the timer and shot count each state starts with.
 */
using UnityEngine;

public class AI_Drone : AI_Brain
{
    public Transform master;
    public float minOrbit;
    public float maxOrbit;
    public float floatHeight;
    public float friction;
    public float accel;
    public GameObject bulletPrefab;
    private float dirMod = 1f; 
    private int shotCount;
    public float timeBetweenShots;
    private Vector3 startOffset;
    private Vector3 velocity;
    private Vector3 pos;
    public float stickyPower = 1f;

    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
        // The offset is taken once at Start, so Idle holds this position relative to wherever the
        // master moves.
        startOffset = transform.position - master.position;
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        if (stateTimer > 0) stateTimer -= Time.deltaTime;

        switch (GetState())
        {
            case AIState.Idle:
                returnToMaster();
                break;

            case AIState.DecideAttack:
                orbitMaster();
                if (stateTimer <= 0) SetState(AIState.Idle);
                break;

            case AIState.Shoot:
                orbitMaster();
                // The first shot comes 1 second after entering the state, then one every
                // timeBetweenShots.
                if (stateTimer <= 0)
                {
                    shoot();
                    stateTimer = timeBetweenShots;
                }
                if (shotCount >= 2) SetState(AIState.DecideAttack);
                break;

            case AIState.Attack:
                orbitMaster();
                if (stateTimer <= 0)
                {
                    shoot();
                    stateTimer = timeBetweenShots;
                }
                if (shotCount >= 4) SetState(AIState.DecideAttack);
                break;
        }

        updatePhysics();
    }

    public override bool SetState(AIState newState)
    {
        bool changed = base.SetState(newState);
        if (changed)
        {
            switch (GetState())
            {
                case AIState.Idle:
                    shotCount = 0;
                    break;

                case AIState.DecideAttack:
                    stateTimer = 2f;
                    shotCount = 0;
                    break;

                case AIState.Shoot:
                case AIState.Attack:
                    stateTimer = 1f;
                    break;
            }
        }

        return changed;
    }

    void orbitMaster()
    {
        Vector3 diff = master.position - transform.position;
        if (diff.magnitude > maxOrbit)
        {
            // Beyond maxOrbit the pull grows with distance. Inside minOrbit the push outward is a
            // constant accel. In between, the push is perpendicular to the master direction, which
            // makes the drone circle.
            velocity += diff * 0.1f * accel;
        }else if (diff.magnitude < minOrbit)
        {
            velocity += -diff.normalized * accel;
        } else
        {
            velocity += Quaternion.Euler(0, 90 * dirMod, 0) * diff.normalized * accel;
        }
    }

    void returnToMaster()
    {
        Vector3 diff = (master.position + startOffset) - transform.position;
        velocity += diff * 0.1f * accel;
        // v is 1 at the target, 0.5 at 2.5 units and 0 at 5. Beyond 5 it is negative and
        // Vector3.Lerp clamps it to 0, leaving only the velocity pull.
        float v = 1 - (diff.magnitude / 5f);
        transform.position = Vector3.Lerp(transform.position, master.position + startOffset, Time.fixedDeltaTime * stickyPower * v);
    }

    void updatePhysics()
    {
        velocity.y = 0;
        // friction multiplies velocity every fixed step, so 0.9 keeps 90%; vertical velocity is
        // zeroed first.
        velocity *= friction;
        body.velocity = velocity;
    }

    void shoot()
    {
        shotCount++;
        Bullet _b = Instantiate(bulletPrefab, transform.position + transform.forward, Quaternion.identity).GetComponent<Bullet>();
        if (_b)
        {
            Vector3 shootDir = PlayerGlobal.instance.transform.position - master.position;
            Vector3 rightDir = master.position - transform.position;
            // dot reflects which side of the firing line the drone is on, and the aim is yawed by
            // up to 50 degrees by that amount.
            float dot = Vector3.Dot(rightDir.normalized, Quaternion.Euler(0, 90, 0) * -shootDir.normalized);
            Debug.Log("dot: " + dot);
            shootDir = Quaternion.Euler(0, 50f * dot, 0) * shootDir.normalized;
            shootDir = shootDir.normalized;
            _b.Shoot(shootDir, 1f);
        }
    }
}

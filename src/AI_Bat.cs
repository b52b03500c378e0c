/*
 * Flying enemy brain. It wanders around its spawn point until it sees the player, then chases, and
 * after a random delay within attack range plays a bite animation whose events open and close a
 * damage window. moveToPoint does not steer straight at a target: the bat keeps yawing and flips
 * its turn direction when the target lies far to one side, while rising or sinking to match
 * height. FixedUpdate runs the state logic, SetState seeds timers and triggers, and LateUpdate
 * sphere-casts for the player while damage frames are active.
 */
using System;
using UnityEngine;

public class AI_Bat : AI_Brain
{
    public float turnSpeed = 120;
    private float realTurnSpeed;
    public float turnAccel = 20;
    private float angle;
    private Vector3 spawnPos;
    public float maxWanderRange;
    private float wanderChangeTimer;
    private Vector3 wanderPoint;
    private float attackTimer;
    public float attackRange = 3;
    public float maxAttackWaitTime = 2.5f;
    RaycastHit[] hits = new RaycastHit[20];
    private float anim_speed;
    private Vector3 lastSeenPos;
    private float backupAttackTimer;
    private bool moveToggle;
    private float toggleTimer;
    private bool didMove;

    private bool damaging;
    private bool dmgCooldown;
    private bool aiming;

    protected override void Start()
    {
        base.Start();

        angle = transform.rotation.eulerAngles.y;
        wanderPoint = transform.position;
        realTurnSpeed = UnityEngine.Random.Range(-turnSpeed, turnSpeed);
        // Integer Random.Range excludes 100, so the first turn direction is chosen with 49 chances
        // in 100.
        if (UnityEngine.Random.Range(0, 100) > 50) moveToggle = true;

        anim_speed = UnityEngine.Random.Range(0.8f, 1.1f);
        anim.SetFloat("anim_speed", anim_speed);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Speed 0 freezes the Animator while disabled, and OnEnable restores it to 1.
        if (anim) anim.speed = 0f;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (anim) anim.speed = 1f;
    }

    void FixedUpdate()
    {
        switch (GetState())
        {
            case AIState.Idle:
                if (CanSeePlayer(fov, false) || alwaysKnowWherePlayerIs)
                {
                    if (siblingGroup) //wake my siblings
                    {
                        siblingGroup.WakeSiblings();
                    }
                    EngageCombat();
                    anim.SetTrigger("shock");
                    SetState(AIState.Chase);
                    return;
                }
                updateWander();
                break;

            case AIState.Chase:
                updateChase();
                break;

            case AIState.Attack:
                if (aiming) LookAt(PlayerGlobal.instance.transform.position);
                backupAttackTimer += Time.fixedDeltaTime;
                // If no Anim_EndAttack event returns the bat to Chase within 3 seconds of entering
                // Attack, it goes back anyway.
                if (backupAttackTimer > 3f)
                {
                    SetState(AIState.Chase);
                }
                break;
        }
    }

    public override void EngageCombat()
    {
        base.EngageCombat();
        SoundEngine.Event("BatEngage", gameObject);
    }

    private void updateChase()
    {
        if (CanSeePlayer())
        {
            lastSeenPos = PlayerGlobal.instance.transform.position;
            // The 0.6 variation lowers moveToPoint's side threshold to 0.57, so the bat flips its
            // turn sooner than when wandering. The attack countdown only ticks while the player is
            // visible and within attackRange.
            if (moveToPoint(PlayerGlobal.instance.transform.position, 0.6f) < attackRange)
            {
                attackTimer -= Time.fixedDeltaTime;
                if (attackTimer <= 0f)
                {
                    SetState(AIState.Attack);
                }
            }
        }
        else
        {
            // Out of sight, the bat heads for pathfinder waypoints toward the player with an even
            // lower threshold of 0.19.
            pathfinder.CreatePathToPoint(PlayerGlobal.instance.transform.position, 0.5f);
            moveToPoint(pathfinder.GetNextWayPoint(), 0.2f);
        }
        
    }

    public override void WakeSibling()
    {
        EngageCombat();
        anim.SetTrigger("shock");
        SetState(AIState.Chase);
    }

    public override bool SetState(AIState newState)
    {
        bool changed = base.SetState(newState);
        if (changed)
        {
            switch (GetState())
            {
                case AIState.Chase:
                    // Each entry into Chase draws a fresh delay, e.g. between 0.1 and 2.5 seconds
                    // with the default maxAttackWaitTime.
                    attackTimer = UnityEngine.Random.Range(0.1f, maxAttackWaitTime);
                    break;

                case AIState.Attack:
                    backupAttackTimer = 0;
                    anim.SetTrigger("bite");
                    SoundEngine.Event("BatPrepAttack", gameObject);
                    // aiming lets FixedUpdate turn the bat toward the player until the
                    // Anim_StopAim event clears it.
                    aiming = true;
                    break;
            }
        }

        return changed;
    }

    void updateWander()
    {
        // The timer starts at 0, so the first new wander point comes after 4 seconds. Until then
        // the bat circles its starting position.
        if (wanderChangeTimer < 4f)
        {
            wanderChangeTimer += Time.fixedDeltaTime;
            if (wanderChangeTimer >= 4f)
            {
                wanderChangeTimer = 0f;
                pickNewWanderPoint();
            }
        }

        moveToPoint(wanderPoint);
    }

    private void pickNewWanderPoint()
    {
        wanderPoint.x = UnityEngine.Random.Range(-1f, 1f);
        wanderPoint.z = UnityEngine.Random.Range(-1f, 1f);
        wanderPoint.y = 0;
        // This picks a random horizontal direction, scales it to between 0 and maxWanderRange, and
        // offsets it from spawnPoint. If both components are zero, normalized gives zero and the
        // point is spawnPoint itself.
        wanderPoint = wanderPoint.normalized * UnityEngine.Random.Range(0f, maxWanderRange);
        wanderPoint = spawnPoint + wanderPoint;
    }

    float moveToPoint(Vector3 p, float variation = 1f)
    {
        Vector3 dist = p - transform.position;
        float mag = dist.magnitude;
        float yDiff = dist.y;
        dist.Normalize();
        float desiredAngle = Mathf.Atan2(dist.x, dist.z);

        // c is the sideways part of the direction to the target: 1 straight to the right, -1
        // straight to the left.
        float c = Vector3.Dot(dist, transform.right);

        // With variation 1 the threshold is 0.95, so the target must be almost exactly to one
        // side. didMove records the side that last triggered, so each side rolls only once in a
        // row, and the roll turns the bat toward that side in 89 of 100 cases.
        if (c >= 0.95f * variation)
        {
            if (!didMove)
            {
                didMove = true;
                if (UnityEngine.Random.Range(0, 100) > 10) moveToggle = true;
            }
        } else if (c <= -0.95f * variation)
        {
            if (didMove)
            {
                didMove = false;
                if (UnityEngine.Random.Range(0, 100) > 10) moveToggle = false;
            }
        }
        

        if (moveToggle)
        {
            // The turn rate eases toward +turnSpeed (yaw right) or -turnSpeed (yaw left). With
            // turnAccel 20 and a 0.02 s step, it closes 40% of the gap each step.
            realTurnSpeed = Mathf.Lerp(realTurnSpeed, turnSpeed, Time.fixedDeltaTime * turnAccel);
        }
        else
        {
            realTurnSpeed = Mathf.Lerp(realTurnSpeed, -turnSpeed, Time.fixedDeltaTime * turnAccel);
        }

        angle += realTurnSpeed * Time.fixedDeltaTime;
        transform.rotation = Quaternion.Euler(0, angle, 0);

        // Height is corrected at a fixed 15 units per second whenever the gap exceeds 0.1. The
        // return value is the full distance measured before this step.
        if (yDiff > 0.1f)
        {
            transform.position += Vector3.up * Time.fixedDeltaTime * 15f;
            return mag;
        } else if (yDiff < -0.1f)
        {
            transform.position -= Vector3.up * Time.fixedDeltaTime * 15f;
        }

        return mag;
    }

    void LookAt(Vector3 p)
    {
        Vector3 dist = p - transform.position;
        float mag = dist.magnitude;
        dist.Normalize();
        float desiredAngle = Mathf.Atan2(dist.x, dist.z) * Mathf.Rad2Deg;

        // Unlike moveToPoint, this eases the yaw directly toward the target, closing 5 ×
        // fixedDeltaTime of the remaining angle each step.
        angle = Mathf.LerpAngle(angle, desiredAngle, Time.fixedDeltaTime * 5f);
        transform.rotation = Quaternion.Euler(0, angle, 0);
    }

    public void Anim_DamageFramesActive(int value)
    {
        // Every damage-frame event clears the cooldown, so a new window can hit again; value 0
        // closes the window.
        dmgCooldown = false;
        if (value != 0)
        {
            damaging = true;
        }
        else damaging = false;
    }

    public void Anim_StopAim()
    {
        aiming = false;
        SoundEngine.Event("BatAttack", gameObject);
    }

    public void Anim_EndAttack()
    {
        SetState(AIState.Chase);
    }

    private void LateUpdate()
    {
        if (IsAlive())
        {
            checkCollisions();
        }
    }

    private void checkCollisions()
    {
        if (damaging && !dmgCooldown)
        {
            // The cast uses a 1.5-radius sphere centred 1.5 up and one unit ahead, moved only 0.1
            // forward, into the 20-slot buffer.
            int hitCount = Physics.SphereCastNonAlloc(transform.position + Vector3.up * 1.5f + transform.forward, 1.5f, transform.forward, hits, 0.1f);
            if (hitCount > 0)
            {
                for (int i = 0; i < hitCount && i < hits.Length; ++i)
                {
                    if (hits[i].collider.gameObject.CompareTag("Player"))
                    {
                        Damageable _d = hits[i].collider.gameObject.GetComponent<Damageable>();
                        if (_d)
                        {
                            // The hit position lies half the bat-to-player offset beyond the
                            // player, at the bat's height plus 0.5.
                            Vector3 diff = _d.transform.position + (_d.transform.position - transform.position) * 0.5f;
                            diff.y = transform.position.y + 0.5f;
                            // Blocks casts in later frames until the next Anim_DamageFramesActive
                            // event.
                            dmgCooldown = true;
                            _d.ReceiveDamage(1, 1, transform.position, diff, Damageable.DamageType.Standard, 1f);
                        }
                    }
                }
            }
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position + Vector3.up * 1.5f + transform.forward, 1.5f);
    }

    protected override void OnDrawGizmosSelected()
    {
        base.OnDrawGizmosSelected();
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, attackRange);
        Gizmos.DrawSphere(wanderPoint, 0.5f);
        Gizmos.DrawCube(lastSeenPos, Vector3.one);
    }


}

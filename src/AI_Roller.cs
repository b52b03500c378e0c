/*
 * Controls a rolling enemy through an Update-driven state machine. It pathfinds toward the
 * player's last seen position. Within attackRange it curls up, hops along jumpCurve for
 * pauseAimTime, then dashes in a straight line at attackSpeed. The dash ends after
 * maxDashDistance, passing through DecideAttack back to chase, or when a contact opposes the dash
 * above its base, which damages any Damageable and stuns it for three seconds. Losing sight while
 * standing still for timeToBeLost seconds sends it back to Idle, where it walks to spawnPoint.
 */
using UnityEngine;
using Pathfinding;

public class AI_Roller : AI_Brain
{
    public MeshRenderer rollingMesh;
    public SkinnedMeshRenderer skinnedMesh;
    public GameObject starRing;

    public float pauseAimTime;
    /// <summary>
    /// Below tooCloseRange it curls up in place; between tooCloseRange and attackRange it starts an
    /// attack.
    /// </summary>
    public float attackRange, tooCloseRange, attackSpeed;
    public float turningDegreesPerSec;
    public AnimationCurve jumpCurve;
    Vector3 jumpStartPos;
    const float jumpHeight = 4f;
    /// <summary>
    /// Straight-line distance from dashStartPoint after which a dash ends.
    /// </summary>
    public float maxDashDistance;

    Vector3 dashStartPoint;
    Vector3 lastKnownTargetPos;
    Vector3 dashVector;

    float lostTimer;
    /// <summary>
    /// Whether the player was visible on the most recent trackPlayerPos call.
    /// </summary>
    bool canStillSeePlayer;

    CharacterMovementControl movement;
    Animator anim;
    AI_Dash dashAttack;
    AILookAtIK lookIk;
    /// <summary>
    /// Saved so SetState(Idle) can restore vision after PrepAttack or a falling landing raise it to
    /// 999.
    /// </summary>
    float baseVisionDistance;
    bool falling;
    bool turtling;

    protected override void Start()
    {
        base.Start();
        baseVisionDistance = visionDistance;
        anim = GetComponentInChildren<Animator>();
        dashAttack = GetComponent<AI_Dash>();
        movement = GetComponent<CharacterMovementControl>();
        lookIk = GetComponentInChildren<AILookAtIK>();
        movement.SetRotationSpeed(5f);
        movement.SetDefaultRotationOffset(0f);
    }

    /// <summary>
    /// While falling it sees nothing, because vision distance is 0. Update has no TeleportIn case,
    /// so it waits for OnCollisionEnter to end the fall.
    /// </summary>
    public void SpawnFalling()
    {
        falling = true;
        doTurtle();
        fov = 360f;
        visionDistance = 0f;
        SetState(AIState.TeleportIn);
    }

    /// <summary>
    /// Fetches movement and body itself rather than relying on Start. The 2-second stateTimer is
    /// what the BeingBorn case waits on before enabling movement.
    /// </summary>
    public void GetBorn(Vector3 v)
    {
        movement = GetComponent<CharacterMovementControl>();
        body = GetComponent<Rigidbody>();
        doTurtle();
        stateTimer = 2f;
        movement.SetVelocity(v);
        body.velocity = v;
    }

    void Update()
    {
        if (stateTimer>0f)
        {
            stateTimer -= Time.deltaTime;
        }

        switch (state)
        {
            case AIState.Idle:
                updateIdle();
                break;
            case AIState.DecideAttack:
                if (stateTimer<=0f)
                {
                    revertToChase();
                }
                break;
            case AIState.Chase:
            case AIState.ChaseToAttack:
                chaseToRange();
                break;
            case AIState.PathTest:
                break;
            // stateTimer holds pauseAimTime, set by startAttack; the hop runs until it expires.
            case AIState.PrepAttack:
                if (stateTimer<=0)
                {
                    SetState(AIState.Attack);
                }
                else
                {
                    updateJumpTween();
                }
                break;
            case AIState.Attack:
                updateAttackDash();
                break;
            case AIState.BeingBorn:
                if (stateTimer<=0)
                {
                    movement.enabled = true;
                    revertToChase();
                }
                break;
            case AIState.Stunned:
                if (stateTimer <= 0)
                {
                    revertToChase();
                }
                break;
            case AIState.Interrupt:
                break;
        }
    }

    public override bool SetState(AIState newState)
    {
        // Side effects below run before base.SetState, whatever it returns.
        Debug.Log("Change State: "+newState);
        switch (newState)
        {
            case AIState.DecideAttack:
                stateTimer = 1f;
                break;
            case AIState.Idle:
                visionDistance = baseVisionDistance;
                break;
            case AIState.PrepAttack:
                SoundEngine.Event("RollerPreRoll", gameObject);
                visionDistance = 999f;
                jumpStartPos = transform.position;
                break;
            case AIState.Attack:
                SoundEngine.Event("RollerRoll", gameObject);
                dashStartPoint = transform.position;
                // Undoes the kinematic flag that updateJumpTween sets while hopping.
                body.isKinematic = false;
                lastKnownTargetPos = PlayerGlobal.instance.transform.position;
                // Normalized direction fixed at dash start; only ChangeDirection alters it
                // mid-dash.
                dashVector = lastKnownTargetPos - transform.position;
                dashVector.Normalize();
                break;
            case AIState.Stunned:
                SoundEngine.Event("RollerCrash", gameObject);
                starRing.SetActive(true);
                doTurtle(false);
                // Three seconds before the Stunned case reverts to chase.
                stateTimer = 3f;
                break;
        }
        return base.SetState(newState);
    }

    void updateJumpTween()
    {
        body.isKinematic = true;
        body.velocity = Vector3.zero;
        // Goes from 0 when PrepAttack starts to 1 as the timer runs out. With pauseAimTime 1 and
        // 0.25 seconds left, this gives 0.75, and the height is 4·jumpCurve(0.75).
        float scalar = 1f - (stateTimer / pauseAimTime);
        transform.position = jumpStartPos + Vector3.up * jumpHeight * jumpCurve.Evaluate(scalar);
    }

    void updateDashVector(float tween=1f)
    {
    }

    void updateAttackDash()
    {
        // Keeps lastKnownTargetPos current, but the dash direction itself is not steered.
        trackPlayerPos();

        movement.SetVelocity(dashVector * attackSpeed);
        if ((dashStartPoint - transform.position).magnitude > maxDashDistance)
        {
            doTurtle(false);
            pathfinder.StopMovement();
            SoundEngine.Event("RollerRollEnd", gameObject);
            SetState(AIState.DecideAttack);
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (GetState() == AIState.Attack)
        {
            // Counts only contacts whose normal opposes the dash and that lie more than 0.5 above
            // the pivot, so floor contacts are ignored.
            if (Vector3.Dot(dashVector, collision.contacts[0].normal) < 0f && collision.contacts[0].point.y > transform.position.y + .5f)
            {
                var targetObj = collision.collider.GetComponent<Damageable>();
                if (targetObj)
                {
                    targetObj.ReceiveDamage(1f, 5f, transform.position, collision.contacts[0].point);
                }
                // Stuns on such a hit even when the object takes no damage.
                getStunned(collision);
            }
        }
        else
        {
            // The first collision after SpawnFalling ends the fall and starts a chase with
            // unlimited vision.
            if (falling)
            {
                falling = false;
                Debug.Log("Land slam");
                visionDistance = 999f;
                ScreenShake.ShakeXY(4f, 10f, 8, 0f);
                movement.enabled = true;
                revertToChase();
            }
        }
    }

    void getStunned(Collision collision)
    {
        ScreenShake.ShakeVector(dashVector, 20f, 12);
        // Pushes along the contact normal and hops with a value of 7, bouncing off the obstacle.
        movement.SetVelocity(collision.contacts[0].normal);
        movement.Jump(7f);
        pathfinder.StopMovement();
        SetState(AIState.Stunned);
    }

    void updateIdle()
    {
        if (CanSeePlayer(fov, false))
        {
            revertToChase();
        }
        else
        {
            // The 2f argument is passed along with spawnPoint to MoveToPoint.
            pathfinder.MoveToPoint(spawnPoint, 2f);
        }
    }

    private float timeToBeLost = 4f;

    /// <summary>
    /// Clears stun and curled visuals before chasing, so every path back to chase looks the same.
    /// </summary>
    void revertToChase()
    {
        starRing.SetActive(false);
        doTurtle(false);
        SetState(AIState.ChaseToAttack);
    }

    void doTurtle(bool turtle=true)
    {
        Debug.Log("Turtle: " + turtle.ToString());
        // doTurtle swaps between the rolling mesh and the skinned mesh and records the result for
        // IsTurtled.
        turtling = turtle;
        rollingMesh.gameObject.SetActive(turtle);
        skinnedMesh.enabled = !turtle;
    }

    public bool IsTurtled()
    {
        return turtling;
    }

    void startAttack()
    {
        // stateTimer is set before SetState so PrepAttack has its duration from the first frame.
        doTurtle();
        stateTimer = pauseAimTime;
        SetState(AIState.PrepAttack);
    }

    void trackPlayerPos()
    {
        // Uses full 360° vision so it keeps tracking during chases and dashes.
        if (CanSeePlayer(360f, false))
        {
            lostTimer = 0f;
            canStillSeePlayer = true;
            lastKnownTargetPos = PlayerGlobal.instance.transform.position;
        }
        else
        {
            // On loss lastKnownTargetPos is kept, so the chase heads to where the player was last
            // seen.
            if (canStillSeePlayer)
            {
                canStillSeePlayer = false;
            }
        }
    }

    void chaseToRange()
    {
        trackPlayerPos();
        // Measured to the live player position, but only acted on while the player is visible.
        float distToTarget = DistanceToPoint(PlayerGlobal.instance.transform.position);
        pathfinder.MoveToPoint(lastKnownTargetPos);
        if (canStillSeePlayer)
        {
            if (distToTarget<tooCloseRange)
            {
                // Curls up and stops without changing state, so each frame re-checks the range.
                doTurtle();
                movement.SetVelocity(Vector3.zero);
                pathfinder.StopMovement();
            }
            else if (distToTarget < attackRange) //prep attack
            {
                startAttack();
            }          
        }
        else
        {
            // The lost timer only runs while nearly stationary (below 0.1), such as after reaching
            // the last known spot; any movement resets it.
            if (body.velocity.magnitude<.1f)
            {
                updateLostTimer();
            }
            else
            {
                lostTimer = 0f;
            }
        }
    }

    void updateLostTimer()
    {
        lostTimer += Time.deltaTime;
        if (lostTimer>=timeToBeLost)
        {
            SetState(AIState.Idle);
        }
    }

    public void ChangeDirection(Vector3 newDir)
    {
        dashVector = newDir;
        // Resetting the start point makes maxDashDistance count again from this redirect.
        dashStartPoint = transform.position;
    }

    public void OnDeath()
    {
        DisengageCombat();
        anim.SetBool("dead", true);
        // The dead flag is set before the Animator is disabled.
        anim.enabled = false;
        starRing.SetActive(false);
        SetState(AIState.Dead);
        Debug.Log("KILL");
    }

    public void PrintDetail()
    {
        if (currentRoom)
        {
            Debug.Log("GameRoom: " + currentRoom.name);
        }
    }

    public void Stagger()
    {
        SetState(AIState.Interrupt);
        anim.SetBool("hit", true);
    }
}

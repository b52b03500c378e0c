/*
 * Drives a hopping enemy through a fixed-step state machine. Idle waits out a spawn delay and then
 * watches for the player. Chase holds still and hops once the shared countdown stateTimer runs out.
 * ChaseToAttack follows the airborne hop, a possible downward slam and the landing that returns it
 * to Chase. Landing is found by comparing the ground sensor with wasOnGround, which each takeoff
 * clears. On death the sludge scatters splitCount copies of splitPrefab in a fan and keeps the
 * tracker's count in step.
 */
using UnityEngine;

public class AI_SludgeBrain : AI_Brain {
    public float timeBetweenHops;
    public float hopPower;
    public float hopDistance;
    public GameObject splitPrefab;
    public int splitCount;
    public SludgeTracker tracker;
    public string splatSoundId;
    /// <summary>
    /// Multiplier on hopPower: 1 while the player is in view and 0.7 once sight is lost, so hops
    /// made without sight are weaker.
    /// </summary>
    private float hopPowerModifier = 0.7f;

    /// <summary>
    /// Goal of the next hop; it is set from the player's position, from a communicated position or
    /// from a wander point.
    /// </summary>
    Vector3 lastKnownTargetPos;
    Vector3 velocity;
    bool canStillSeePlayer;

    GroundSensor groundSensor;
    CharacterMovementControl movement;
    Jiggler jiggle;
    ParticleSystem particles;
    DamageableCharacter dmgComp;
    Vector3 startPos;
    public bool wanderInfinite = false;
    public float wanderRange = 8f;
    /// <summary>
    /// Delay after Spawn during which Idle only carries the launch velocity and does not look for
    /// the player.
    /// </summary>
    float spawnTimer;
    /// <summary>
    /// Set when the slam starts; OnCollisionEnter deals damage only while it is true, and land
    /// clears it.
    /// </summary>
    bool doSlam;
    bool attacking;
    /// <summary>
    /// Cleared at takeoff and set again by land, so land runs once per hop.
    /// </summary>
    bool wasOnGround;
    bool spawned;
    bool hasTarget;
    Vector3 wanderTarget;
    bool wandering;

    protected override void Start()
    {
        base.Start();
        groundSensor = GetComponent<GroundSensor>();
        movement = GetComponent<CharacterMovementControl>();
        jiggle = GetComponentInChildren<Jiggler>();
        particles = GetComponentInChildren<ParticleSystem>();
        dmgComp = GetComponent<DamageableCharacter>();
        movement.SetRotationSpeed(10f);
        // Initial countdown, so the first Chase hop waits about one second.
        stateTimer = 1f;
        wasOnGround = !spawned;
        startPos = transform.position;
    }

    /// <summary>
    /// Marks a target so wandering stops, sends the pathfinder toward the reported point and wakes
    /// an idle sludge into Chase; in other states only the target changes. The pathfinder is
    /// fetched here if it has not been set yet.
    /// </summary>
    public override void CommunicateTargetPosition(Vector3 p)
    {
        Debug.Log("SLUDGE: Received target communication");
        hasTarget = true;
        lastKnownTargetPos = p;
        if (pathfinder == null)
        {
            pathfinder = GetComponent<AI_Pathfinder>();
        }
        pathfinder.MoveToPoint(lastKnownTargetPos, 2f);
        if (GetState() == AIState.Idle)
        {
            SetState(AIState.Chase);
        }
    }

    /// <summary>
    /// stateTimer counts down on every step whatever the state. Ground checking runs before the state step,
    /// so a landing resets the attack flags before updateHop and updateAttack read them.
    /// </summary>
    void FixedUpdate()
    {
        if (stateTimer > 0f)
        {
            stateTimer -= Time.fixedDeltaTime;
        }
        if (!hasTarget)
        {
            updateWander();
        }
        groundCheck();
        switch (state)
        {
            case AIState.Idle:
                updateIdle();
                break;
            case AIState.Chase:
                // Between hops both the rigidbody and the movement controller are zeroed, so no
                // drift builds up while waiting.
                velocity = body.velocity = Vector3.zero;
                movement.SetVelocity(Vector3.zero);
                if (stateTimer <= 0f)
                {
                    hop();
                }
                break;
            case AIState.ChaseToAttack:
                updateHop();
                updateAttack();
                break;
        }
    }

    void groundCheck()
    {
        // Only a falling or resting body counts as landed, so a takeoff step where the sensor
        // still reports ground cannot trigger land.
        if (groundSensor.IsOnGround() && body.velocity.y <= 0f)
        {
            if (!wasOnGround)
            {
                land();
            }
        }
    }

    void updateIdle()
    {
        // During the spawn delay the sludge keeps its launch velocity while airborne; combat can
        // start only on the ground after the delay.
        if (spawnTimer > 0f)
        {
            spawnTimer -= Time.fixedDeltaTime;
            if (!groundSensor.IsOnGround())
            {
                movement.SetVelocity(velocity);
            }
        }
        else if (groundSensor.IsOnGround())
        {
            body.velocity = velocity = Vector3.zero;
            movement.SetVelocity(Vector3.zero);
            if (CanSeePlayer(fov))
            {
                EngageCombat();
                SetState(AIState.Chase);
            }
        }
        else
        {
            movement.SetVelocity(velocity);
        }
    }
    
    void resetHopTimer ()
    {
        // Example: with timeBetweenHops at 2, the next hop waits between 2 and 3 seconds.
        stateTimer = timeBetweenHops + Random.Range(0f, timeBetweenHops * 0.5f);
        SetState(AIState.Chase);
    }

    public override bool SetState(AIState newState)
    {
        Debug.Log("SLUDGE CHANGE STATE: " + newState.ToString());
        bool didChange = base.SetState(newState);
        return didChange;
    }

    void land()
    {
        // Restores the velocity limiting that Spawn turns off, stops horizontal motion and emits 4
        // to 7 particles, because the integer upper bound is exclusive. It also clears the attack
        // flags, so the next hop starts fresh.
        Debug.Log("LAND");
        wasOnGround = true;
        movement.SetCanLimitVelocity(true);
        movement.SetVelocity(Vector3.zero);
        if (particles)
        {
            particles.Emit(Random.Range(4, 8));
        }
        splash();
        velocity = Vector3.zero;
        attacking = doSlam = false;
        jiggle.Jiggle(-0.4f);
        movement.SetVelocity(Vector3.zero);
    }

    void OnCollisionEnter(Collision col)
    {
        // Only contacts made during the slam phase hurt the player, and the hit is placed at the
        // first contact point.
        if (doSlam)
        {
            if (col.gameObject.CompareTag("Player"))
            {
                DamageablePlayer dp = col.gameObject.GetComponent<DamageablePlayer>();
                if (dp)
                {
                    dp.ReceiveDamage(1f, 5f, transform.position, col.contacts[0].point, Damageable.DamageType.Standard, 1f);
                }
            }
        }
    }

    void hop ()
    {
        // With the player in view, the hop goes at full power to the player's current spot. On the
        // first hop after sight is lost, power drops and hasTarget clears so wandering can resume,
        // but that hop still heads for the last seen position.
        if (CanSeePlayer(fov))
        {
            hasTarget = true;
            hopPowerModifier = 1f;
            canStillSeePlayer = true;
            lastKnownTargetPos = PlayerGlobal.instance.transform.position;
        }
        else if (canStillSeePlayer)
        {
            hopPowerModifier = 0.7f;
            canStillSeePlayer = false;
            hasTarget = false;
        }
        DistanceToPoint(lastKnownTargetPos);
        startHop();
    }

    /// <summary>
    /// Runs on every step of a hop. Once the body falls within half its own x scale of the player
    /// on the ground plane, it stops and starts a 0.25 s windup, then drives down with Jump(-100)
    /// and sets doSlam. Example: a scale of 2 needs the player within 1 unit.
    /// </summary>
    void updateAttack()
    {
        if (!attacking)
        {
            if (body.velocity.y <= 0f)
            {
                Vector3 slashPos = transform.position;
                Vector3 playerPos = PlayerGlobal.instance.transform.position;
                // Both heights are zeroed, so only horizontal distance counts.
                slashPos.y = playerPos.y = 0;
                if (Vector3.Distance(slashPos, playerPos) < transform.localScale.x * 0.5f)
                {
                    Debug.Log("Start attack: " + body.velocity.y);
                    attacking = true;
                    stateTimer = 0.25f;
                    movement.SetVelocity(Vector3.zero);
                }
            }
        }
        else if (!doSlam)
        {
            // Jump(0) is called on each windup step while the jiggle is damped, which holds the
            // squash until the slam begins.
            movement.Jump(0f);
            if (stateTimer <= 0f)
            {
                doSlam = true;
                movement.Jump(-100f);
                jiggle.Jiggle(0.5f);
            }
            else
            {
                jiggle.ExternalDampening(0.8f);
            }
        }
    }

    void startHop()
    {
        SetState(AIState.ChaseToAttack);
        doSlam = false;
        attacking = false;
        jiggle.Jiggle(0.5f);
        // The 0.1 s countdown keeps updateHop from reading the takeoff step as a landing.
        stateTimer = 0.1f;
        // Horizontal velocity points at the target with length hopDistance; if the target is the
        // current position, the normalized vector is zero and the hop goes straight up.
        velocity = (lastKnownTargetPos - transform.position).normalized * hopDistance;
        movement.SetVelocity(velocity);
        movement.Jump(hopPower * hopPowerModifier);
        wasOnGround = false;
        // Forcing the sensor off stops groundCheck from seeing ground on the takeoff step.
        groundSensor.SetIsOnGround(false);
    }

    void updateHop()
    {
        if (groundSensor.IsOnGround() && stateTimer <= 0f)
        {
            resetHopTimer();
        }
    }

    public void OnDeath ()
    {
        Vector3 direction = transform.position - PlayerGlobal.instance.transform.position;
        direction.y = 0f;
        direction.Normalize();
        // Spreads the pieces evenly over a 90 degree fan, from -45 to +45 around the direction
        // away from the player. Example: a splitCount of 3 gives -45, 0 and 45. With a splitCount
        // of 1 the float division gives infinity, but only the -45 degree piece is placed.
        float rotateAngle = 90f / (splitCount - 1);
        float u = -45f;
        Debug.Log("DEATH: " + direction);
        if (splitPrefab != null)
        {
            for (int i = 0; i < splitCount; i++)
            {
                Vector3 dir = Quaternion.Euler(0f, u, 0f) * direction;
                dir.Normalize();
                // Each piece starts one unit out along its direction, is launched outward at 0.3
                // times this sludge's hopPower and shares the same tracker.
                GameObject go = Instantiate(splitPrefab, transform.position + dir, Quaternion.Euler(0f, u, 0f))as GameObject;
                
                go.transform.SetParent(transform.parent);
                AI_SludgeBrain brain = go.GetComponent<AI_SludgeBrain>();
                if (brain)
                {
                    brain.Spawn((dir) * hopPower * 0.3f);
                    brain.tracker = tracker;
                }
                u += rotateAngle;
                if (tracker)
                {
                    // Each piece is added to the tracker before this sludge is removed, so the
                    // count never passes through zero during a split.
                    tracker.AddSludge();
                }
            }
            SoundEngine.Event("SludgeSplit", gameObject);
        }
        if (tracker)
        {
            tracker.RemoveSludge();
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Used for split pieces and for spawner releases. It clears wasOnGround so the first ground
    /// contact runs land, turns off velocity limiting until then and sets a random delay of up to
    /// half of timeBetweenHops. movement is fetched here because Start has not yet run right after
    /// Instantiate.
    /// </summary>
    public void Spawn (Vector3 velocity, bool doJump = true)
    {
        wasOnGround = false;
        spawned = true;
        spawnTimer = Random.Range(0f, timeBetweenHops * 0.5f);

        movement = GetComponent<CharacterMovementControl>();
        movement.SetCanLimitVelocity(false);
        this.velocity = velocity;
        Debug.Log("Spawn: " + velocity);
        movement.SetVelocity(this.velocity);
        if (doJump)
        {
            movement.Jump(20f);
        }
    }

    void splash ()
    {
        dmgComp.SpawnBlood(transform.position, Vector3.up, 2, 4);
        SoundEngine.Event(splatSoundId, gameObject);
    }

    /// <summary>
    /// Picks a random point in a square of half-width wanderRange, around the current position when
    /// wanderInfinite is set and around startPos otherwise, so a tethered sludge stays near home.
    /// Only the hop target changes; the pathfinder is not given this point.
    /// </summary>
    protected void pickWanderPoint()
    {
        wandering = true;
        Vector3 d = new Vector3(Random.Range(-wanderRange, wanderRange), 0f, Random.Range(-wanderRange, wanderRange));
        if (wanderInfinite)
        {
            wanderTarget = transform.position + d;
        }
        else
        {
            wanderTarget = startPos + d;
        }
        lastKnownTargetPos = wanderTarget;
        if (GetState() == AIState.Idle)
        {
            SetState(AIState.Chase);
        }
    }

    /// <summary>
    /// Wandering ends when the pathfinder has no destination, followed by a 0.5 s pause. A new
    /// point is chosen only on the ground once stateTimer runs out, and stateTimer is the same countdown that
    /// spaces the hops.
    /// </summary>
    protected void updateWander()
    {
        if (wandering)
        {
            if (!pathfinder.HasDestination())
            {
                wandering = false;
                stateTimer = 0.5f;
            }
        }
        else if (groundSensor.IsOnGround())
        {
            if (stateTimer <= 0f)
            {
                pickWanderPoint();
            }
        }
    }
}

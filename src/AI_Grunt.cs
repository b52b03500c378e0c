/*
 * Drives a melee enemy as a state machine that runs in FixedUpdate. Each physics tick counts down
 * the shared timers, sets the animator speed and the head-look IK weight, then runs the handler
 * for the current AIState. SetState is the one place where state changes happen: it refuses any
 * change while a stun is still running, restores full speed, and prepares data for the new state,
 * such as random slow and attack-delay timers, the sidestep direction and animator triggers.
 * revertToChase is the common exit from attacks, backsteps, jumps and staggers, and it may turn
 * into a jump attack or mark the next attack as a running one. Animation callbacks
 * (StartAttackAnimation, ApplyDamage, EndAttackAnimation, JumpAttackStart/End, EndBackstep) move
 * attacks from one phase to the next, so the order of those events in the clips matters.
 */
using UnityEngine;
using RootMotion.FinalIK;

public class AI_Grunt : AI_Wanderer
{
    /// <summary>
    /// Target weight for the look IK; FixedUpdate eases the IK toward it every tick. Jumps and
    /// backsteps set it to 0 so the head stops tracking the player, and their end handlers set it
    /// back to 1.
    /// </summary>
    float ikWeight = 1.0f;
    //attackState
    public float timeToBeLost = 1.0f;
    public float observeRange = 6.0f;

    public float attackRange = 3.5f;
    protected float rotationOffset = 180.0f;
    /// <summary>
    /// Passed to UpdateRotation in aimAttack together with a direction that points from the player
    /// to the grunt.
    /// </summary>
    protected float attackRotationOffset = 180.0f;
    public bool canChangeMind = true;
    /// <summary>
    /// Upper bound of the attack delay rolled on entering a chase. Random.Range(0,5) minus 1 gives
    /// -1 to 4, so about a fifth of rolls are at or below zero and let the grunt attack as soon as
    /// it reaches range.
    /// </summary>
    public float maxCanAttackTimer = 5.0f;
    /// <summary>
    /// Upper bound of the slow-jog time rolled on entering a chase. Random.Range(0,6) minus
    /// stunTime gives -1.5 to 4.5, so about three quarters of rolls start the chase with a slowed
    /// run for that many seconds.
    /// </summary>
    public float maxSlowTimer = 6.0f;

    protected CharacterMovementControl movement;
    protected AILookAtIK lookIk;
    protected AI_Hunter hunter;
    AI_Animation animationControl;
    bool dashing = false;
    float attackTimer = 0.0f;
    float angle = 0.0f;
    float lostTimer = 0.0f;

    /// <summary>
    /// Full speed of the movement component, captured in Start before it is halved.
    /// </summary>
    float movementSpeed = 0.0f;
    float slowDownMultiplier = 0.0f;
    /// <summary>
    /// Half of the full speed; used only to scale body velocity into the animator "speed" value.
    /// </summary>
    float maxSpeed = 0.0f;
    /// <summary>
    /// Set to 1 second after a PathTest finds no path. While it runs, seeing the player does not
    /// send the grunt back into PathTest.
    /// </summary>
    float pathfindingBreakTimer = 0.0f;

    //Attack patterns
    public Transform weaponHitbox;
    public SlashRing slashMesh;
    public float chanceToDoRunningAttack = 0.5f;

    /// <summary>
    /// Probability for each call of tryBackstep: 0.2% after an attack ends and 2% after a stun
    /// ends.
    /// </summary>
    public float backstepChanceAfterAttack = 0.002f;
    public float backstepChanceAfterStun = 0.02f;
    bool finishedBackstep = false;

    public float jumpAttackRange = 7.5f;
    public float jumpAttackChance = 0.8f;
    float jumpAttackTimer = 0.0f;
    bool inAir = false;
    /// <summary>
    /// Length of the airborne phase in seconds. jumpAttackTimer is divided by it, so 0.5 s maps to
    /// the range 0..1, which is 25 ticks at a 0.02 s fixed step.
    /// </summary>
    float maxJumpAttackTime = 0.5f;
    float jumpHeight = 2.0f;
    /// <summary>
    /// Both curves are read at the normalized jump time: jumpCurve scales jumpHeight for the arc,
    /// and jumpXZCurve gives the fraction of the ground path covered.
    /// </summary>
    public AnimationCurve jumpCurve = null;
    public AnimationCurve jumpXZCurve = null;
    Vector3 jumpStart;
    Vector3 jumpEnd;
    public GameObject jumpSlamImpactPrefab;

    /// <summary>
    /// Length of the Interrupt state; also subtracted from the slow-timer roll.
    /// </summary>
    const float stunTime = 1.5f;
    /// <summary>
    /// Used in updateSideStep as a fraction of full speed, so sidesteps move at 0.4 times full
    /// speed.
    /// </summary>
    const float visualStunTime = 0.4f;
    bool doRunningAttackNext = false;

    /// <summary>
    /// Sign (-1 or +1) passed as the input magnitude during sidesteps; it chooses left or right
    /// along the same perpendicular vector.
    /// </summary>
    float sideStepModifier = 1.0f;
    Vector3 lastKnownTargetPos = Vector3.zero;
    bool canStillSeePlayer = false;

    float slowTimer = 0.0f;
    float canAttackTimer = 0.0f;
    public float hitRadius = 1.0f;
    float hitCheckTimer = 0.0f;
    /// <summary>
    /// Smoothed direction from the player to the grunt. It is set when entering Attack and eased
    /// toward the current direction in aimAttack; running attacks move along its negation, so the
    /// charge bends toward the player gradually.
    /// </summary>
    Vector3 trackedAimVector;
    protected override void Start()
    {
        base.Start();

        movement = GetComponent<CharacterMovementControl>();
        lookIk = GetComponentInChildren<AILookAtIK>();
        hunter = GetComponent<AI_Hunter>();
        animationControl = GetComponentInChildren<AI_Animation>();
        movement.SetRotationSpeed(5.0f);
        movement.SetDefaultRotationOffset(0.0f);
        movementSpeed = movement.maxSpeed;
        slowDownMultiplier = movement.slowDownMultiplier;
        // Outside combat the grunt moves at half of its configured speed; SetState and
        // chaseToRange restore movementSpeed for chases.
        movement.maxSpeed = movementSpeed * 0.5f;
        movement.SetShouldUpdateRotation(true);
        maxSpeed = movement.maxSpeed;


        // Grunts that always know where the player is go straight into combat on spawn.
        if (alwaysKnowWherePlayerIs)
        {
            EngageCombat();
        }
    }

    /// <summary>
    /// OnDisable and OnEnable keep the pathfinder enabled only while this component is enabled.
    /// </summary>
    private void OnDisable()
    {
        if (pathfinder)
        {
            pathfinder.enabled = false;
        }
    }
    private void OnEnable()
    {
        if (pathfinder)
        {
            pathfinder.enabled = true;
        }
    }

    bool isStrafing()
    {
        return GetState() == AIState.SideStepLeft || GetState() == AIState.SideStepRight;
    }

    protected virtual void FixedUpdate()
    {
        if (PlayerGlobal.instance == null)
        {
            return;
        }

        // stateTimer and pathfindingBreakTimer only count down here, so they freeze while there is
        // no player instance.
        if (stateTimer > 0)
        {
            stateTimer -= Time.fixedDeltaTime;
        }
        if (pathfindingBreakTimer > 0)
        {
            pathfindingBreakTimer -= Time.fixedDeltaTime;
        }
        // Sidesteps set their own animator speed in updateSideStep, so the velocity-based value is
        // skipped for them.
        if (!isStrafing())
        {
            Vector3 vel = body.velocity; vel.y = 0.0f;

            // Example: a horizontal speed of 3 with maxSpeed 2 gives f = 1.5. In Idle, f is capped
            // at 0.5, so a wandering grunt never blends above half.
            float f = vel.magnitude / maxSpeed;
            if (GetState() == AIState.Idle)
            {
                f = f > 0.5f ? 0.5f : f;
            }
            anim.SetFloat("speed", f);
        }
        // At a 0.02 s step, 20 × 0.02 closes 40% of the gap to ikWeight each tick.
        lookIk.masterWeight = Mathf.Lerp(lookIk.masterWeight, ikWeight, Time.fixedDeltaTime * 20.0f);

        if (CanSeePlayer() && combatEngagement.IsInCombat())
        {
            float ikl = lookIk.GetWeight();
            lookIk.SetWeight(Mathf.Lerp(ikl, ikWeight, Time.fixedDeltaTime * 30.0f));
            lastKnownTargetPos = PlayerGlobal.instance.transform.position;
            lookIk.LookAt(lastKnownTargetPos, 1.0f);
        }
        else
        {
            // Out of sight or out of combat, the weight drops linearly (from full to zero in half
            // a second) and also eases toward zero, so it fades faster than either step alone.
            lookIk.SetWeight(lookIk.GetWeight() - Time.fixedDeltaTime / 0.5f);
            lookIk.SetWeight(Mathf.Lerp(lookIk.GetWeight(), 0.0f, Time.fixedDeltaTime * 5.0f));
        }

        switch (state)
        {
            case AIState.Idle:
                updateIdle();
                break;
            case AIState.Pause:
                if (stateTimer <= 0)
                {
                    SetState(AIState.Idle);
                }
                break;
            case AIState.Feared:
                updateWander();
                break;
            case AIState.Chase:
                chaseToRange(observeRange);
                break;
            case AIState.ChaseToAttack:
                chaseToRange(attackRange);

                // A pending running attack blocks random pauses so the charge is not broken off.
                if (canChangeMind && !doRunningAttackNext)
                {
                    randomlyChangeMind();
                }
                break;
            case AIState.PathTest://reassesses the route to the target. Most commonly used to decide to become angry at player again
                if (CanSeePlayer())//cansee player allows this state to updateRotation
                {
                    movement.TakeMovementInput((PlayerGlobal.instance.transform.position - transform.position).normalized, 1);
                }
                // A found path resumes the chase. Without one, grunts that are not always aware
                // return to Idle with a 1-second break so that updateIdle does not retry at once;
                // always-aware grunts keep asking for a path.
                if (pathfinder.HasPath())
                {
                    revertToChase();
                }
                else if (!alwaysKnowWherePlayerIs)
                {
                    pathfindingBreakTimer = 1.0f;
                    SetState(AIState.Idle);
                }
                else
                {                    
                    pathfinder.MoveToPoint(PlayerGlobal.instance.transform.position, 2.0f);
                }
                break;
            case AIState.Attack:
                // Until StartAttackAnimation sets attackTimer to 1, the grunt keeps turning toward
                // the player. After that it stops aiming and checks for hits only inside the 0.2 s
                // window that ApplyDamage opens.
                if (attackTimer > 0)
                {
                    if (hitCheckTimer > 0)
                        checkHitPlayer();
                    attackTimer -= Time.fixedDeltaTime;
                }
                else
                {
                    aimAttack();
                }
                break;
            case AIState.Interrupt:
                if (stateTimer <= 0)
                {
                    EndStagger();
                }
                break;
            case AIState.BeingBorn:
                // ZombieSpawn sets a 2-second timer; when it expires the grunt joins combat and
                // starts a chase.
                if (stateTimer <= 0)
                {
                    EngageCombat();
                    revertToChase();
                }
                break;
            case AIState.SideStepLeft:
            case AIState.SideStepRight:
                updateSideStep();
                break;
            case AIState.DecideAttack:
                // updateSideStep sets a 0.01 s timer, so this decision runs on the next tick. The
                // 2-unit margin lets the grunt attack even if the player drifted slightly out of
                // range.
                if (stateTimer <= 0)
                {
                    if (DistanceToPoint(PlayerGlobal.instance.transform.position) < attackRange + 2.0f)
                    {
                        startAttack();
                    }
                    else
                    {
                        revertToChase();
                    }
                }
                break;
            case AIState.BackStep:
                // Root motion stays on for the whole backstep until EndBackstep sets
                // finishedBackstep.
                if (animationControl && !finishedBackstep)
                {
                    animationControl.TurnOnRootMotion();
                }
                break;
            case AIState.Jump:
                updateJumpAttack();
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Rolls against chance c, but only when c is positive and the player is within twice
    /// attackRange (7 units by default). On success it clears any attack in progress, stops all
    /// movement and enters BackStep. It returns true so that callers skip their own revertToChase.
    /// </summary>
    bool tryBackstep(float c)
    {
        if (c > 0 && Vector3.Distance(PlayerGlobal.instance.transform.position, this.transform.position) < attackRange*2.0f)
        {
            if (Random.Range(0.0f, 1.0f) < c)
            {
                attackTimer = 0;
                if (animationControl)
                {
                    animationControl.TurnOnRootMotion();
                }
                if (body)
                {
                    body.velocity = Vector3.zero;
                }
                if (pathfinder)
                {
                    pathfinder.StopMovement();
                }
                if (movement)
                {
                    movement.SetVelocity(Vector3.zero);
                }
                finishedBackstep = false;
                SetState(AIState.BackStep);               
                return true;
            }
        }
        return false;
    }
    public void EndBackstep()
    {
        finishedBackstep = true;
        ikWeight = 1.0f;
        if (animationControl)
        {
            animationControl.TurnOffRootMotion();
        }
        // A chase restarted here can roll a jump attack or a running attack right away.
        revertToChase();
    }

    /// <summary>
    /// Only starts the animation and stops pathing; the grunt leaves the ground when the animation
    /// calls JumpAttackStart.
    /// </summary>
    void doJumpAttack()
    {
        anim.SetTrigger("jump_attack");
        ikWeight = 0;
        pathfinder.StopMovement();
        SetState(AIState.Jump);
    }

    /// <summary>
    /// Fixes the landing point once, when the jump starts. Example: with the player 10 units away
    /// and jumpAttackRange 7.5, the offset is cut to 7.5 units in the player's direction.
    /// </summary>
    public void JumpAttackStart()
    {
        inAir = true;
        jumpAttackTimer = 0;
        jumpStart = transform.position;
        jumpEnd = PlayerGlobal.instance.transform.position - jumpStart;
        if (jumpEnd.magnitude > jumpAttackRange)
        {
            jumpEnd = jumpEnd.normalized * jumpAttackRange;
        }
        jumpEnd = jumpStart + jumpEnd;
    }
    /// <summary>
    /// Called when the jump animation ends; revertToChase sees state Jump at this point and so
    /// cannot chain a second jump.
    /// </summary>
    public void JumpAttackEnd()
    {
        ikWeight = 1.0f;
        revertToChase();
    }
    /// <summary>
    /// Moves the body along a scripted path: a ground lerp plus a vertical arc. Velocity is zeroed
    /// each tick so physics does not add to that path.
    /// </summary>
    void updateJumpAttack()
    {
        if (inAir)
        {
            jumpAttackTimer += Time.fixedDeltaTime / maxJumpAttackTime;
            body.MovePosition(Vector3.Lerp(jumpStart, jumpEnd, jumpXZCurve.Evaluate(jumpAttackTimer)) + Vector3.up * jumpHeight * jumpCurve.Evaluate(jumpAttackTimer));
            body.velocity = Vector3.zero;
            movement.UpdateRotation(Time.fixedDeltaTime * 5.0f, (jumpStart - jumpEnd).normalized, 180.0f);
            lookIk.SetWeight(0);
            // Landing logic runs once because inAir is cleared. The state stays Jump until
            // JumpAttackEnd.
            if (jumpAttackTimer >= 1.0f)
            {
                if (jumpSlamImpactPrefab)
                {
                    RaycastHit rh;
                    // The impact is placed on solid ground up to 4 units below a point 2 units
                    // ahead; if nothing is hit, it is placed at that point.
                    if (Physics.Raycast(transform.position + transform.forward * 2.0f, Vector3.down, out rh, 4.0f, (int)Globals.instance.solidLayers))
                    {
                        Instantiate(jumpSlamImpactPrefab, rh.point, Quaternion.Euler(-90.0f,0,0));
                    }
                    else
                    {
                        Instantiate(jumpSlamImpactPrefab, transform.position + transform.forward * 2.0f, Quaternion.Euler(-90.0f, 0, 0));
                    }
                }

                inAir = false;
                ScreenShake.Shake(6.0f, 8);
                stateTimer = 1.0f;
                SoundEngine.Event("Grunt_JumpAttackLand", gameObject);
            }

        }
    }

    /// <summary>
    /// Turns more sharply (0.3 instead of 0.1) at the moment of the swing. It then sets attackTimer
    /// so the Attack state stops aiming and checks for hits.
    /// </summary>
    public override void StartAttackAnimation()
    {
        aimAttack(0.3f);
        attackTimer = 1;
        SoundEngine.Event("MeleeEnemyAttack", gameObject);
    }

    public override void EndAttackAnimation()
    {
        // Keeps the heading the swing ended on before any backstep or chase.
        movement.AbsorbCurrentAngle();
        if (!tryBackstep(backstepChanceAfterAttack))
        {
            revertToChase();
        }
    }

    /// <summary>
    /// Opens a 0.2 s window during which the Attack state sweeps for hits. It also clears the
    /// running-attack flag, so the next attack is normal unless revertToChase rolls it again.
    /// </summary>
    public override void ApplyDamage()
    {
        if (slashMesh)
        {
            slashMesh.Trigger(1.0f, "");
        }
        hitCheckTimer = 0.2f;
        doRunningAttackNext = false;
    }

    /// <summary>
    /// Outside a jump, a jump attack is rolled when the player is between attackRange+2 and
    /// jumpAttackRange+2 (5.5 to 9.5 units by default) with jumpAttackChance. Otherwise it may flag
    /// a running attack, then enters ChaseToAttack. The 2-second stateTimer delays
    /// randomlyChangeMind.
    /// </summary>
    void revertToChase()
    {
        if (GetState() != AIState.Jump)
        {
            if (jumpAttackRange > 0)
            {
                float d = DistanceToPoint(PlayerGlobal.instance.transform.position);
                if (d < (jumpAttackRange + 2.0f) && d > (attackRange + 2.0f) && Random.Range(0.0f, 1.0f) < jumpAttackChance)
                {
                    doJumpAttack();
                    return;
                }
            }
        }
        if (chanceToDoRunningAttack > 0)
        {
            if (Random.Range(0.0f, 1.0f) < chanceToDoRunningAttack)
            {
                doRunningAttackNext = true;
            }
        }
        SetState(AIState.ChaseToAttack);
        stateTimer = 2.0f;
    }

    void chaseToRange(float range)
    {
        // Paths toward the hunter's last known player position and stops within range.
        pathfinder.MoveToPoint(hunter.GetLastKnownPlayerPosition(), range);
        // The slow phase is skipped entirely when a running attack is pending.
        if (slowTimer > 0 && !doRunningAttackNext)
        {
            slowTimer -= Time.fixedDeltaTime;//Running animation starts first           
            movement.slowDownMultiplier = 0.6f;
            anim.SetFloat("speed", 0.5f);
        }
        else
        {
            movement.maxSpeed = movementSpeed;
            anim.SetBool("engaged", true);
            movement.slowDownMultiplier = slowDownMultiplier;
        }

        // A running attack starts from three times attackRange (10.5 units by default) because the
        // charge covers the gap.
        if (doRunningAttackNext && DistanceToPoint(PlayerGlobal.instance.transform.position) < attackRange*3.0f)
        {
            canAttackTimer = 0; //do attack asap, and then continue the state
            startAttack();
        }
        else if (DistanceToPoint(PlayerGlobal.instance.transform.position) < attackRange)
        {
            if (canAttackTimer <= 0)
            {
                startAttack();
            }
            else
            {
                // An attack delay that has not run out becomes a sidestep for that many seconds,
                // ending in DecideAttack. The delay is then cleared.
                startSideStep(canAttackTimer);
                canAttackTimer = 0;
            }
        }
        else
        {
            // Lost time only builds up when the player is unseen and the grunt is within 3 units
            // of its destination; any sighting resets it.
            if (!alwaysKnowWherePlayerIs)
            {
                canStillSeePlayer = CanSeePlayer(false);
                if (!canStillSeePlayer && pathfinder.DistanceToDestination() < 3.0f)
                {
                    updateLostTimer();
                }
                else
                {
                    lostTimer = 0;
                }
            }
        }
    }
    /// <summary>
    /// Only after stateTimer runs out and while the player is beyond twice attackRange. Half the
    /// time it pauses for 1 second (Pause then goes to Idle); otherwise it waits another 2 seconds
    /// before rolling again.
    /// </summary>
    void randomlyChangeMind()
    {
        if (stateTimer <= 0 && Vector3.Distance(transform.position, PlayerGlobal.instance.transform.position) > attackRange*2.0f)
        {
            stateTimer = 2.0f;
            if (Random.Range(0,100) < 50)
            {
                stateTimer = 1.0f;
                SetState(AIState.Pause);
            }
        }
    }

    public void Fear()
    {        
        getFeared();        
    }

    void getFeared()
    {
        // When corpses dissolve, the Feared state is never entered and the grunt keeps chasing.
        if (RagdollControl.dissolveCorpses)//skips State.Feared
        {
            revertToChase();
            return;
        }         
        SetState(AIState.Feared);
        
    }

    void updateLostTimer()
    {
        // Called from FixedUpdate, where Unity reports the fixed step as Time.deltaTime.
        lostTimer += Time.deltaTime;
        if (lostTimer >= timeToBeLost)
        {
            SetState(AIState.Idle);
        }
    }
    public override bool SetState(AIState newState)
    {
        // Refuses all changes while a stun is still running. EndStagger sets stateTimer to 0 first
        // so that its own transitions go through.
        if (GetState() == AIState.Interrupt && stateTimer > 0.0f)
        {
            return false;
        }
        if (movement)
        {
            // Full speed is restored before the base call, even if the change then fails; Idle and
            // sidesteps lower it again below.
            movement.maxSpeed = movementSpeed;
        }
        if (base.SetState(newState))
        {
            // Leaving a sidestep or backstep turns off the root motion those states turned on.
            if (oldState == AIState.SideStepLeft || oldState == AIState.SideStepRight || oldState == AIState.BackStep)
            {
                animationControl.TurnOffRootMotion();
            }
            if (anim)
            {
                anim.SetBool("strafe", false);
            }

            rotationOffset = 180.0f;

            switch (newState)
            {
                case AIState.Chase:
                case AIState.ChaseToAttack:
                    if (movement)
                    {
                        movement.SetShouldUpdateRotation(true);
                        endWandering();                        
                        if (!combatEngagement.IsInCombat())
                        {
                            EngageCombat();
                        }
                    }
                    slowTimer = Random.Range(0.0f, maxSlowTimer) - stunTime;
                    if (slowTimer > 0)
                    {
                        anim.SetBool("engaged", false);
                    }

                    // Rolled again each time a chase starts, so each approach gets a new attack
                    // delay.
                    canAttackTimer = Random.Range(0.0f, maxCanAttackTimer) - 1.0f;
                    break;
                case AIState.Attack:
                    if (anim)
                    {
                        if (doRunningAttackNext)
                        {
                            anim.SetTrigger("run_attack");
                            SoundEngine.Event("Grunt_DashAttackStart", gameObject);
                        }
                        else
                        {
                            anim.SetTrigger("attack");
                        }
                    }
                    SoundEngine.Event("MeleeEnemyCharge", gameObject);
                    // Seeds the smoothed aim that aimAttack eases and that running attacks follow.
                    trackedAimVector = (transform.position - PlayerGlobal.instance.transform.position).normalized;

                    break;
                case AIState.Idle:
                    // Idle drops back to half speed and leaves combat.
                    movement.maxSpeed = movementSpeed * 0.5f;
                    DisengageCombat();
                    break;
                case AIState.Interrupt:
                    stateTimer = stunTime;
                    break;
                case AIState.SideStepLeft:
                    sideStepModifier = -1;
                    animationControl.TurnOnRootMotion();
                    break;
                case AIState.SideStepRight:
                    sideStepModifier = 1;
                    animationControl.TurnOnRootMotion();
                    break;
                case AIState.Feared:
                    movement.SetShouldUpdateRotation(true);
                    break;
                case AIState.PathTest:
                    // Always-aware grunts path to the player's actual position; others use the
                    // hunter's last known position.
                    if (alwaysKnowWherePlayerIs)
                    {
                        pathfinder.MoveToPoint(PlayerGlobal.instance.transform.position, 2.0f);
                    }
                    else
                    {
                        pathfinder.MoveToPoint(hunter.GetLastKnownPlayerPosition(), 2.0f);
                    }
                    break;
                case AIState.BackStep:
                    ikWeight = 0;
                    anim.SetTrigger("backstep");
                    SoundEngine.Event("Grunt_BackStep", gameObject);
                    break;
                default:
                    break;
            }
            return true;
        }
        else
        {
            Debug.Log("Failed to set state: " + newState);
        }
        return false;
    }

    /// <summary>
    /// A dead player sends the grunt to Idle instead of attacking.
    /// </summary>
    protected virtual void startAttack()
    {
        if (PlayerGlobal.instance.IsAlive())
        {
            SetState(AIState.Attack);
        }
        else
        {
            SetState(AIState.Idle);
        }
    }
    /// <summary>
    /// t is the sidestep duration; a coin flip picks the direction.
    /// </summary>
    void startSideStep(float t)
    {
        stateTimer = t;
        if (Random.Range(0,100) < 50)
        {
            SetState(AIState.SideStepLeft);
        }
        else
        {
            SetState(AIState.SideStepRight);
        }
    }
    void updateSideStep()
    {
        if (stateTimer <= 0)
        {
            pathfinder.StopMovement();
            stateTimer = 0.01f;
            SetState(AIState.DecideAttack);
        }
        else
        {
            // Rotating the player-to-grunt vector 90° about Y gives a direction around the player;
            // sideStepModifier picks which way.
            Vector3 v = transform.position - PlayerGlobal.instance.transform.position;
            v.Normalize();
            v = Quaternion.Euler(0, 90.0f, 0) * v;
            anim.SetFloat("speed", 0.5f);
            movement.maxSpeed = movementSpeed * visualStunTime;
            movement.TakeMovementInput(v, sideStepModifier);
        }
    }

    /// <summary>
    /// Sweeps a sphere scaled by the x scale from the weapon hitbox along the grunt's forward
    /// direction, as far as the body moves this tick, and damages each Player-tagged collider it
    /// hits that has a Damageable.
    /// </summary>
    void checkHitPlayer()
    {
        if (hitCheckTimer > 0)
        {
            hitCheckTimer -= Time.fixedDeltaTime;
        }
        RaycastHit[] collisions = Physics.SphereCastAll(weaponHitbox.position, hitRadius*transform.localScale.x, transform.forward, body.velocity.magnitude * Time.fixedDeltaTime);
        for (int cc = 0; cc < collisions.Length; cc++)
        {
            if (collisions[cc].collider.CompareTag("Player"))
            {
                Damageable pd = collisions[cc].collider.gameObject.GetComponent<Damageable>();
                if (pd)
                {
                    pd.ReceiveDamage(1.0f, 0.5f, transform.position, weaponHitbox.position);
                }
            }
        }
    }
    

    /// <summary>
    /// For running attacks the turn rate is cut to 10% and the grunt moves along the smoothed aim,
    /// so it charges in a curve rather than snapping to the player.
    /// </summary>
    void aimAttack(float lerp = 0.1f)
    {
        Vector3 p = PlayerGlobal.instance.transform.position;
        Vector3 v = transform.position - p;
        if (doRunningAttackNext)
        {
            lerp *= 0.1f;
        }
        movement.UpdateRotation(lerp, v.normalized, attackRotationOffset);
        trackedAimVector = Vector3.Lerp(trackedAimVector, v.normalized, Time.fixedDeltaTime*2.0f);
        if (doRunningAttackNext)
        {
            movement.TakeMovementInput(-trackedAimVector.normalized, 1);
        }
    }

    void updateIdle()
    {
        // Always-aware grunts, or grunts that see the player in their field of view after any path
        // break has ended, test the path. Otherwise they patrol if they have a route, or wander
        // when wanderIdle is set.
        if (alwaysKnowWherePlayerIs || (CanSeePlayer(fov) && pathfindingBreakTimer <= 0))
        {
            SetState(AIState.PathTest);
        }
        else
        {
            if (patrol != null && patrol.HasPatrolRoute())
            {
                patrol.FollowPatrolRoute();
            }
            else
            {
                if (wanderIdle)
                {
                    updateWander();
                }
            }
        }
    }

    public override void BecomeHostile()
    {
        revertToChase();
    }
    /// <summary>
    /// Stores the reported position but only wakes the grunt from Idle; active states keep going.
    /// </summary>
    public override void CommunicateTargetPosition(Vector3 p)
    {
        lastKnownTargetPos = p;
        if (GetState() == AIState.Idle)
        {
            revertToChase();
        }
    }

    public void OnDeath()
    {
        DisengageCombat();
        anim.SetBool("dead", true);
        SetState(AIState.Dead);
    }

    /// <summary>
    /// Siblings are woken with combat engaged and, if idle, start chasing.
    /// </summary>
    public override void WakeSibling()
    {
        base.WakeSibling();
        EngageCombat();
        if (GetState() == AIState.Idle)
        {
            revertToChase();
        }
    }

    public override void EngageCombat()
    {
        base.EngageCombat();
        // Engaging combat also wakes the grunt's sibling group.
        if (siblingGroup)
        {
            siblingGroup.WakeSiblings();
        }
    }
    public void GetHit()
    {
        EngageCombat();
        if (GetState() == AIState.Idle)
        {
            revertToChase();
        }
        anim.SetTrigger("takedamage");
    }
    /// <summary>
    /// Stops all motion and enters Interrupt, which lasts stunTime. FixedUpdate calls EndStagger
    /// when it expires.
    /// </summary>
    public void Stagger()
    {
        attackTimer = 0;
        if (animationControl)
        {
            animationControl.TurnOnRootMotion();
        }
        if (body)
        {
            body.velocity = Vector3.zero;
        }
        if (pathfinder)
        {
            pathfinder.StopMovement();
        }
        if (movement)
        {
            movement.SetVelocity(Vector3.zero);
        }
        SetState(AIState.Interrupt);
        if (anim)
        {
            anim.SetBool("hit", true);
        }
    }
    public override void EndStagger()
    {
        // Clears the stun timer first so SetState's stun guard lets the following transition
        // through.
        stateTimer = 0;
        animationControl.TurnOffRootMotion();
        anim.SetBool("hit", false);
        DamageablePotCharacter dpc = GetComponent<DamageablePotCharacter>();
        bool b = false;
        if (dpc)
        {
            b = dpc.HasPotHP();
        }
        if (!tryBackstep(backstepChanceAfterStun))
        {
            // A grunt that is still alive with 1 health or less and no pot HP flees half the time;
            // otherwise it resumes the chase.
            if (dp.GetCurrentHealth() <= 1f && IsAlive() && Random.Range(0, 100) < 50 && !b)
            {
                getFeared();
            }
            else
            {
                revertToChase();
            }
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(weaponHitbox.position, hitRadius*transform.localScale.x);
    }

    /// <summary>
    /// Starts the 2-second BeingBorn state. The animator and animation control are fetched again
    /// here, which lets this run before Start has cached them.
    /// </summary>
    public void ZombieSpawn()
    {
        SoundEngine.Event("GravediggerMinionSpawn", gameObject);
        stateTimer = 2;
        anim = GetComponentInChildren<Animator>();
        if (animationControl == null)
        {
            animationControl = GetComponentInChildren<AI_Animation>();
        }
        animationControl.Zombie();
        SetState(AIState.BeingBorn);
    }
}

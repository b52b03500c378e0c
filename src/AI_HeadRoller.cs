/*
 * Drives a rolling enemy as a state machine built on AI_Wanderer. FixedUpdate runs the current
 * state's step. SetState applies each state's entry effects, and animation events move the enemy
 * between phases. Seeing the player calls engageLogic, which picks Turn, Chase, PrepDash or
 * BackStep by flat distance. Prep and turn states rotate during animation hops, and Dash steers a
 * roll at the player until a head-on bump or a 10-second timeout stuns it. DestroyHead switches to
 * a headless mode that zeroes vision settings, never chooses PrepDash and leaves Dash on its first
 * step.
 */
using UnityEngine;

public class AI_HeadRoller : AI_Wanderer 
{
    /// <summary>
    /// Scales the per-step yaw blend while rolling: at turnSpeed 1 and a 0.02 s fixed step, the
    /// roller closes 2% of its remaining angle to the player each step.
    /// </summary>
    public float turnSpeed = 1.0f;
    /// <summary>
    /// Flat distances that split engageLogic: under tooCloseRange it turns away, under tooFarRange
    /// it chases, beyond that it prepares a dash. tooFarRange times 0.8 (20 units) also caps
    /// retreat points.
    /// </summary>
    float tooCloseRange = 16.0f;
    float tooFarRange = 25.0f;
    float roamDistance = 10.0f;
    /// <summary>
    /// fallenCollider and backCollider are toggled opposite each other by Anim_OnBack and
    /// Anim_SheildUp. GetHit only startles the enemy while backCollider is enabled.
    /// </summary>
    public Collider fallenCollider;
    public Collider backCollider;

    public GameObject impactPrefab;

    AILookAtIK lookIk;

    CharacterMoveRootAnim movement;

    /// <summary>
    /// When set in the inspector, Start calls DestroyHead so the enemy begins headless.
    /// </summary>
    public bool headless = false;

    public GameObject headlessRagdollPrefab;

    DamageableCharacter dmgChar;

    public ParticleSystem dustParticles;


    protected override void Start()
    {
        base.Start();
        // dmgChar must be cached before the headless check below, because DestroyHead swaps its
        // ragdoll prefab only when dmgChar is found.
        movement = GetComponent<CharacterMoveRootAnim>();
        lookIk = GetComponent<AILookAtIK>();
        dmgChar = GetComponent<DamageableCharacter>();

        if(headless)
            DestroyHead();
    }

    private void FixedUpdate()
    {
        // stateTimer counts down only here. Idle uses it as a 3-second wait before falling back to
        // patrol or wander.
        if(stateTimer > 0.0f)
            stateTimer -= Time.fixedDeltaTime;

        switch(GetState())
        {
            case AIState.Patrol:
                updateWander();
                if(CanSeePlayer(fov ))
                {
                    engageLogic();
                }
                break;
            case AIState.Idle:
                if(CanSeePlayer(fov))
                {
                    engageLogic();
                }
                else if(stateTimer <= 0.0f)
                {
                    // Once the Idle wait runs out without the player in sight, combat is dropped.
                    // The enemy then follows a patrol route if one exists, or otherwise starts
                    // wandering when wanderIdle is set.
                    if(IsInCombat())
                    {
                        DisengageCombat();
                    }

                    if(patrol != null && patrol.HasPatrolRoute())
                        {
                            patrol.FollowPatrolRoute();
                            patrol.IsPaused();
                        }
                    else if(wanderIdle)
                    {
                        SetState(AIState.Patrol);
                    }
                }
                break;
            case AIState.PrepDash:
            {
                // hop is true only between the two Anim_Hop events, so this rotation happens only
                // during the hop part of the animation.
                if(hop)
                    updateHop(PlayerGlobal.instance.transform.position);
                break;
            }
            case AIState.Turn:
            {
                if(hop)
                    updateHop(PlayerGlobal.instance.transform.position);

                break;
            }
            case AIState.Dash:
                selfDamageable.SetInvul(0.2f);

                updateRoll();
                // A headless roller goes straight from its first Dash step to the stun state.
                if(headless)
                    SetState(AIState.Interrupt);

                break;

            case AIState.Chase:
                chase();
                break;

            case AIState.BackStep:
                runAway();
                break;
                
        }
    }

    public void StopPatrol()
    {
        stop();
        anim.SetTrigger("look");
    }
    

    void Update()
    {
        updateIk();
    }

    /// <summary>
    /// Runs the base transition, then applies entry effects for the new state whether or not the
    /// base accepted it. The base result is only passed back to the caller.
    /// </summary>
    public override bool SetState(AIState newState)
    {
        bool result = base.SetState(newState);

        switch(newState)
        {
            case AIState.Idle:
                // Idle waits 3 seconds, counted down in FixedUpdate, before the patrol or wander
                // fallback.
                stateTimer = 3.0f;
                stop();
                if(!CanSeePlayer(fov))
                    anim.SetTrigger("look");
                break;

            case AIState.PrepDash:
                anim.SetTrigger("engage");
                break;

            case AIState.Dash:
                // Dash restarts its 10-second roll timeout from zero.
                backupInteruptTimer = 0.0f;
                break;

            case AIState.Interrupt:
                anim.SetTrigger("stun");
                DisengageCombat();
                break;

            case AIState.BackStep:
                stop();
                // BackStep picks a retreat point and starts pathing toward it. runAway then polls
                // progress each step.
                chooseRandomPoint();
                break;

            case AIState.Turn:
                stop();
                anim.SetTrigger("run");
                break;
        }

        return result;
    }

    /// <summary>
    /// Only startles an enemy that is out of combat and upright with its back collider active. Hits
    /// while fallen or already fighting do nothing here.
    /// </summary>
    public void GetHit()
    {
        if(!IsInCombat() && backCollider.enabled)
        {
            startleAwake();
        }
    }

    /// <summary>
    /// Seconds spent rolling. It is reset by stop() and on entering Dash, and at 10 s updateRoll
    /// gives up through backupInterupt.
    /// </summary>
    float backupInteruptTimer = 0.0f;

    void updateIk()
    {
        if(IsInCombat())
        {
            lookIk.LookAt(PlayerGlobal.instance.transform.position, 1.0f);
        }
    }

    /// <summary>
    /// Enters headless mode: swaps in the headless ragdoll, deactivates both hit colliders'
    /// objects, and zeroes fov (which FixedUpdate passes to CanSeePlayer) and visionDistance.
    /// </summary>
    public void DestroyHead()
    {
        headless = true;
        if(dmgChar)
        {
            dmgChar.ragDollPrefab = headlessRagdollPrefab;
        }
        backCollider.gameObject.SetActive(false);
        fallenCollider.gameObject.SetActive(false);

        fov = 0.0f;
        visionDistance = 0.0f;
        
    }

    Vector3 playerPos;
    float angle;
    float playerAngle;
    /// <summary>
    /// hopTween runs from 0 to 1 during a hop. Starting at 1 keeps updateHop inactive until
    /// Anim_Hop resets it.
    /// </summary>
    float hopTween = 1.0f;
    bool hop = false;

    /// <summary>
    /// Eases the yaw toward the target while hopTween is below 1. The start angle is re-read every
    /// step while the blend factor grows, so the turn speeds up and completes when hopTween reaches
    /// 1. At 2.4 per second that takes about 0.42 s, since Time.deltaTime inside FixedUpdate is the
    /// fixed step. In Turn the goal is flipped 180 degrees, so the enemy ends up facing away.
    /// </summary>
    void updateHop(Vector3 target)
    {
        if(hopTween < 1.0f)
        {
            hopTween += Time.deltaTime * 2.4f;

            playerPos = PlayerGlobal.instance.transform.position;

            Vector3 dir = target - transform.position;
            angle = transform.rotation.eulerAngles.y;

            playerAngle = Mathf.Atan2(dir.normalized.x, dir.normalized.z) * Mathf.Rad2Deg;

            if(GetState() == AIState.Turn)
                playerAngle += 180.0f;

            transform.rotation = Quaternion.Euler(0.0f, Mathf.LerpAngle(angle, playerAngle, hopTween), 0.0f);
        }
    }

    /// <summary>
    /// Steers the roll toward the player's current position by a small fraction of the yaw gap each
    /// step, and counts rolling time. After 10 s without a collision ending the roll,
    /// backupInterupt stuns it.
    /// </summary>
    void updateRoll()
    {
   
        Vector3 dir = PlayerGlobal.instance.transform.position - transform.position;
        dir.Normalize();


        float angle = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;

        transform.rotation = Quaternion.Euler(0.0f, Mathf.LerpAngle(transform.rotation.eulerAngles.y, angle, Time.fixedDeltaTime * turnSpeed), 0.0f);
            
        backupInteruptTimer += Time.deltaTime;
        if(backupInteruptTimer >= 10.0f)
        {
            backupInterupt();
            return;
        }
        
    }

    /// <summary>
    /// Timeout exit for a roll that never hit anything: reverses facing, clears velocity, plays the
    /// bash shake and sound, then stuns through Interrupt just as a wall hit does.
    /// </summary>
    void backupInterupt()
    {
        stop();

        transform.forward = -transform.forward;
        body.velocity = Vector3.zero;
        ScreenShake.Recoil(transform.forward, 3.0f, 6, gameObject);
        SoundEngine.Event("HeadrollerBash", gameObject);

        movement.AbsorbCurrentAngle();
        SetState(AIState.Interrupt);
}

    Vector3 lastPlayerPos;

    /// <summary>
    /// Ends a roll on a head-on bump. The first contact normal must be nearly horizontal (y between
    /// -0.2 and 0.2, so floors and ceilings are ignored) and point against the facing (dot below
    /// -0.24). An invulnerable Damageable cancels the bounce, so the roll continues. Any other
    /// Damageable takes 1 damage, and plain surfaces just stop the roll.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        if(GetState() == AIState.Dash)
        {
            if(collision.contacts[0].normal.y > -0.2f && collision.contacts[0].normal.y < 0.2f)
            {
                if(Vector3.Dot(collision.contacts[0].normal, transform.forward) < -0.24f)
                {
                    Damageable dmg = collision.gameObject.GetComponent<Damageable>();
                    if(dmg)
                    {
                        if(dmg.IsInvul())
                            return;
                        
                        dmg.ReceiveDamage(1, 5.0f, transform.position, collision.contacts[0].point, Damageable.DamageType.Standard);
                    }
                

                    stop();

                    // Facing is set into the surface, opposite the normal, before the recoil and
                    // impact effect are aimed along it.
                    transform.forward = -collision.contacts[0].normal;
                    body.velocity = Vector3.zero;
                    ScreenShake.Recoil(transform.forward, 3.0f, 6, gameObject);
                    Instantiate(impactPrefab, collision.contacts[0].point, transform.rotation);
                    SoundEngine.Event("HeadrollerBash", gameObject);

                    movement.AbsorbCurrentAngle();
                    SetState(AIState.Interrupt);
                }
                
            }
        }
    }



    
    /// <summary>
    /// Engages combat once, with the engage sound, then picks a state by horizontal distance to the
    /// player. For example, 10 units gives Turn if in combat, 20 gives Chase, and 30 gives
    /// PrepDash, or BackStep when headless.
    /// </summary>
    void engageLogic()
    {
        if(!engaged)
        {
            EngageCombat();
            SoundEngine.Event("HeadrollerEngage", gameObject);
        }

        Vector3 dir = transform.position - PlayerGlobal.instance.transform.position;
        dir.y = 0.0f;
        float dist = dir.magnitude;


        if(dist < tooCloseRange)
        {
            if(IsInCombat())
            {
                SetState(AIState.Turn);
            }
        }
        else if(dist < tooFarRange)
        {
            SetState(AIState.Chase);
        }
        else
        {
            if(headless)
            {
                SetState(AIState.BackStep);
            }
            else
                SetState(AIState.PrepDash);
        }

        EngageCombat();
    }


    /// <summary>
    /// Reacts to an out-of-combat hit by turning away at once, skipping the distance checks in
    /// engageLogic.
    /// </summary>
    void startleAwake()
    {
        SetState(AIState.Turn);

        EngageCombat();
    }

    /// <summary>
    /// Chase ends as soon as the flat distance is under tooFarRange or the pathfinder reports
    /// failure, handing over to PrepDash (Idle when headless). Otherwise it re-requests a path to
    /// the player's current position every step.
    /// </summary>
    void chase()
    {
        Vector3 dir = transform.position - PlayerGlobal.instance.transform.position;
        dir.y = 0.0f;
        float dist = dir.magnitude;

        if(dist < tooFarRange || pathfinder.PathFailed())
        {
         
            stop();
            if(headless)
            {
                SetState(AIState.Idle);
                return;
            } 
            
            SetState(AIState.PrepDash);
        }
        else
        {
            pathfinder.MoveToPoint(PlayerGlobal.instance.transform.position, 2.0f);
        }
    }

    /// <summary>
    /// Leaves the back-step when the player is farther than tooCloseRange, the roller is within 2
    /// units of runPoint, or the path failed. It then stops and prepares a dash (Idle when
    /// headless); otherwise it keeps pathing to runPoint.
    /// </summary>
    void runAway()
    {
        Vector3 dir = transform.position - PlayerGlobal.instance.transform.position;
        dir.y = 0.0f;
        float dist = dir.magnitude;

        dir = transform.position - runPoint;
        dir.y = 0.0f;
        float dist2 = dir.magnitude;

        bool requestFailed = pathfinder.PathFailed();

        if(requestFailed)
            Debug.Log("Fail");

        if((dist > tooCloseRange || dist2 < 2.0f) | requestFailed)
        {
        
            stop();
            if(headless)
            {
                SetState(AIState.Idle);
                return;
            } 
            SetState(AIState.PrepDash);
        }
        else
        {
            pathfinder.MoveToPoint(runPoint, 2.0f);
        }
    }

    /// <summary>
    /// Retreat target set by chooseRandomPoint and drawn as a blue sphere by OnDrawGizmos.
    /// </summary>
    Vector3 runPoint;

    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(runPoint, 1.0f);
        Gizmos.DrawWireSphere(transform.position, tooCloseRange);
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, tooFarRange);
    }

    /// <summary>
    /// Tries three retreat directions: straight away from the player and the two perpendiculars.
    /// Each is clamped by bestPosCheck, and the one farthest from the roller wins. Ties keep the
    /// earlier candidate, so straight away wins when all three reach the 20-unit cap.
    /// </summary>
    void chooseRandomPoint()
    {
        Vector3 playerdir = PlayerGlobal.instance.transform.position - transform.position;
        Vector3 testpos = transform.position - playerdir;


        float dist = 0.0f;

        Vector3 pos = bestPosCheck(testpos);
        dist = Vector3.Distance(pos, transform.position);

        // Rotating playerdir 90 degrees about Y and subtracting it gives one sideways point; the
        // -90 case below gives the other side.
        Vector3 dir = Quaternion.Euler(0.0f, 90.0f, 0.0f) * playerdir;

        Vector3 testpos2 = transform.position - dir;

        testpos2 = bestPosCheck(testpos2);

        float dist2 = Vector3.Distance(testpos2, transform.position);

        if(dist2 > dist)
        {
            dist = dist2;
            pos = testpos2;
        }




        dir = Quaternion.Euler(0.0f, -90.0f, 0.0f) * playerdir;

        testpos2 = transform.position - dir;

        testpos2 = bestPosCheck(testpos2);

        dist2 = Vector3.Distance(testpos2, transform.position);

        if(dist2 > dist)
        {
            dist = dist2;
            pos = testpos2;
        }

        runPoint = pos;
        pathfinder.MoveToPoint(runPoint, 2.0f);
    }

    /// <summary>
    /// Casts from one unit above the roller along the test direction. With no solid hit within 20
    /// units (0.8 × tooFarRange), the point lands 20 units out. A hit at 10 units gives a point 8
    /// units out, leaving a margin before the obstacle. Only the direction of testPos matters, not
    /// its distance.
    /// </summary>
    Vector3 bestPosCheck(Vector3 testPos)
    {
        Vector3 dir = testPos - transform.position;

        RaycastHit hit;
        if(Physics.Raycast(transform.position + Vector3.up, dir.normalized,out hit, tooFarRange * 0.8f, Globals.instance.solidLayers))
        {
            return transform.position + (hit.distance * 0.8f) * dir.normalized;
        }

        return transform.position + dir.normalized * tooFarRange * 0.8f;
    }

    /// <summary>
    /// Shared halt: clears the roll timeout and stops pathing, root-motion movement and dust. Each
    /// call is guarded in case that component is absent.
    /// </summary>
    void stop()
    {
        backupInteruptTimer = 0;
        if(pathfinder)
            pathfinder.StopMovement();
        if(movement)
            movement.Stop();

        if(dustParticles)
            dustParticles.Stop();
    }

    /// <summary>
    /// Animation event. A nonzero value starts a hop by resetting hopTween and setting hop, so
    /// updateHop rotates. Zero ends the hop, and if that happens during Turn the roller moves on to
    /// BackStep.
    /// </summary>
    public void Anim_Hop(int value)
    {
        if(value != 0)
        {
            Vector3 dir = PlayerGlobal.instance.transform.position - transform.position;

            movement.AbsorbCurrentAngle();

            // angle and playerAngle set here are recomputed by updateHop on its first step.
            angle = transform.rotation.eulerAngles.y;

            playerAngle = Mathf.Atan2(dir.normalized.x, dir.normalized.z) * Mathf.Rad2Deg;

            if(GetState() == AIState.Turn)
                playerAngle += 180.0f;

            lastPlayerPos = PlayerGlobal.instance.transform.position;
            hop = true;
            hopTween = 0.0f;
        }
        else
        {
            hop = false;

            movement.AbsorbCurrentAngle();
            if(GetState() == AIState.Turn)
            {
                SetState(AIState.BackStep);
            }
        }
    }

    /// <summary>
    /// Animation event that starts the roll: enters Dash, which resets the timeout, and starts the
    /// dust that stop() later halts.
    /// </summary>
    public void Anim_IsRolling()
    {
        SetState(AIState.Dash);
        dustParticles.Play();
    }

    /// <summary>
    /// Animation event for standing up: restores the upright collider pair and returns to Idle,
    /// which starts its 3-second wait.
    /// </summary>
    public void Anim_GotUp()
    {
        Anim_SheildUp();
        
        SetState(AIState.Idle);
    }

    /// <summary>
    /// On its back only fallenCollider is enabled; Anim_SheildUp below restores the upright pair.
    /// </summary>
    public void Anim_OnBack()
    {
        fallenCollider.enabled = true;
        backCollider.enabled = false;
    }

    public void Anim_SheildUp()
    {
        fallenCollider.enabled = false;
        backCollider.enabled = true;
    }

}

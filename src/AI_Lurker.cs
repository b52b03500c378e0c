/*
 * Runs a spider-like enemy as a state machine, advanced once per physics step: each step it aims
 * its head IK, checks weapon hits, runs the current state, feeds animator blend values and sheds
 * child eggs as health drops. State changes go through SetState, which applies per-state side
 * effects such as the attack wait, animator triggers and the dash vector. Attack and Jump end only
 * through animation events (Anim_FinishAttack, Anim_Jump). Dodges arrive as DoDodge or DoSideDodge
 * messages sent by DamageableCharacterDodge. Minions hatched from eggs start in SpawnMinion
 * through SpawnFromEgg.
 */
using UnityEngine;

public class AI_Lurker : AI_Brain
{
    public float minAttackWait;
    public float maxAttackWait;
    private AILookAtIK ikLook;

    /// <summary>
    /// Sign of the sideways strafe in Chase; Start and Anim_FinishAttack may flip it.
    /// </summary>
    private float strafeDirection = 1f;
    /// <summary>
    /// Chase keeps the player within a distance band: beyond maxDistance it walks in, inside
    /// minDistance it backs off, and in between it strafes; maxDistance also gates starting an
    /// attack or side dodge.
    /// </summary>
    private float maxDistance = 10f;
    private float minDistance = 5f;

    /// <summary>
    /// Dash speed in units per second; DoDodge sets 16 and DoSideDodge sets 24 before entering
    /// Dash.
    /// </summary>
    private float dodgeSpeed = 16f;

    private CharacterMovementControl movement;
    
    /// <summary>
    /// Horizontal vector from the player to this lurker (y zeroed), recomputed at the start of
    /// every physics step, so it points away from the player.
    /// </summary>
    private Vector3 pDiff;
    private Vector3 dodgeVector;
    /// <summary>
    /// Collected once in Start; an entry compares equal to null once its egg has destroyed itself,
    /// which eggCount and dropEgg rely on.
    /// </summary>
    private LurkerEgg[] eggList;
    private DamageableCharacterDodge dodger;

    private float eggCooldown;
    private Vector3 spawnVelocity;
    private float spawnTimer;
    private float dodgeRotation;
    /// <summary>
    /// Animator blend targets, z for forward and x for sideways, eased toward -1, 0 or 1 rather
    /// than set directly.
    /// </summary>
    private Vector3 relativeVelocity;
    private Vector3 attackVector;
    private bool aimAttack;
    /// <summary>
    /// True while airborne; set on entering Dash and by Anim_Jump(1), cleared by Anim_Jump(0).
    /// </summary>
    private bool inAir;

    public Transform weaponHitbox;
    public float hitRadius;
    /// <summary>
    /// While positive, checkHitPlayer sweeps the weapon hitbox each step; Anim_AttackFrames opens
    /// and closes this window.
    /// </summary>
    private float hitCheckTimer;

    /// <summary>
    /// Throttles step sounds so that at most one plays per 0.05 s.
    /// </summary>
    private float sfxStep;

    protected override void Start()
    {
        base.Start();
        movement = GetComponent<CharacterMovementControl>();
        ikLook = GetComponent<AILookAtIK>();
        dodger = GetComponent<DamageableCharacterDodge>();
        eggList = GetComponentsInChildren<LurkerEgg>();

        // Random.Range with ints returns 0 to 99, so values above 50 (51 to 99) give a 49 in 100
        // chance of flipping.
        if (Random.Range(0, 100) > 50)
        {
            strafeDirection *= -1f;
        }
    }

    private void FixedUpdate()
    {
        if (sfxStep > 0f)
        {
            sfxStep -= Time.fixedDeltaTime;
        }

        pDiff = transform.position - PlayerGlobal.instance.transform.position;
        pDiff.y = 0f;
        // Dot of forward with the direction away from the player; it stays below 0.3 unless
        // forward lies within about 73 degrees of pointing away.
        float dot = Vector3.Dot(transform.forward, pDiff.normalized);

        if (stateTimer > 0f)
        {
            stateTimer -= Time.fixedDeltaTime;
        }

        if (CanSeePlayer())
        {
            ikLook.LookAt(PlayerGlobal.instance.transform.position);
        }
        else
        {
            if (pathfinder.HasDestination())
            {
                ikLook.LookAt(pathfinder.GetNextWayPoint());
            }
        }
        // Runs before the state logic in every state, so an open hit window keeps sweeping even
        // after the state changes.
        checkHitPlayer();

        if (spawnTimer > 0f)
        {
            spawnTimer -= Time.fixedDeltaTime;
        }

        switch (GetState())
        {
            case AIState.SpawnMinion:
                // While airborne after hatching, horizontal velocity is forced back to the launch
                // value each step and only y comes from physics; once grounded the normal layer,
                // animator and movement return, and Chase starts after the 1 s spawnTimer.
                if (groundSensor.IsOnGround())
                {
                    gameObject.layer = LayerMask.NameToLayer("Enemy");
                    anim.enabled = true;
                    movement.enabled = true;
                    if (spawnTimer <= 0f)
                    {
                        SetState(AIState.Chase);
                    }
                }
                else
                {
                    Debug.Log("PRE SPIDER VEL: " + body.velocity);
                    spawnVelocity.y = body.velocity.y;
                    body.velocity = spawnVelocity;
                    Debug.Log("SPIDER VEL: " + body.velocity);
                }
                break;
            case AIState.Idle:
                if (CanSeePlayer(fov))
                {
                    SetState(AIState.Jump);
                }
                break;
            case AIState.Chase:
                if (CanSeePlayer())
                {
                    if (dot < 0.3f)
                    {
                        updateSideStep();
                        movement.UpdateRotation(Time.fixedDeltaTime * 5f, pDiff.normalized);
                        // stateTimer holds the random wait set on entering Chase; once it runs out
                        // within maxDistance, the 49 in 100 roll picks a side dodge, otherwise an
                        // attack.
                        if (stateTimer <= 0f && pDiff.magnitude < maxDistance) // close enough
                        {
                            if (Random.Range(0, 100) > 50)
                            {
                                DoSideDodge();
                                break;
                            }
                            SetState(AIState.Attack);
                        }
                        break;
                    }
                    // Facing too far from the player, so it hops instead of strafing; Jump only
                    // turns while in the air and returns to Chase when Anim_Jump reports landing.
                    SetState(AIState.Jump);
                    break;
                }
                usePathfinding();
                break;
            case AIState.Jump:
                if (inAir)
                {
                    movement.UpdateRotation(Time.fixedDeltaTime * 5f, pDiff.normalized);
                }
                break;
            case AIState.Attack:
                // Movement blend values ease to zero during the attack; the state is left only by
                // Anim_FinishAttack.
                relativeVelocity.z = Mathf.Lerp(relativeVelocity.z, 0f, Time.fixedDeltaTime * 5f);
                relativeVelocity.x = Mathf.Lerp(relativeVelocity.x, 0f, Time.fixedDeltaTime * 5f);
                if (aimAttack)
                {
                    movement.UpdateRotation(Time.fixedDeltaTime * 10f, attackVector);
                }
                break;
            case AIState.Dash:
                // Landing via Anim_Jump(0) already calls SetState(Chase); this check returns to
                // Chase if the state is still Dash while grounded.
                if (!inAir)
                {
                    SetState(AIState.Chase);
                    break;
                }
                // Lerp from p to p + v with t gives p + v·t, and dodgeVector has unit length, so a
                // 0.02 s step at speed 16 moves 0.32 units, i.e. 16 units per second.
                body.MovePosition(Vector3.Lerp(body.position, body.position + dodgeVector, Time.fixedDeltaTime * dodgeSpeed));
                break;
        }

        updateVisualVelocity();

        checkEggs();
    }

    private void checkEggs()
    {
        // Each drop arms a 3 s cooldown, so eggs leave one at a time.
        if (eggCooldown > 0f)
        {
            eggCooldown -= Time.fixedDeltaTime;
        }
        else
        {
            if (eggList.Length > 0)
            {
                float hpP = dodger.GetCurrentHealthPercent();
                int eggAliveCount = eggCount();
                // Example: with 5 eggs at 70% health one egg drops, and at 4 eggs none of the
                // rules match until health is below 60%; the rules stop dropping once 2 eggs
                // remain.
                if (eggAliveCount > 4 && hpP < 0.8f)
                {
                    dropEgg();
                    return;
                }
                if (eggAliveCount > 3 && hpP < 0.6f)
                {
                    dropEgg();
                    return;
                }
                if (eggAliveCount > 2 && hpP < 0.4f)
                {
                    dropEgg();
                }
            }
        }
    }

    private void dropEgg()
    {
        for (int i = 0; i < eggList.Length; i++)
        {
            // The first egg still present bursts, launched away from a point one unit in front of
            // the lurker; the cooldown is only set when an egg was found.
            if (eggList[i] != null)
            {
                eggList[i].Explode(transform.position + transform.forward, 1f);
                eggCooldown = 3f;
                break;
            }
        }
    }

    private int eggCount()
    {
        int retVal = 0;

        for (int i = 0; i < eggList.Length; i++)
        {
            // Unity's null check also counts destroyed eggs as gone.
            if (eggList[i] != null)
            {
                retVal += 1;
            }
        }

        return retVal;
    }

    public void OnDeath()
    {
        // Bursts every egg still present.
        for (int i = 0; i < eggList.Length; i++)
        {
            if (eggList[i] != null)
            {
                eggList[i].Explode(transform.position + transform.forward, 1f);
            }
        }
    }

    public void SpawnFromEgg(Vector3 v, float speedMod = 1f)
    {
        // The corpse layer and disabled animator and movement last until SpawnMinion detects
        // ground; components are fetched here because this is called right after Instantiate,
        // before Start has run.
        gameObject.layer = LayerMask.NameToLayer("Corpses");
        anim = GetComponent<Animator>();
        if (anim)
        {
            anim.enabled = false;
        }
        body = GetComponent<Rigidbody>();
        movement = GetComponent<SpiderMovementControl>();
        if (movement)
        {
            movement.enabled=false;
        }
        // Launch speed is 10 to 20 scaled by speedMod, e.g. 6 to 12 for a 0.6 modifier.
        body.velocity = v.normalized * (10f + Random.Range(0f, 10f)) * speedMod;
        spawnVelocity = body.velocity;
        spawnTimer = 1f;
        damageable = GetComponent<Damageable>();
        damageable.SetInvul(0.5f);
        SetState(AIState.SpawnMinion);
    }

    public void DoDodge()
    {
        dodgeSpeed=16f;
        // A rotation of 0 makes the dash run along pDiff, straight away from the player.
        dodgeRotation=0f;
        SetState(AIState.Dash);
        Debug.Log("DODGED");
    }

    public void DoSideDodge()
    {
        dodgeSpeed=24f;
        // Plus or minus 90 degrees turns the dash perpendicular to the player direction, with a 49
        // in 100 chance for +90.
        dodgeRotation = Random.Range(0,100) > 50 ? 90f : -90f;
        SetState(AIState.Dash);
        Debug.Log("SIDE DODGED");
    }
    
    public override bool SetState(AIState newState)
    {
        // Side effects apply only when the base accepts the change.
        bool didSetState = base.SetState(newState);
        if (didSetState)
        {
            switch (GetState())
            {
                case AIState.Chase:
                    stateTimer = Random.Range(minAttackWait, maxAttackWait);
                    break;
                case AIState.Attack:
                    anim.SetTrigger("attack");
                    // Putting the dodger on cooldown stops damage-triggered dodges from cutting
                    // off the attack wind-up.
                    dodger.OnCooldown();
                    break;
                case AIState.Jump:
                    anim.SetTrigger("hop");
                    break;
                case AIState.Dash:
                    inAir = true;
                    anim.SetTrigger("dodge");
                    // Uses pDiff and dodgeRotation as they are now, so dodge callers must set
                    // dodgeRotation and dodgeSpeed before calling SetState.
                    dodgeVector = Quaternion.Euler(0f, dodgeRotation, 0f) * pDiff.normalized;
                    break;
            }
        }
        return didSetState;
    }

    private void updateVisualVelocity()
    {
        anim.SetFloat("forward", relativeVelocity.z);
        anim.SetFloat("side",relativeVelocity.x);
    }

    private void updateSideStep()
    {
        // Example: at distance 12 it eases forward toward 1; at 3 it eases back toward -1; at 7 it
        // strafes toward strafeDirection.
        if (pDiff.magnitude > maxDistance)
        {
            relativeVelocity.z = Mathf.Lerp(relativeVelocity.z, 1f, Time.fixedDeltaTime * 5f);
            relativeVelocity.x = Mathf.Lerp(relativeVelocity.x, 0f, Time.fixedDeltaTime * 2f);
            return;
        }

        if (pDiff.magnitude < minDistance)
        {
            relativeVelocity.z = Mathf.Lerp(relativeVelocity.z, -1f, Time.fixedDeltaTime * 5f);
            relativeVelocity.x = Mathf.Lerp(relativeVelocity.x, 0f, Time.fixedDeltaTime * 2f);
            return;
        }
        
        relativeVelocity.z = Mathf.Lerp(relativeVelocity.z, 0f, Time.fixedDeltaTime * 5f);
        relativeVelocity.x = Mathf.Lerp(relativeVelocity.x, strafeDirection, Time.fixedDeltaTime * 5f);
    }
    
    private void usePathfinding()
    {
        if (PlayerGlobal.instance == null)
        {
            return;
        }
        // Cancels the countdown in FixedUpdate, so the attack wait does not run down while
        // path-following out of sight.
        stateTimer += Time.fixedDeltaTime;
        relativeVelocity.z = Mathf.Lerp(relativeVelocity.z, 1f, Time.fixedDeltaTime * 5f);
        relativeVelocity.x = Mathf.Lerp(relativeVelocity.x, 0f, Time.fixedDeltaTime * 5f);

        pathfinder.MoveToPoint(PlayerGlobal.instance.transform.position, 2f);
    }
    
    // Animation Events
    public void Anim_AttackFrames(int onVal)
    {
        // 1 opens a 0.4 s hit window; any other value closes it at once.
        if (onVal == 1)
        {
            hitCheckTimer=0.4f;
        }
        else
        {
            hitCheckTimer=0f;
        }
    }

    public void Anim_StartAttack()
    {
        aimAttack = true;
        // Mostly toward pDiff with a 0.2 pull against the current facing, frozen at attack start
        // and used by the Attack state for turning.
        attackVector = (0.8f * pDiff.normalized - transform.forward * 0.2f).normalized;
    }

    public void Anim_FinishAttack()
    {
        aimAttack = false;
        if(Random.Range(0,100) > 50)
        {
            strafeDirection *= -1f;
        }
        SetState(AIState.Chase);
    }
    
    public void Anim_Jump(int value)
    {
        if (value == 1)
        {
            inAir = true;
            SoundEngine.Event("LurkerDodge",gameObject);
        }
        else
        {
            inAir = false;
            SoundEngine.Event("LurkerLand",gameObject);
        }

        // Landing ends both Jump and Dash by returning to Chase.
        if (!inAir)
        {
            SetState(AIState.Chase);
        }
    }

    private void checkHitPlayer()
    {
        if (hitCheckTimer > 0f)
        {
            hitCheckTimer -= Time.fixedDeltaTime;
            // The sweep radius scales with the x scale, and its length is the distance moved this
            // step, so a stationary body sweeps zero distance.
            RaycastHit[] hits = Physics.SphereCastAll(weaponHitbox.position, hitRadius * transform.localScale.x, transform.forward, body.velocity.magnitude * Time.fixedDeltaTime);
            for (int i = 0; i < hits.Length; i++)
            {
                if (hits[i].collider.CompareTag("Player"))
                {
                    Damageable dm = hits[i].collider.gameObject.GetComponent<Damageable>();
                    if (dm)
                    {
                        // Each step of the window may apply another hit to the player.
                        dm.ReceiveDamage(1f, 0.5f, transform.position, weaponHitbox.position, Damageable.DamageType.Standard, 2f);
                    }
                }
            }
        }
    }
    
    public void Step(int value)
    {
        // Extra step events within 0.05 s are dropped.
        if (sfxStep <= 0f)
        {
            sfxStep = 0.05f;
            SoundEngine.Event("LurkerStep", gameObject);
        }
    }
}

/*
 * Runs a multi-phase boss fight as a state machine on top of AI_Brain. SetState runs the entry
 * actions for each state. FixedUpdate counts stateTimer down and runs each state's movement and
 * transitions, while Update blends the look-at IK weight, lifts the body during teleports and
 * fades its glow. Animation events (the Anim_ methods) move the fight forward from inside clips:
 * Anim_SnapToJump starts a jump, Anim_TeleportOut starts a rise and Anim_Clap starts bull
 * spawning. fightPhase chooses the loop: non-final phases jump around the arena and teleport out
 * on every third landing, while Final picks melee, missiles or mega slams from the boss's health.
 * stateTimer is shared by every timed state and also paces bull spawning and firing.
 */
using System.Collections.Generic;
using UnityEngine;

public class LodBoss : AI_Brain
{
    /// <summary>
    /// Chooses the branch Idle takes when its timer runs out, and in Start whether the "combat"
    /// animator float is set; Phase.Final hands decisions to updateFinalPhases.
    /// </summary>
    public Phase fightPhase;

    /// <summary>
    /// Seconds between triggering successive spawned bull knockers in SpawnMinion; it is written
    /// into stateTimer after each trigger.
    /// </summary>
    public float timeBetweenBulls = 1f;


    public Transform floorRoot;

    public ShortcutDoor[] doorList;
    ShortcutDoor openDoor;
    Vector3 doorVector;
    int doorIndex = 0;

    public GameObject lodSpaghetti;
    public ChromaticPulse chromaPulse;
    public ParticleSystem snapParticles;
    CharacterMoveRootAnim movement;

    public GameObject bullKnockerPrefab;

    List<Bullknocker> bullList = new List<Bullknocker>();

    public Transform[] bullKnockerSpawns;
    int bullIndex = 0;

    Vector3 pDiff;
    Vector3 pDiffN;

    public GameObject shooterDoorPrefab;
    public ShooterDoor[] shooterDoors;
    public Transform[] shooterDoorPositions;

    List<ShooterDoor> currentShooterDoors = new List<ShooterDoor>();

    public Transform safeTransform;

    public float attackRange = 12f;

    /// <summary>
    /// Turn-rate multiplier used while in Attack. Anim_BeginSlam sets it to 5 and the impact events
    /// reset it to 0, so the boss only turns toward the player between those events.
    /// </summary>
    float canAim = 0f;
    AILookAtIK lookIk;

    Renderer[] renderers;
    MaterialPropertyBlock _propBlock;

    public CameraRailRotation camFocus;

    float dropSpeed;

    public AnimationCurve jumpXZCurve;
    public AnimationCurve jumpYCurve;
    public GameObject slamImpactPrefab;
    public Transform slamTarget;
    Vector3 slamTargetPos;

    public bool floatingSafePoint;

    public Transform leftHand;
    public Transform rightHand;

    Vector3 leftHandPos;
    Vector3 rightHandPos;
    public MegaSphere megaSphere;
    bool visible = true;

    /// <summary>
    /// Sub-phase of the Final fight, recomputed from current health each time Idle's timer expires.
    /// </summary>
    Phase finalPhases;
    DamageableLordOfDoors dmg;

    /// <summary>
    /// 1 means fully shown and 0 fully faded; Update moves it toward the visible flag and fadeGlow
    /// applies it.
    /// </summary>
    float fadeValue = 1f;
    Color flashColor = new Color(1f, 1f, 1f, 0.2f);

    bool bullsSpawning = false;
    /// <summary>
    /// Shuffled copy of bullKnockerSpawns made in Anim_Clap; its length decides how many bulls
    /// spawn before spawning stops.
    /// </summary>
    Transform[] randBullPosList = new Transform[8];
    bool megaSlam = false;
    /// <summary>
    /// Counts jump landings; the third landing resets it to 0 and sends the boss to TeleportOut.
    /// </summary>
    int jumpCounter = 0;

    public float jumpHeight = 15f;
    public float jumpTime = 2f;
    bool prepJump = false;
    bool teleportOut = false;

    bool canAoeSlam = true;
    /// <summary>
    /// Melee attacks left before the Final fight's next special move; entering Melee decrements it
    /// and updateFinalPhases refills it.
    /// </summary>
    int melee_count = 1;
    public float startHp;

    bool firedMissiles = false;
    float ikLerpSpeed = 2f;

    protected override void Start()
    {
        base.Start();
        melee_count = 1;
        _propBlock = new MaterialPropertyBlock();
        lookIk = GetComponent<AILookAtIK>();
        movement = GetComponent<CharacterMoveRootAnim>();
        renderers = GetComponentsInChildren<Renderer>();
        if (slamTarget)
        {
            slamTarget.gameObject.SetActive(false);
        }
        // Gives the starting state a one-second countdown, so Idle waits that long before choosing
        // its first move.
        stateTimer = 1;
        if (fightPhase == Phase.Final)
        {
            anim.SetFloat("combat", 1f);
        }

        // dmg may be null; the health checks in Idle test for that, but updateFinalPhases reads it
        // directly.
        dmg = GetComponent<DamageableLordOfDoors>();
    }
    /// <summary>
    /// While in DecideAttack, every request except Teleport is refused and returns false, so
    /// through this method DecideAttack can only be left for the spaghetti teleport.
    /// </summary>
    public override bool SetState(AIState newState)
    {
        if (GetState() == AIState.DecideAttack && newState != AIState.Teleport)
        {
            return false;
        }
        // Entry actions below run only when the base class accepts the change.
        bool ret = base.SetState(newState);

        if (ret)
        {
            Debug.Log("SETSTATE: " + newState + " From: " + oldState);
        
            switch (newState)
            {
                case AIState.Idle:
                    // Idle pauses half a second before its next decision and blends look-at IK
                    // back in quickly.
                    stateTimer = .5f;
                    ikTarget = 1f;
                    ikLerpSpeed = 6f;
                    break;
                case AIState.Teleport:
                    // A zero timer makes the very next FixedUpdate swap the boss for the spaghetti
                    // object.
                    stateTimer = 0f;
                    break;

                case AIState.Attack:
                    anim.SetTrigger("punch");
                    canAim = 0f;
                    break;
                case AIState.Shoot:
                    break;

                case AIState.Melee:
                    melee_count--;
                    ikTarget = 0f;
                    ikLerpSpeed = 4f;
                    anim.SetTrigger("melee_chain");
                    canAim = 0f;
                    break;

                case AIState.TeleportOut:
                    stateTimer = 1f;
                    // Clearing teleportOut lets FixedUpdate fire the teleport_out trigger exactly
                    // once after the one-second wait.
                    teleportOut = false;
                    break;

                case AIState.MegaDash:
                    anim.SetTrigger("teleport_out");
                    break;

                case AIState.TeleportIn:
                    teleportInTween = 0f;
                    visible = true;
                    dropSpeed = 10;
                    anim.SetTrigger("teleport_in");
                    // Starts 30 units above safeTransform and falls at dropSpeed 10 units per
                    // second, so a grounded arrival takes about 3 seconds; setting visible fades
                    // the body back in.
                    teleportStart = safeTransform.position + Vector3.up * 30;
                    transform.position = teleportStart;
                    break;

                case AIState.SpawnMinion:
                    // Resets the wave so a fresh set of bulls starts; actual spawning waits for
                    // Anim_Clap and firing waits for Anim_FingerBang.
                    fireBulls = false;
                    fireBullIndex = 0;
                    bullIndex = 0;
                    bullsSpawning = false;
                    bullList.Clear();

                    anim.SetTrigger("bullshooting");
                    break;

                case AIState.DecideAttack:
                    anim.SetBool("guns", false);
                    anim.SetBool("shootdoor", false);
                    break;

                case AIState.PrepJump:
                    canAoeSlam = true;
                    Anim_SetIK(0);
                    // lastY starts one unit below the current height so the first jump step cannot
                    // read as falling and fire drop_slam early.
                    lastY = transform.position.y - 1;
                    drop = false;
                    shotFired = false;
                    jumpTween = 0f;
                    stateTimer = 1f;
                    prepJump = false;
                    // The jump target is the furthest node within 40 units, or the current spot
                    // when none is found.
                    GameNode n = GameNode.GrabFurthestNode(transform.position, 40f);
                    if (n)
                    {
                        jumpEnd = n.GetPosition();
                    }
                    else
                    {
                        jumpEnd = transform.position;
                    }
                    jumpStart = transform.position;
                    startRot = transform.rotation;
                    // endRot faces from the landing point back toward the start, and updateJump
                    // turns toward it over the jump.
                    endRot = Quaternion.LookRotation((jumpStart - jumpEnd).normalized, Vector3.up);
                    break;

                case AIState.Slam:
                    anim.SetTrigger("aoe_slam");
                    Anim_SetIK(0);
                    ikLerpSpeed = 8;
                    break;

                case AIState.MegaDashAtPlayer:
                    Anim_SetIK(0);
                    // The marker starts at zero scale and grows in FixedUpdate; its tracking point
                    // starts at floorRoot.
                    slamTarget.localScale = Vector3.zero;
                    visible = true;
                    megaSlam = false;
                    stateTimer = 1.5f;
                    slamTarget.gameObject.SetActive(true);
                    slamTargetPos = floorRoot.position;
                    break;

                case AIState.TeleportEnd:
                    stateTimer = 2f;
                    break;

                case AIState.MegaSlam:
                    // Stops motion and cancels any in-air drift from Anim_Jump. The 5-second timer
                    // is a cap that Anim_MegaAoeRelease shortens.
                    body.velocity = Vector3.zero;
                    inAir = false;
                    canAim = 0f;
                    Anim_SetIK(0);
                    anim.SetTrigger("mega_clap");
                    stateTimer = 5f;
                    break;

                case AIState.Scream:
                    // Marked on entry so Final phase Three screams only once per cycle.
                    firedMissiles = true;
                    anim.SetTrigger("missile");
                    break;

            }
        }
        return ret;
    }

    private void LateUpdate()
    {
        // Hand positions are cached here, after animation has posed the body, for Anim_SlamImpact.
        // rightHand is read whenever leftHand is set.
        if (leftHand)
        {
            leftHandPos = leftHand.position;
            rightHandPos = rightHand.position;
        }
    }

    void FixedUpdate()
    {
        if (PlayerGlobal.instance == null)
        {
            return;
        }
        // pDiff is the horizontal vector from the player to the boss; its length is used for range
        // checks and pDiffN for facing and side choice.
        pDiff = transform.position - PlayerGlobal.instance.transform.position;
        pDiff.y = 0;
        pDiffN = pDiff.normalized;

        // In-air drift runs in every state while inAir is set.
        updateJumpPunches();

        // The countdown stops at its first value at or below zero, so tests against zero stay true
        // until the timer is set again.
        if (stateTimer > 0f)
        {
            stateTimer -= Time.fixedDeltaTime;
        }

        switch (GetState())
        {
            case AIState.Idle:
                if (stateTimer <= 0)
                {
                    if (fightPhase == Phase.Two)
                    {
                        // In Phase Two a player within attackRange (12 by default) gets an AoE
                        // slam; otherwise the boss jumps.
                        if (pDiff.magnitude < attackRange && canAoeSlam)
                        {
                            SetState(AIState.Slam);
                        }
                        else
                        {
                            SetState(AIState.PrepJump);
                        }
                    }
                    else if (fightPhase == Phase.Final)
                    {
                        updateFinalPhases();
                    }
                    else
                    {
                        SetState(AIState.PrepJump);
                    }
                }
                else if (dmg != null && dmg.GetCurrentHealthPercent() < .75f)
                {
                    if (fightPhase == Phase.One)
                    {
                        Debug.Log("SNAP FINGER");
                        anim.SetTrigger("snap_finger");
                        SetState(AIState.DecideAttack);
                    }
                    else if (fightPhase == Phase.Two)
                    {
                        Debug.Log("SNAP FINGER");
                        anim.SetTrigger("snap_finger");
                        SetState(AIState.DecideAttack);
                    }
                }
                break;

            case AIState.Defend:
                if (openDoor)
                {
                    doorVector = transform.position - openDoor.transform.position;
                }
                break;

            case AIState.Teleport:
                if (stateTimer <= 0)
                {
                    // The spaghetti object takes the boss's pose and crack state, then this object
                    // is deactivated, which also stops this component's updates.
                    lodSpaghetti.transform.position = transform.position;
                    lodSpaghetti.transform.rotation = transform.rotation;
                    lodSpaghetti.SetActive(true);
                    if (dmg)
                    {
                        dmg.ApplyCracksExternal(lodSpaghetti);
                    }
                    SoundEngine.Event("Lord_SpaghettiLord", gameObject);
                    gameObject.SetActive(false);
                }
                break;

            case AIState.Attack:
                if (canAim > 0f)
                {
                    movement.UpdateRotation(Time.fixedDeltaTime * canAim, pDiffN, 180f);
                }
                break;

            case AIState.TeleportIn:

                // The body falls while it is above safe height and is held at the safe rotation.
                // Floating safe points become kinematic and hover through TeleportEnd; others land
                // and go Idle.
                if (transform.position.y > safeTransform.position.y)
                {
                    Debug.Log(dropSpeed);
                    transform.position -= Vector3.up * Time.fixedDeltaTime * dropSpeed;
                    transform.rotation = safeTransform.rotation;
                }
                else
                {
                    if (floatingSafePoint)
                    {
                        anim.SetTrigger("teleport_float");
                        body.isKinematic = true;
                        body.velocity = Vector3.zero;
                        SetState(AIState.TeleportEnd);
                    }
                    else
                    {
                        slamLand();
                        SetState(AIState.Idle);
                    }
                }
                break;

            case AIState.TeleportOut:
                if (stateTimer <= 0)
                {
                    if (!teleportOut)
                    {
                        anim.SetTrigger("teleport_out");
                        teleportOut = true;
                    }
                }
                break;

            case AIState.TeleportEnd:
                // dropSpeed decays 6% per step (10 falls to about 0.45 after 50 steps), while the
                // lerp factor grows by half the step time up to 0.5, so the glide toward
                // safeTransform firms up over the first second.
                dropSpeed *= .94f;
                transform.position -= Vector3.up * Time.fixedDeltaTime * dropSpeed;
                transform.position = Vector3.Lerp(transform.position, safeTransform.position, Time.fixedDeltaTime * teleportInTween);
                if (teleportInTween < .5f)
                {
                    teleportInTween += Time.fixedDeltaTime / 2f;
                }
                if (stateTimer <= 0)
                {
                    SetState(AIState.SpawnMinion);
                }
                break;

            case AIState.SpawnMinion:

                // Firing and spawning share stateTimer. Each tick triggers the next bull, and the
                // tick after the last one sends MegaDash; for example, 8 bulls take 9 ticks.
                if (fireBulls)
                {
                    if (stateTimer <= 0)
                    {
                        Debug.Log("BULLSHIT: " + fireBullIndex + " + " + bullList.Count);
                        stateTimer = timeBetweenBulls;
                        if (fireBullIndex < bullList.Count)
                        {
                            bullList[fireBullIndex].Trigger();
                        }
                        else
                        {
                            SetState(AIState.MegaDash);
                        }
                        fireBullIndex++;
                    }
                }

                if (bullsSpawning)
                {
                    if (stateTimer <= 0)
                    {
                        // Bulls spawn one every quarter second until the list matches the shuffled
                        // spawn list's length.
                        stateTimer = .25f;
                        spawnBull();

                        if (bullList.Count >= randBullPosList.Length)
                        {
                            bullsSpawning = false;
                        }
                    }
                }

                break;

            case AIState.PrepJump:
                if (stateTimer <= 0f)
                {
                    // prepJump guards the trigger so it fires once; Anim_EndAoeSlam presets it to
                    // skip the trigger.
                    if (!prepJump)
                    {
                        prepJump = true;
                        anim.SetTrigger("shootdoor");
                    }
                }
                break;

            case AIState.Jump:
                updateJump();
                break;

            case AIState.MegaDashAtPlayer:
                // During the 1.5-second wait the boss hovers 250 units above a marker that chases
                // the player. It then falls at 100 units per second (about 2.5 seconds) and snaps
                // to the floor once within 0.1.
                if (stateTimer <= 0)
                {
                    if (!megaSlam)
                    {
                        megaSlam = true;
                        // The scale is restored because fadeGlow stretches localScale while the
                        // boss is faded out.
                        transform.localScale = Vector3.one;
                        anim.SetTrigger("forceslam");
                    }
                    slamTarget.rotation = Quaternion.Euler(0, slamTarget.rotation.eulerAngles.y + Time.fixedDeltaTime * 200f, 0);

                    if (transform.position.y > floorRoot.position.y)
                    {
                        transform.position -= Vector3.up * Time.fixedDeltaTime * 100f;
                        if (transform.position.y <= floorRoot.position.y + .1f)
                        {
                            transform.position = new Vector3(transform.position.x, floorRoot.position.y, transform.position.z);
                            slamLand();
                            ScreenShake.ShakeXY(14f, 60f, 30, 0f);
                            if (chromaPulse)
                            {
                                chromaPulse.Pulse(1f, 1.5f, .1f, 20);
                            }
                            slamTarget.gameObject.SetActive(false);
                            anim.SetBool("aoe_slam", false);
                            SetState(AIState.Idle);
                            // After landing, Idle waits 2 seconds instead of its usual half
                            // second.
                            canAoeSlam = true;
                            stateTimer = 2f;
                        }
                    }
                }
                else
                {
                    slamTarget.rotation = Quaternion.Euler(0, slamTarget.rotation.eulerAngles.y + Time.fixedDeltaTime * 100f, 0);
                    // A lerp factor of 20 times the step keeps the marker close behind the player,
                    // lifted 0.35 above their position.
                    slamTargetPos = Vector3.Lerp(slamTargetPos, PlayerGlobal.instance.transform.position + (Vector3.up * .35f), Time.fixedDeltaTime * 20f);
                    transform.position = slamTargetPos + Vector3.up * 250f;
                }

                // The marker grows to full size and eases toward its tracked point on every step,
                // in both halves of this state.
                slamTarget.localScale = Vector3.Lerp(slamTarget.localScale, Vector3.one, Time.fixedDeltaTime * 5f);
                slamTarget.position = Vector3.Lerp(slamTarget.position, slamTargetPos, Time.fixedDeltaTime * 5f);

                break;

            case AIState.MegaSlam:
                if (stateTimer <= 0f)
                {
                    SetState(AIState.Idle);
                }
                break;

            case AIState.MegaDash:
            case AIState.Wait:
                break;
        }
    }
    public void Anim_FingerGun_SpawnBull()
    {

    }


    public void Anim_EndFingerGuns()
    {

    }

    /// <summary>
    /// Health bands are: above 50% is One, above 30% is Two, otherwise Three; for example, 40%
    /// gives Two. Each Idle expiry either spends a melee or, when none are left, refills
    /// melee_count and picks the phase's special move.
    /// </summary>
    void updateFinalPhases()
    {
        float hp = dmg.GetCurrentHealthPercent();
        if (hp > .5f)
        {
            finalPhases = Phase.One;
        }
        else if (hp > .3f)
        {
            finalPhases = Phase.Two;
        }
        else
        {
            finalPhases = Phase.Three;
        }
        switch (finalPhases)
        {
            case Phase.One:
                if (melee_count > 0)
                {
                    SetState(AIState.Melee);

                }
                else
                {
                    melee_count = 1;
                    firedMissiles = false;
                    SetState(AIState.TeleportOut);
                }
                break;

            case Phase.Two:
                if (melee_count > 0)
                {
                    SetState(AIState.Melee);
                }
                else
                {
                    melee_count = 1;
                    firedMissiles = false;
                    SetState(AIState.MegaSlam);
                }
                break;

            case Phase.Three:
                if (!firedMissiles)
                {
                    SetState(AIState.Scream);
                }
                else if (melee_count > 0)
                {
                    SetState(AIState.Melee);
                }
                else
                {
                    // Phase Three refills three melees per cycle: scream, three melees, then a
                    // mega slam.
                    melee_count = 3;
                    firedMissiles = false;
                    SetState(AIState.MegaSlam);
                }
                break;
        }
    }

    /// <summary>
    /// The IK weight rises by lerp at ikLerpSpeed (at speed 6 and 60 fps, about 10% of the gap per
    /// frame) but falls linearly at 2 per second, clamped at the target.
    /// </summary>
    private void Update()
    {
        if (lookIk.masterWeight < ikTarget)
        {
            lookIk.masterWeight = Mathf.Lerp(lookIk.masterWeight, ikTarget, Time.deltaTime * ikLerpSpeed);
        }
        else
        {
            lookIk.masterWeight -= Time.deltaTime * 2f;
            if (lookIk.masterWeight < ikTarget)
            {
                lookIk.masterWeight = ikTarget;
            }
        }
        switch (GetState())
        {
            case AIState.TeleportOut:
                // Anim_TeleportOut sets teleporting to one second; rising at 120 units per second
                // lifts the boss about 120 units before the next state. This uses frame time, not
                // fixed steps.
                if (teleporting > 0f)
                {
                    teleporting -= Time.deltaTime;
                    teleportStart += Vector3.up * Time.deltaTime * 120f;
                    transform.position = teleportStart;
                    if (teleporting <= 0f)
                    {
                        SetState(AIState.TeleportIn);
                    }
                }
                break;

            case AIState.MegaDash:
                if (teleporting > 0f)
                {
                    teleporting -= Time.deltaTime;
                    teleportStart += Vector3.up * Time.deltaTime * 120f;
                    transform.position = teleportStart;
                    if (teleporting <= 0f)
                    {
                        SetState(AIState.MegaDashAtPlayer);
                    }
                }
                break;
        }

        // At 2.5 per second, a full fade in or out takes 0.4 seconds; fadeGlow runs only while the
        // value is changing.
        if (visible)
        {
            if (fadeValue < 1f)
            {
                fadeValue += Time.deltaTime * 2.5f;
                if (fadeValue > 1f)
                {
                    fadeValue = 1f;
                }
                fadeGlow(fadeValue);
            }
        }
        else
        {
            if (fadeValue > 0f)
            {
                fadeValue -= Time.deltaTime * 2.5f;
                if (fadeValue < 0f)
                {
                    fadeValue = 0f;
                }
                fadeGlow(fadeValue);
            }
        }
    }

    /// <summary>
    /// Seconds left of the upward teleport rise.
    /// </summary>
    float teleporting;
    Vector3 teleportStart;
    float teleportInTween;

    Vector3 jumpLerp;

    Vector3 jumpStart;
    Vector3 jumpEnd;

    Quaternion startRot;
    Quaternion endRot;

    /// <summary>
    /// Jump progress from 0 to 1, reset in PrepJump.
    /// </summary>
    float jumpTween;
    float lastY = 0f;
    bool drop;
    bool shotFired = false;

    bool fireBulls = false;
    int fireBullIndex = 0;

    int shooterDoorIndex = 0;
    Transform lastShooterPos;

    Vector3 glowScale;

    void updateJump()
    {
        // With jumpTime 2 and a 0.02 fixed step, progress grows by 0.01 per step, so a jump takes
        // 100 steps.
        jumpTween += Time.fixedDeltaTime / jumpTime;
        jumpLerp = Vector3.Lerp(jumpStart, jumpEnd, jumpXZCurve.Evaluate(jumpTween));
        // The Y curve gives a fraction of jumpHeight above the start height; jumpEnd.y is ignored,
        // so the landing height is the start height plus jumpHeight times the curve's end value.
        jumpLerp.y = Mathf.Lerp(jumpStart.y, jumpStart.y + jumpHeight, jumpYCurve.Evaluate(jumpTween));
        // drop_slam fires once, on the first step whose height is below the previous one.
        if (!drop && jumpLerp.y < lastY)
        {
            drop = true;
            anim.SetTrigger("drop_slam");
        }

        // Halfway through the jump, the queued shooter doors fire with tracking times staggered 0,
        // 0.5, 1.0 and so on. The list is then cleared so Anim_TriggerShooterDoor cannot fire them
        // again.
        if (jumpTween > .5f && !shotFired)
        {
            shotFired = true;
            for (int i = 0; i < currentShooterDoors.Count; i++)
            {
                currentShooterDoors[i].SetTrackingTime((float)i * .5f);
                currentShooterDoors[i].Shoot();
            }
            currentShooterDoors.Clear();
        }

        lastY = jumpLerp.y;
        transform.position = jumpLerp;
        if (jumpTween >= 1f)
        {
            slamLand();
            jumpCounter++;
            if (jumpCounter >= 3)
            {
                jumpCounter = 0;
                SetState(AIState.TeleportOut);
            }
            else
            {
                SetState(AIState.Idle);
            }
        }
        // The rotation is still applied on the landing step, so the boss finishes exactly at
        // endRot.
        transform.rotation = Quaternion.Lerp(startRot, endRot, jumpTween);

        movement.AbsorbCurrentAngle();

    }

    void slamLand()
    {
        // Shared landing effect: a land trigger, a screen shake and an impact effect at the body's
        // position.
        anim.SetTrigger("teleport_land");
        ScreenShake.ShakeXY(5f, 12f, 14, 0f);
        Instantiate(slamImpactPrefab, transform.position, Quaternion.Euler(-90f, 0f, 0f));
    }

    /// <summary>
    /// Each call opens the next door in doorList order and remembers it; once the list is used up,
    /// calls do nothing.
    /// </summary>
    void openNextDoor()
    {
        if (doorIndex < doorList.Length)
        {
            doorList[doorIndex].Trigger();
            openDoor = doorList[doorIndex];
            doorIndex++;
        }
    }

    /// <summary>
    /// An in-place Fisher–Yates shuffle: n walks downward, and each slot swaps with a random index
    /// from 0 to n inclusive, since the integer Random.Range excludes its max. The same array is
    /// returned.
    /// </summary>
    Transform[] shuffle(Transform[] list)
    {
        int n = list.Length;
        while(n > 0)
        {
            n--;
            int k = Random.Range(0, n + 1);
            Transform value = list[k];
            list[k] = list[n];
            list[n] = value;
        }

        return list;
    }

    void decideRandomBullOrder()
    {
        // Copying first leaves bullKnockerSpawns in its authored order.
        randBullPosList = new Transform[bullKnockerSpawns.Length];
        for(int i = 0; i < randBullPosList.Length; i++)
        {
            randBullPosList[i] = bullKnockerSpawns[i];
        }
        randBullPosList = shuffle(randBullPosList);
    }

    /// <summary>
    /// Spawns one bull per call at the next shuffled spawn point; bullIndex stops it at the number
    /// of spawn points.
    /// </summary>
    void spawnBull()
    {
        if (bullIndex < bullKnockerSpawns.Length)
        {
            GameObject bull = Instantiate(bullKnockerPrefab, randBullPosList[bullIndex].position, randBullPosList[bullIndex].rotation);
            if (bull)
            {
                Bullknocker bk = bull.GetComponent<Bullknocker>();
                bullList.Add(bk);
            }
            bullIndex++;
        }
    }

    /// <summary>
    /// Rerolls until the pick is not null and differs from the previous pick, then remembers it.
    /// </summary>
    Transform getRandomShooterDoorPos()
    {
        Transform ret = null;
        while (ret == null || ret == lastShooterPos)
        {
            ret = shooterDoorPositions[Random.Range(0, shooterDoorPositions.Length)];
        }
        lastShooterPos = ret;
        return ret;
    }

    /// <summary>
    /// Reuses the pooled shooterDoors round-robin. The index advances and wraps on every call, so 3
    /// doors are used 0, 1, 2, 0 and so on.
    /// </summary>
    void spawnShooterDoor()
    {
        if (shooterDoorIndex < shooterDoors.Length)
        {
            Transform t = getRandomShooterDoorPos();
            Vector3 pos = t.position;
            Vector3 playerToDoor = pos - PlayerGlobal.instance.transform.position;
            playerToDoor.Normalize();
            // The sign of camDot tells whether the door lies along or against the camera's right
            // axis as seen from the player; negative values pass true to SetSide.
            float camDot = Vector3.Dot(PostprocessingControl.instance.transform.right, playerToDoor);
            Debug.Log("camDot: " + camDot);

            shooterDoors[shooterDoorIndex].transform.position = pos;
            shooterDoors[shooterDoorIndex].SetSide(camDot < 0f);
            playerToDoor.y = 0f;
            shooterDoors[shooterDoorIndex].transform.rotation = t.rotation;
            shooterDoors[shooterDoorIndex].gameObject.SetActive(true);
            currentShooterDoors.Add(shooterDoors[shooterDoorIndex]);
        }
        shooterDoorIndex++;
        if (shooterDoorIndex >= shooterDoors.Length)
        {
            shooterDoorIndex = 0;
        }
    }

    /// <summary>
    /// Fade 0.5 gives scale (0.5, 2, 0.5) and _Glow 1; fade 0 gives (0, 3, 0) and _Glow 2. The
    /// property block changes shader values per renderer without creating material instances.
    /// </summary>
    void fadeGlow(float newFade)
    {
        for(int i = 0; i < renderers.Length; i++)
        {
            renderers[i].GetPropertyBlock(_propBlock);
            glowScale.x = newFade;
            glowScale.z = newFade;
            glowScale.y = 1f + ((1f-newFade) * 2); ;

            transform.localScale = glowScale;
            _propBlock.SetFloat("_Glow",(1f - newFade) * 2);
            renderers[i].SetPropertyBlock(_propBlock);
        }
    }

    public void Anim_FingerSnap()
    {
        Debug.Log("LOD SNAP: " + name);
        Anim_SetIK(0);
        if (snapParticles)
        {
            snapParticles.Play();
        }
        // Opens the next shortcut door, then flashes the screen and pulses the chromatic effect.
        openNextDoor();

        ScreenFade.instance.SetColor(new Color(1f, 1f, 1f, .1f));
        ScreenFade.instance.FadeIn(.2f, true);

        if (chromaPulse)
        {
            chromaPulse.Pulse(1f, 3.5f, .1f, 20);
        }
        SetState(AIState.Defend);
    }

    public void Anim_StartSpaghetti()
    {
        SetState(AIState.Teleport);
    }

    public void Anim_FingerBang()
    {
        // Starts one-by-one firing in SpawnMinion, paced by timeBetweenBulls.
        fireBulls = true;
    }

    public void Anim_Clap()
    {
        // Shuffles the spawn points before spawning starts, so each wave uses a new order.
        decideRandomBullOrder();
        bullsSpawning = true;
        if (camFocus)
        {
            camFocus.heightRotation = 0f;
        }
    }

    /// <summary>
    /// Triggers every spawned bull at once and empties the list; SpawnMinion's firing loop then
    /// finds nothing left on its next tick.
    /// </summary>
    public void Anim_FingerBangBig()
    {
        for (int i = 0; i < bullList.Count; i++)
        {
            bullList[i].Trigger();
        }
        bullList.Clear();
    }

    public void Anim_BeginSlam()
    {
        canAim = 5f;
    }

    bool inAir = false;
    Vector3 slamPos;
    /// <summary>
    /// Value 0 strikes at the left hand and value 2 at the midpoint of both hands; any other value
    /// strikes at the right hand. One-hand impacts are scaled to 0.8, and the height is flattened
    /// to the body's.
    /// </summary>
    public void Anim_SlamImpact(int value)
    {
        inAir = false;
        canAim = 0f;
        ScreenShake.ShakeXY(8f, 20f, 14, 0f);
        if (value == 0)
        {
            slamPos = leftHandPos;
            slamPos.y = transform.position.y;
            Instantiate(slamImpactPrefab, slamPos, Quaternion.Euler(-90f, 0f, 0f)).transform.localScale = Vector3.one * .8f;
        }
        else if (value == 2)
        {
            slamPos = (leftHandPos + rightHandPos) * .5f;
            slamPos.y = transform.position.y;
            Instantiate(slamImpactPrefab, slamPos, Quaternion.Euler(-90f, 0f, 0f));
        }
        else
        {
            slamPos = rightHandPos;
            slamPos.y = transform.position.y;
            Instantiate(slamImpactPrefab, slamPos, Quaternion.Euler(-90f, 0f, 0f)).transform.localScale = Vector3.one * .8f;
        }

        // pDiffN points from the player to the boss, so a dot above 0.5 means the player is well
        // to the boss's left (side -1), and below -0.5 well to its right (side 1).
        float dot = Vector3.Dot(transform.right, pDiffN);
        if (dot > .5f)
        {
            anim.SetFloat("side", -1f);
        }
        else if (dot < -.5f)
        {
            anim.SetFloat("side", 1f);
        }
        else
        {
            anim.SetFloat("side", 0f);
        }
    }

    Vector3 airAimPos;
    Vector3 airAimPosNormal;

    float ikTarget;
    /// <summary>
    /// Takeoff captures the player's position. The drift target is one unit from that point, on the
    /// side the boss came from.
    /// </summary>
    public void Anim_Jump()
    {
        ikLerpSpeed = 4f;
        ikTarget = 0f;
        inAir = true;
        airAimPos = PlayerGlobal.instance.transform.position;
        airAimPosNormal = (transform.position - airAimPos).normalized;
    }

    void updateJumpPunches()
    {
        if (inAir)
        {
            // Moving 3 times the step fraction each step makes the approach ease in rather than
            // snap.
            transform.position = Vector3.Lerp(transform.position, airAimPos + airAimPosNormal, Time.fixedDeltaTime * 3f);
            movement.UpdateRotation(Time.fixedDeltaTime * 5f, airAimPosNormal, 180f);
        }
    }

    public void Anim_EndMeleeChain()
    {
        ikLerpSpeed = 4f;
        ikTarget = 1f;
        SetState(AIState.Idle);
    }

    public void Anim_SwipeImpact()
    {
        canAim = 0f;
        ScreenShake.ShakeXY(25f, 6f, 14, 0f);
        float dot = Vector3.Dot(transform.right, pDiffN);
        if (dot > .5f)
        {
            anim.SetFloat("side", -1f);
        }
        else if (dot < -.5f)
        {
            anim.SetFloat("side", 1f);
        }
        else
        {
            anim.SetFloat("side", 0f);
        }
    }

    /// <summary>
    /// During Melee this only refreshes the side float for the chain's next swing. Otherwise value
    /// 2 always chases, and any other value double-punches when the player is within attackRange or
    /// chases when they are not.
    /// </summary>
    public void Anim_DecideFollowUp(int value)
    {
        if (GetState() == AIState.Melee)
        {
            float dot = Vector3.Dot(transform.right, pDiffN);
            if (dot > .5f)
            {
                anim.SetFloat("side", -1f);
            }
            else if (dot < -.5f)
            {
                anim.SetFloat("side", 1f);
            }
            else
            {
                anim.SetFloat("side", 0f);
            }
            Debug.Log("DOT: " + dot);
            return;
        }
        if (value == 2)
        {
            SetState(AIState.Chase);
        }
        else
        {
            if (pDiff.magnitude < attackRange)
            {
                anim.SetTrigger("double_punch");
            }
            else
            {
                SetState(AIState.Chase);
            }
        }
    }

    /// <summary>
    /// Any nonzero value counts as on; blending uses the slow speed 2.
    /// </summary>
    public void Anim_SetIK(int value)
    {
        ikLerpSpeed = 2f;
        if (value == 0)
        {
            ikTarget = 0f;
        }
        else
        {
            ikTarget = 1f;
        }
    }

    public void Anim_SpawnShooterDoor()
    {
        snapParticles.Play();
        spawnShooterDoor();
        // Phase Two spawns two doors per event, placed at different positions.
        if (fightPhase == Phase.Two)
        {
            spawnShooterDoor();
        }
    }

    public ShooterDoor[] missileDoors;
    public void Anim_SpawnMissileDoor()
    {

        if (missileDoors.Length != 0)
        {
            // Each missile door gets an offset half a second later than the one before it.
            for (int i = 0; i < missileDoors.Length; i++)
            {
                missileDoors[i].SetOffset((float)i * .5f);
                missileDoors[i].gameObject.SetActive(true);
                missileDoors[i].Shoot();
            }
        }
    }

    public void Anim_EndMissile()
    {
        SetState(AIState.Idle);
    }

    public void Anim_TriggerShooterDoor()
    {
        for (int i = 0; i < currentShooterDoors.Count; i++)
        {
            currentShooterDoors[i].SetTrackingTime((float)i * .5f);
            currentShooterDoors[i].Shoot();
        }
        currentShooterDoors.Clear();
        SetState(AIState.Chase);
    }
    
    /// <summary>
    /// Starts a one-second rise that Update carries out, and fades the body out. A floating boss
    /// gets its physics back, since TeleportIn made it kinematic.
    /// </summary>
    public void Anim_TeleportOut()
    {
        teleportStart = transform.position;
        teleporting = 1f;
        visible = false;
        if (floatingSafePoint)
        {
            body.isKinematic = false;
            body.velocity = Vector3.zero;
        }

    }

    public void Anim_SnapToJump()
    {
        SetState(AIState.Jump);
    }

    public void Anim_AoeSlam()
    {
        ScreenShake.ShakeXY(5f, 20f, 14, 0f);
        Instantiate(slamImpactPrefab, transform.position + transform.forward, Quaternion.Euler(-90f, 0f, 0f));
    }

    public void Anim_EndAoeSlam()
    {
        // The order matters: SetState resets prepJump to false, and setting it true afterwards
        // skips PrepJump's shootdoor trigger.
        SetState(AIState.PrepJump);
        prepJump = true;
    }

    public void Anim_MegaAoeCharge()
    {
        megaSphere.Begin();
        Debug.Log("AOE CLAP CHARGE");
    }

    public void Anim_MegaAoeRelease()
    {
        megaSphere.Trigger();
        if (chromaPulse)
        {
            chromaPulse.Pulse(1f, 3f, .2f, 60);
        }
        ScreenShake.ShakeXY(12f, 12f, 12, 0f);
        Debug.Log("AOE CLAP RELEASE");
        // Replaces MegaSlam's remaining countdown, so Idle follows 1.5 seconds after the release.
        stateTimer = 1.5f;
    }
}

/*
 * Runs a boss through a state machine in FixedUpdate, where the inherited countdown stateTimer times every
 * state and SetState resets it on entry. The health percent selects a phase. In phase 0 the boss
 * shoots returning arrows, dashes, and sends Wall4HpGrabber to steal a player health block. In
 * phase 1 LateUpdate animates a hand that tears the UI health bar off and turns it into
 * hpBarWeapon, which the boss then slams or dashes with. In phase 2 the portal keeps roaming
 * between teleportPoints and spawning minions. Heavy damage in the early phases starts a teleport
 * sequence: the portal grows, the boss sinks, the portal travels through PortalMover, the boss
 * rises, and the portal shrinks.
 */
using UnityEngine;

public class LordOfWalls : _BOSS
{
    public Transform uiGrabHand;
    /// <summary>
    /// Start point of the uiGrabHand lerp. It is set when grabbing begins, reset when pulling
    /// begins, and overwritten every pull frame.
    /// </summary>
    private Vector3 startGrabPos;
    private bool grabbingBar;
    private bool pullingBar;
    private bool hasBar;
    /// <summary>
    /// Offset along the health bar's right axis, scaled by the bar's x scale, that picks where the
    /// hand grips the bar.
    /// </summary>
    public float grabOffset;
    public AnimationCurve grabCurve;
    public AnimationCurve grabOffsetYCurve;
    public AnimationCurve pullCurve;
    public AnimationCurve pullRotateCurve;

    public BossWeaponHPBar hpBarWeapon;

    public Transform grip;

    public Transform[] teleportPoints;
    public PortalMover portal;
    private Vector3 teleportStartPos;
    private Vector3 portalScale;
    public AnimationCurve dashCurve;

    /// <summary>
    /// Index into teleportPoints of the current destination, shared by the teleport sequence and
    /// the phase 2 portal roaming.
    /// </summary>
    int teleportIndex;

    UIBossHealthBar healthBar;
    float grabTimer;
    /// <summary>
    /// Health recorded at the last damage-triggered teleport. A drop of more than 4 since then
    /// starts another teleport.
    /// </summary>
    float oldHealth;
    Spawner eSpawner;
    ArrowReturnPower arrows;
    float arrowAngle;
    public Transform arrowHandBone;

    Wall4HpGrabber hpGrabber;

    /// <summary>
    /// Set to 0 above 80% health, 1 below 80% and 2 below 60%. checkPhase never sets it back to 0.
    /// </summary>
    int phase = 0;

    Vector3 diff;

    /// <summary>
    /// Blocks two damage teleports in a row. The next decision that does not teleport clears it.
    /// </summary>
    bool justTeleported;

    protected override void Start()
    {
        base.Start();
        healthBar = UIBossHealthBar.instance;
        healthBar.gameObject.SetActive(true);
        eSpawner = GetComponent<Spawner>();
        arrows = GetComponentInChildren<ArrowReturnPower>();
        arrows.Init(this.gameObject, null, null, arrowHandBone);
        // portalScale starts as the zero vector, so the portal begins collapsed until the Teleport
        // state grows it.
        portal.transform.localScale = portalScale;

        hpGrabber = GetComponent<Wall4HpGrabber>();

        // With health at 100, 999 − 100 = 899 exceeds 4, so the first decision in phase 0 or 1 is
        // a teleport. After that oldHealth follows the real health.
        oldHealth = 999;
    }


    /// <summary>
    /// stateTimer counts down once per physics step. The UI and weapon bars mirror health every step, and the
    /// phase is updated before the state logic runs. Roaming is skipped in Defend because there the
    /// portal carries the boss to a teleport point.
    /// </summary>
    private void FixedUpdate()
    {
        if (stateTimer > 0)
        {
            stateTimer -= Time.fixedDeltaTime;
        }
        healthBar.SetPercent(health.GetCurrentHealthPercent());
        hpBarWeapon.SetPercent(health.GetCurrentHealthPercent());
        checkPhase();
        if (phase == 2 && GetState() != AIState.Defend)
        {
            updateFinalPhasePortal();
        }

        switch (GetState())
        {
            case AIState.Idle:
                if (CanSeePlayer())
                {
                    SetState(AIState.DecideAttack);
                }
                break;
            case AIState.DecideAttack:
                chooseAttack();
                break;
            case AIState.PrepAttack:
                // The arrows keep being recalled with Held until they can shoot again, and then
                // the boss dashes first.
                if (arrows.CanShoot())
                {
                    SetState(AIState.PrepDash);
                }
                else
                {
                    arrows.Held();
                }
                break;
            case AIState.Attack:
                // Attack sets stateTimer to 2 on entry, so this branch aims from the first step. The
                // arrows turn to the yaw of the player-to-arrow direction each step and are
                // released 2 seconds after entry.
                if (stateTimer <= 2f)
                {
                    arrows.Held();
                    
                    diff = arrows.transform.position - PlayerGlobal.instance.transform.position;
                    diff.Normalize();
                    arrowAngle = Mathf.Atan2(diff.x, diff.z) * Mathf.Rad2Deg;

                    arrows.transform.rotation = Quaternion.Euler(0f, arrowAngle, 0f);

                    if (stateTimer <= 0f)
                    {
                        arrows.Release();
                        SetState(AIState.DecideAttack);
                    }
                }
                break;
            case AIState.Teleport:
                // The portal grows from 0 to 5 over one second, with z stretched three times. For
                // example, at stateTimer 0.4 the scale is 3, 3, 9.
                portalScale.x = portalScale.y = portalScale.z = (1 - stateTimer) * 5;
                portalScale.z *= 3f;
                portal.transform.localScale = portalScale;
                if (stateTimer <= 0)
                {
                    SetState(AIState.TeleportOut);
                }
                break;
            case AIState.TeleportOut:
                // The boss sinks from its start point to 5 units below it over one second. Then
                // the portal is sent to the chosen point and the boss waits in Defend.
                transform.position = teleportStartPos - Vector3.up * (1 - stateTimer) * 5;
                if (stateTimer <= 0)
                {
                    portal.MoveToLocation(teleportPoints[teleportIndex].position);
                    SetState(AIState.Defend);
                }
                break;
            case AIState.TeleportIn:
                // The boss rises from 5 units below the portal to the portal's position as stateTimer goes
                // from 1 to 0.
                transform.position = portal.transform.position - Vector3.up * stateTimer * 5;
                if (stateTimer <= 0)
                {
                    SetState(AIState.TeleportEnd);
                }
                break;
            case AIState.TeleportEnd:
                // Mirrors Teleport: the portal shrinks from 5 (z at 15) back to 0.
                portalScale.x = portalScale.y = portalScale.z = stateTimer * 5;
                portalScale.z *= 3f;
                portal.transform.localScale = portalScale;
                if (stateTimer <= 0)
                {
                    SetState(AIState.DecideAttack);
                }
                break;
            case AIState.GrabSword:
                // updatePullBar pins stateTimer at 1 while the pull runs. So after hasBar turns true, the
                // next attack comes one second after the pull finishes.
                if (hasBar && stateTimer <= 0)
                {
                    chooseAttack();
                }
                break;
            case AIState.PrepSwordSlam:
                rotateToPlayer(15f);
                // Over the one-second wind-up the boss turns quickly toward the player while the
                // grip eases toward its raised angle.
                grip.transform.localRotation = Quaternion.Lerp(grip.transform.localRotation, Quaternion.Euler(0, 90, 120), Time.fixedDeltaTime * 5);
                if (stateTimer <= 0)
                {
                    SetState(AIState.SwordSlam);
                }
                break;
            case AIState.SwordSlam:
                if (stateTimer <= 0)
                {
                    chooseAttack();
                }
                break;
            case AIState.SpawnMinion:
                if(stateTimer <= 0)
                {
                    spawnEnemy();
                }
                if (eSpawner.GetEnemyCount() > 4)
                {
                    SetState(AIState.Teleport);
                }
                break;
            case AIState.Defend:
                // The boss stays 5 units under the moving portal. From the 1-second stateTimer set on
                // entry, updateSpawner adds a minion every 1.5 seconds until the portal stops, and
                // then TeleportIn starts.
                transform.position = portal.transform.position - Vector3.up * 5;
                if (!portal.IsMoving())
                {
                    doTeleport();
                }
                updateSpawner();
                break;
            case AIState.PrepDash:
                updatePrepDash();
                if (stateTimer <= 0)
                {
                    SetState(AIState.Dash);
                }
                break;
            case AIState.Dash:
                updateDash();
                // The dash runs on the 1-second stateTimer and ends once stateTimer falls below 0.45, that is,
                // after about 0.55 seconds of the curve.
                if (stateTimer < 0.45f)
                {
                    endDash();
                }
                break;
            case AIState.Throw:
                // Waits only for the grab to finish. The hand's return and the pickup drop
                // continue in Wall4HpGrabber while new attacks start.
                if (!hpGrabber.IsGrabbing())
                {
                    SetState(AIState.DecideAttack);
                }
                break;
        }
    }

    /// <summary>
    /// Entry actions run only when the base accepts the change. Each case sets the stateTimer duration that
    /// the matching FixedUpdate branch counts down.
    /// </summary>
    public override bool SetState(AI_Brain.AIState newState)
    {
        if (base.SetState(newState))
        {
            switch (newState)
            {
                case AIState.DecideAttack:
                    stateTimer = 1f;
                    break;
                case AIState.Teleport:
                    // The body goes kinematic so the scripted position changes of the teleport are
                    // not fought by physics. The destination is picked now, and the portal opens
                    // at the boss.
                    body.isKinematic = true;
                    selectTeleportLocation();
                    stateTimer = 1f;
                    portal.transform.position = transform.position;
                    break;
                case AIState.TeleportOut:
                    teleportStartPos = transform.position;
                    stateTimer = 1f;
                    break;
                case AIState.TeleportIn:
                    teleportStartPos = transform.position;
                    stateTimer = 1f;
                    break;
                case AIState.TeleportEnd:
                    stateTimer = 1f;
                    break;
                case AIState.Attack:
                    stateTimer = 2f;
                    // If the arrows are not back yet, entry redirects into PrepAttack through a
                    // nested SetState, which recalls them before the shot.
                    if (!arrows.CanShoot())
                    {
                        SetState(AIState.PrepAttack);
                    }
                    break;
                case AIState.PrepDash:
                    // Dashing drives body.velocity, so the body must be non-kinematic. endDash
                    // makes it kinematic again.
                    body.isKinematic = false;
                    stateTimer = 0.5f;
                    break;
                case AIState.Dash:
                    stateTimer = 1f;
                    break;
                case AIState.Throw:
                    hpGrabber.StartGrab();
                    break;
                case AIState.PrepSwordSlam:
                    stateTimer = 1f;
                    break;
                case AIState.SwordSlam:
                    // The grip snaps down from its raised angle, and the screen shakes once as the
                    // slam lands.
                    grip.transform.localRotation = Quaternion.Euler(0, 90, 0);
                    stateTimer = 1f;
                    ScreenShake.ShakeXY(4, 20f, 8);
                    break;
                case AIState.Defend:
                    stateTimer = 1f;
                    break;
            }
            return true;
        }
        return false;
    }

    void rotateToPlayer(float rotSpeed = 1f)
    {
        // diff points from the player to the boss. The yaw eases toward its angle by rotSpeed
        // times the fixed step on each call.
        Vector3 diff = transform.position - PlayerGlobal.instance.transform.position;
        diff.Normalize();
        float ang = Mathf.Atan2(diff.x, diff.z) * Mathf.Rad2Deg;
        float newAng = Mathf.LerpAngle(transform.rotation.eulerAngles.y, ang, Time.fixedDeltaTime * rotSpeed);
        transform.rotation = Quaternion.Euler(0f, newAng, 0f);
    }

    /// <summary>
    /// The bar-grab animation runs per rendered frame with Time.deltaTime, after the physics-step
    /// state logic.
    /// </summary>
    private void LateUpdate()
    {
        if (grabbingBar)
        {
            updateGrabBar();
        }
        if (pullingBar)
        {
            updatePullBar();
        }
    }

    void checkPhase()
    {
        // For example, 50% health gives phase 2, and on the first entry the player gets the
        // truth_sword weapon once. 70% gives phase 1.
        float percent = health.GetCurrentHealthPercent();
        if (percent < 0.6f)
        {
            if(phase != 2)
            {
                phase = 2;
                PlayerEquipment.instance.SetRightHandWeapon("truth_sword", true);
            }
        }
        else if(percent < 0.8f)
        {
            phase = 1;
        }
    }

    int attackCounter;

    /// <summary>
    /// Acts only when stateTimer has reached 0. DecideAttack sets stateTimer to 1, so each decision waits one
    /// second. The damage teleport check comes first in phases 0 and 1.
    /// </summary>
    void chooseAttack()
    {
        if (stateTimer <= 0f)
        {
            Debug.Log("old: " + oldHealth + "new: " + health.GetCurrentHealth());
            if (phase <= 1 && oldHealth - health.GetCurrentHealth() > 4 && !justTeleported)
            {
                justTeleported = true;
                oldHealth = health.GetCurrentHealth();
                SetState(AIState.Teleport);
                return;
            }
            justTeleported = false;

            if (phase == 0)
            {
                // A steal needs no pickup in the scene, the player above 1 health, and the counter
                // at 0. The counter is then set to 4 and falls through 3, 2, 1, 0 on the next four
                // arrow attacks, so the fifth decision can steal again.
                if(HpPickup.instance == null && PlayerGlobal.instance.GetHealth() > 1 && attackCounter == 0)
                {
                    attackCounter = 4;
                    SetState(AIState.Throw);
                    return;
                }
                if (attackCounter > 0)
                {
                    attackCounter--;
                }
                SetState(AIState.PrepAttack);
            }
            else if (phase == 1)
            {
                if (!hasBar)
                {
                    // The first phase 1 decision always tears off the bar. After that, distance
                    // chooses between a slam (under 15 units) and a dash.
                    startGrabBar();
                }
                else
                {
                    Vector3 diff = transform.position - PlayerGlobal.instance.transform.position;
                    if(diff.magnitude < 15f)
                    {
                        SetState(AIState.PrepSwordSlam);
                    }
                    else
                    {
                        SetState(AIState.PrepDash);
                    }
                }
            }
            else
            {
                // Phase 2: slam when close. Otherwise shoot if the arrows are ready, or recall
                // them first.
                Vector3 diff = transform.position - PlayerGlobal.instance.transform.position;
                if (diff.magnitude < 15f)
                {
                    SetState(AIState.PrepSwordSlam);
                }
                else if (arrows.CanShoot())
                {
                    SetState(AIState.Attack);
                }
                else
                {
                    SetState(AIState.PrepAttack);
                }
            }
        }
    }

    void startGrabBar()
    {
        Debug.Log("START GRABBING BAR");
        startGrabPos = uiGrabHand.position;
        grabbingBar = true;
        grabTimer = 0f;
        SetState(AIState.GrabSword);
    }

    /// <summary>
    /// grabTimer goes from 0 to 1 over about a second. Near the end the hand moves to the UI layer.
    /// The hand eases to the bar's position plus the curve's height offset and the grip offset. At
    /// 1 the timer restarts, the bar tilts slightly, and pulling takes over from the hand's current
    /// position.
    /// </summary>
    void updateGrabBar()
    {
        if (grabTimer < 1f)
        {
            grabTimer += Time.deltaTime;
        }
        if(grabTimer > 0.9f)
        {
            uiGrabHand.gameObject.layer = LayerMask.NameToLayer("UI");
        }
        Vector3 yOffset = Vector3.up * grabOffsetYCurve.Evaluate(grabTimer);
        uiGrabHand.position = Vector3.Lerp(startGrabPos, healthBar.transform.position + yOffset + healthBar.transform.right * grabOffset * healthBar.transform.localScale.x, grabCurve.Evaluate(grabTimer));
        if (grabTimer >= 1f)
        {
            grabTimer = 0f;
            healthBar.transform.localRotation = Quaternion.Euler(0f, 0f, 1f);
            grabbingBar = false;
            pullingBar = true;
            startGrabPos = uiGrabHand.position;
        }
    }

    void updatePullBar()
    {
        // Pins stateTimer at 1 so the GrabSword state cannot decide an attack until pulling stops.
        stateTimer = 1f;
        if (grabTimer < 1)
        {
            grabTimer += Time.deltaTime;
        }
        else
        {
            pullingBar = false;
        }
        // Two blends: the hand first eases toward the grip point on the bar, and that result is
        // then pulled toward the boss along pullCurve.
        startGrabPos = uiGrabHand.position = Vector3.Lerp(startGrabPos, healthBar.transform.position + healthBar.transform.right * grabOffset * healthBar.transform.localScale.x, grabCurve.Evaluate(grabTimer));

        uiGrabHand.transform.position = Vector3.Lerp(startGrabPos, transform.position, pullCurve.Evaluate(grabTimer));

        // From 0.78 on, the UI bar is hidden and hpBarWeapon appears at the current health
        // percent. This branch repeats every frame until the timer reaches 1. Before that, the bar
        // swings around y by up to 90 degrees times pullRotateCurve.
        if (grabTimer >= 0.78f)
        {
            uiGrabHand.gameObject.layer = LayerMask.NameToLayer("Default");
            hpBarWeapon.gameObject.SetActive(true);
            hpBarWeapon.ForcePercent(health.GetCurrentHealthPercent());
            healthBar.gameObject.SetActive(false);
            hasBar = true;
        }
        else
        {
            healthBar.transform.localRotation = Quaternion.Euler(0f, pullRotateCurve.Evaluate(grabTimer) * 90f, 2f);
        }
    }

    void selectTeleportLocation()
    {
        // Rerolls until it gets a different index from the current one. With one point or fewer,
        // the index is left unchanged.
        if(teleportPoints.Length > 1)
        {
            int newIndex = teleportIndex;
            while(newIndex == teleportIndex)
            {
                newIndex = Random.Range(0, teleportPoints.Length);
            }
            teleportIndex = newIndex;
        }
    }

    void doTeleport()
    {
        SetState(AIState.TeleportIn);
    }

    void spawnEnemy()
    {
        // Always spawns prefab 0 of the spawner at the portal's position.
        eSpawner.SpawnEnemyAt(0, portal.transform.position);
    }

    Vector3 dashVector;

    void updatePrepDash()
    {
        // During the half-second prep the boss backs away from the player at 2 units per second,
        // and the direction is stored for the dash.
        dashVector = transform.position - PlayerGlobal.instance.transform.position;
        body.velocity = dashVector.normalized * 2;
    }

    float spawnTimer = 0f;

    void updateDash()
    {
        // Samples dashCurve on elapsed time (1 − stateTimer) and charges opposite the prep direction,
        // toward the player, at up to 100 units per second.
        float percent = dashCurve.Evaluate(1 - stateTimer);
        body.velocity = -dashVector.normalized * 100f * percent;
    }

    void endDash()
    {
        body.isKinematic = true;
        Debug.Log("END DASH: " + phase);
        // Phase 0 follows the dash with an arrow Attack. In other phases chooseAttack does nothing
        // until stateTimer reaches 0, so the state stays Dash and this method repeats each step until
        // then.
        if (phase == 0)
        {
            SetState(AIState.Attack);
        }
        else
        {
            chooseAttack();
        }
    }

    void updateSpawner()
    {
        // The first minion comes when Defend's 1-second stateTimer runs out, then one every 1.5 seconds.
        if (stateTimer <= 0)
        {
            stateTimer = 1.5f;
            spawnEnemy();
        }
    }

    void updateFinalPhasePortal()
    {
        // The portal scale eases toward a uniform 5 without the z stretch. A new target is picked
        // once the portal is within 4 units; otherwise it keeps being steered. Minions spawn every
        // 2 seconds on their own timer, independent of stateTimer.
        Vector3 currentDiff = teleportPoints[teleportIndex].position - portal.transform.position;
        float t = portalScale.x;
        t = Mathf.Lerp(t, 5, Time.fixedDeltaTime);
        portalScale.x = portalScale.y = portalScale.z = t;
        portal.transform.localScale = portalScale;

        if(currentDiff.magnitude < 4f)
        {
            selectTeleportLocation();
        }
        else
        {
            portal.MoveToLocation(teleportPoints[teleportIndex].position);
        }

        if(spawnTimer < 0)
        {
            spawnTimer = 2f;
            spawnEnemy();
        }
        else
        {
            spawnTimer -= Time.fixedDeltaTime;
        }
    }
}

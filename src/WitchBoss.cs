/*
 * Runs the boss as a state machine: SetState does one-time setup for each state, such as timers,
 * start positions and pot-party calls, and FixedUpdate advances the current state every physics
 * step. Most states steer the boss along a clamped orbit around roomCenter. In its normal form the
 * boss alternates pot throws with dash sequences, and enough accumulated damage triggers a
 * Transform that switches between the normal and cannon models. Leaving cannon form sends the boss
 * above the arena and into one of the pots spawned by WitchPotParty, which calls EndParty to
 * resume the cycle. The shared wait timer counts down each step and gates every timed transition.
 */
using UnityEngine;

public class WitchBoss : _BOSS
{
    public Transform roomCenter;
    public float roomWidth;
    public float roomDepth;
    public float accel;
    public float maxSpeed;
    public float dashPauseTime;
    /// <summary>
    /// Degrees per second added to orbitAngle; trackPhase multiplies it by 1.5 at each phase, e.g.
    /// 15 becomes 22.5 and then 33.75.
    /// </summary>
    public float orbitSpeed = 15;

    public GameObject hurlPotPrefab;
    public GameObject hurlPotPrefabAlt;
    public GameObject transformExplosionPrefab;
    public GameObject normalModel;
    public GameObject potFormModel;
    public GameObject cannonBulletPrefab;

    /// <summary>
    /// Holds back all FixedUpdate logic for about one second after the scene starts.
    /// </summary>
    private float startTimer = 1;

    WitchPotParty potParty;

    Vector3 dashTarget;

    int consecutiveDashCount;
    int maxConsecutiveDashes;

    /// <summary>
    /// Length of the half-extent diagonal, e.g. width 30 and depth 40 give 50, so a dash direction
    /// scaled by it always reaches the room rectangle before clamping.
    /// </summary>
    float diagonalMax;

    bool transformedState;

    float orbitAngle;

    /// <summary>
    /// Damage gathered through TakeDmg since the last reset; a value of 5 or more triggers a form
    /// change.
    /// </summary>
    float damageCounter;

    /// <summary>
    /// Pots thrown since the last dash sequence; chooseState keeps throwing until it reaches 3, and
    /// the third and later throws use the alt prefab.
    /// </summary>
    int throwCount;

    Vector3 startPos;
    Transform targetPot;

    /// <summary>
    /// 0, 1 or 2; raised by trackPhase as health falls and never lowered.
    /// </summary>
    int phase;
    int phaseThrowCount;

    Vector3 arenaOrbitPos;

    protected override void Start()
    {
        base.Start();
        diagonalMax = roomWidth * roomWidth + roomDepth * roomDepth;
        diagonalMax = Mathf.Sqrt(diagonalMax);

        potParty = GetComponent<WitchPotParty>();
    }

    /// <summary>
    /// Raises the phase when health drops below 60% and again below 20%, each time speeding up the
    /// orbit; the phase checks make each step fire only once, although this runs every physics
    /// step.
    /// </summary>
    void trackPhase()
    {
        float p = health.GetCurrentHealthPercent();

        if(p < 0.6f && phase < 1)
        {
            phase = 1;
            orbitSpeed *= 1.5f;
        }

        if (p < 0.2f && phase < 2)
        {
            phase = 2;
            orbitSpeed *= 1.5f;
        }
    }

    public override bool SetState(AIState newState)
    {
        bool result = base.SetState(newState);

        // Per-state setup runs only if the base class accepted the change.
        if(result)
        {
            switch(newState)
            {
                case AIState.Idle:
                    wait = 2;
                    break;
                case AIState.Attack:
                    wait = 1;
                    break;
                case AIState.DecideAttack:
                    wait = 2;
                    // startPos anchors the rise in moveAboveArena, and the party starts spawning
                    // now so pots exist by the time TeleportIn picks one.
                    startPos = transform.position;
                    potParty.StartParty();
                    break;
                case AIState.TeleportIn:
                    // GetTargetPot picks a random pot from its list, so at least one pot must have
                    // spawned before this state begins.
                    targetPot = potParty.GetTargetPot();
                    wait = 1;
                    startPos = transform.position;
                    break;
                case AIState.Teleport:
                    // Lets the party start its faster spin and begin watching for the target pot
                    // to be destroyed.
                    potParty.InsidePot();
                    break;
                case AIState.Dash:
                    break;
                case AIState.PrepDash:
                    calculateOrbitAngle();
                    break;
                case AIState.Throw:
                    // The first pot of a Throw state is thrown here; throwPot raises throwCount
                    // itself, so throwCount >= 2 selects the alt prefab from the third throw on.
                    throwPot(throwCount >= 2);
                    wait = 0.5f;
                    break;
                case AIState.Transform:
                    wait = 1;
                    break;
                case AIState.Interrupt:
                    wait = 1;
                    break;
                default:
                    break;
            }
        }

        return result;
    }

    private void FixedUpdate()
    {
        if(startTimer > 0)
        {
            Debug.Log("THIS IS FUCKED: " + startTimer);
            startTimer -= Time.fixedDeltaTime;
        }
        else
        {
            trackPhase();

            if (wait > 0)
                wait -= Time.fixedDeltaTime;

            switch (state)
            {
                case AIState.Idle:
                    orbitArena();
                    // Halving the velocity damps physics drift, while orbitArena sets the position
                    // directly.
                    body.velocity *= 0.5f;
                    // Can start a single escape dash before the idle timer runs out.
                    avoidPlayer();
                    if (wait <= 0)
                    {
                        chooseState();
                    }
                    break;
                case AIState.PrepDash:
                    orbitArena();
                    if (wait <= 0)
                    {
                        startDash();
                    }
                    body.velocity *= 0.5f;
                    break;
                case AIState.Dash:
                    updateDash();
                    break;
                case AIState.Throw:
                    orbitArena();
                    // In phase 0 a Throw state holds one throw; in later phases two more follow,
                    // one second apart, and the decrement cancels throwPot's increment, so the
                    // whole state adds only 1 to throwCount.
                    if (phase == 0)
                    {
                        if (wait <= 0)
                        {
                            SetState(AIState.Idle);
                        }
                    }
                    else if (wait <= 0)
                    {
                        wait = 1;
                        throwCount--;
                        throwPot(throwCount >= 2);
                        phaseThrowCount++;
                        
                        if(phaseThrowCount >= 2)
                        {
                            phaseThrowCount = 0;
                            SetState(AIState.Idle);
                        }
                    }
                    break;
                case AIState.Interrupt:
                    orbitArena();
                    // Scale grows from 0 to 1 as wait runs from 1 down to 0, undoing the shrink
                    // from moveToPot.
                    transform.localScale = new Vector3(1 - wait, 1 - wait, 1 - wait);
                    if (wait <= 0)
                    {
                        chooseState();
                    }
                    break;
                case AIState.Transform:
                    updateTransform();
                    break;
                case AIState.Attack:
                    orbitArena();
                    trackPlayer();
                    if (wait <= 0)
                    {
                        // The cannon fires every 2 seconds while in Attack.
                        wait = 2;
                        shootPotCannon();
                    }
                    // In cannon form, 5 damage sends the boss back through Transform to its normal
                    // form.
                    if (damageCounter >= 5)
                    {
                        resetDamageCounter();
                        SetState(AIState.Transform);
                    }
                    break;
                case AIState.DecideAttack:
                    moveAboveArena();
                    break;
                case AIState.TeleportIn:
                    moveToPot();
                    break;
            }
        }
        
    }

    void chooseState()
    {
        Random.Range(0, 100);

        // In cannon form this does nothing, because Attack changes state by itself.
        if(!transformedState)
        {
            Debug.Log("choose state, dmg counter: " + damageCounter);
            // Priority order: a transform comes first, then throws until throwCount reaches 3,
            // then a dash run, which resets throwCount so the cycle repeats.
            if (damageCounter >= 5)
            {
                resetDamageCounter();
                SetState(AIState.Transform);
            }
            else if (throwCount < 3)
            {
                SetState(AIState.Throw);
            }
            else
            {
                beginDashSequence();
            }
        }
    }

    /// <summary>
    /// Steers by adding accel toward p, caps speed at maxSpeed and applies 2% drag; it returns true
    /// once within maxDist (2 by default) but does not stop the body, so callers change state on
    /// true.
    /// </summary>
    bool moveToPoint(Vector3 p, float maxDist = 2)
    {
        Vector3 targetDir = p - transform.position;

        body.velocity += targetDir.normalized * accel;

        if (body.velocity.magnitude > maxSpeed)
        {
            body.velocity = body.velocity.normalized * maxSpeed;
        }

        body.velocity *= 0.98f;

        if (targetDir.magnitude <= maxDist)
        {
            return true;
        }

        return false;
    }

    void moveAboveArena()
    {
        // wait starts at 2, so tween goes from 0 to 1 over two seconds, e.g. wait 0.5 gives 0.75;
        // zeroing velocity keeps physics from fighting the lerp.
        float tween = 1 - wait / 2;
        transform.position = Vector3.Lerp(startPos, roomCenter.position + Vector3.up * 12, tween);
        body.velocity = Vector3.zero;

        if(tween >= 1)
        {
            SetState(AIState.TeleportIn);
        }
    }

    void moveToPot()
    {
        // One-second glide into the target pot while the scale shrinks to zero; targetPot is read
        // every step.
        float tween = 1 - wait / 1;
        transform.position = Vector3.Lerp(startPos, targetPot.position, tween);
        transform.localScale = new Vector3(1 - tween, 1 - tween, 1 - tween);
        body.velocity = Vector3.zero;

        if (tween >= 1)
        {
            SetState(AIState.Teleport);
        }
    }

    public void EndParty()
    {
        // Called by WitchPotParty once the target pot is gone; Interrupt regrows the boss and then
        // calls chooseState.
        SetState(AIState.Interrupt);
    }

    void updateTransform()
    {
        if(wait <= 0)
        {
            Instantiate(transformExplosionPrefab, transform.position + Vector3.up * 3, Quaternion.identity);

            // Each finished Transform flips the form, and the new form decides the next state.
            transformedState = !transformedState;

            normalModel.SetActive(!transformedState);
            potFormModel.SetActive(transformedState);

            if(transformedState)
            {
                SetState(AIState.Attack);
            }
            else
            {
                SetState(AIState.DecideAttack);
            }
        }
    }

    void shootPotCannon()
    {
        // Fired 3 units up and 1 forward, aimed along the full 3D offset from the boss's pivot to
        // the player.
        GameObject bullet = Instantiate(cannonBulletPrefab, transform.position + Vector3.up * 3 + transform.forward, Quaternion.identity);

        bullet.GetComponent<Bullet>().Shoot((PlayerGlobal.instance.transform.position - transform.position).normalized, 1);
    }

    void trackPlayer()
    {
        Vector3 dir = PlayerGlobal.instance.transform.position - transform.position;
        dir.Normalize();
        // Atan2(x, z) gives a yaw measured from +Z, which matches Unity's Euler y; LerpAngle turns
        // a fraction of 10 × step of the way each step and takes the shorter way around.
        float y = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;

        float rotation = Mathf.LerpAngle(transform.rotation.eulerAngles.y, y, Time.fixedDeltaTime * 10);

        transform.rotation = Quaternion.Euler(0, rotation, 0);
    }

    void calculateOrbitAngle()
    {
        // Matches orbitAngle to the boss's current bearing from roomCenter, so the next orbitArena
        // continues from there instead of jumping.
        Vector3 dif = transform.position - roomCenter.position;
        dif.Normalize();

        orbitAngle = Mathf.Atan2(dif.x, dif.z) * Mathf.Rad2Deg;
    }

    void orbitArena()
    {
        orbitAngle += Time.fixedDeltaTime * orbitSpeed;

        arenaOrbitPos = Quaternion.Euler(0, orbitAngle, 0) * Vector3.forward;
        // Puts a point on a circle of radius roomDepth × 1.41, clamps it to the room and pushes it
        // out by 10%, e.g. roomDepth 10 at angle 0 gives z 14.1, clamped to 10, then 11.
        arenaOrbitPos = arenaOrbitPos.normalized * (roomDepth * 1.41f);

        if (arenaOrbitPos.z > roomDepth)
            arenaOrbitPos.z = roomDepth;
        if (arenaOrbitPos.z < -roomDepth)
            arenaOrbitPos.z = -roomDepth;
        if (arenaOrbitPos.x > roomWidth)
            arenaOrbitPos.x = roomWidth;
        if (arenaOrbitPos.x < -roomWidth)
            arenaOrbitPos.x = -roomWidth;

        arenaOrbitPos *= 1.1f;
        

        // Eases toward the orbit point instead of snapping; at 50 Hz the factor is 0.2, so the
        // boss closes 20% of the gap per step.
        transform.position = Vector3.Lerp(transform.position, roomCenter.position + arenaOrbitPos, 10 * Time.fixedDeltaTime);
    }

    /// <summary>
    /// Defaults give a full three-dash run; avoidPlayer passes (1, false), which leaves the count
    /// as it is, so the run ends after exactly one more dash. Both calls reset throwCount.
    /// </summary>
    void beginDashSequence(int maxDashes = 3, bool resetDashCount = true)
    {
        throwCount = 0;
        maxConsecutiveDashes = maxDashes;
        if(resetDashCount)
            consecutiveDashCount = 0;
        startPrepDash();
    }

    void startPrepDash()
    {
        wait = dashPauseTime;
        SetState(AIState.PrepDash);
    }

    void startDash()
    {
        dashTarget = getRoomSquareEdgePosition();

        // The count goes up when a dash starts, so updateDash compares the number of dashes
        // already started against maxConsecutiveDashes.
        consecutiveDashCount++;
        SetState(AIState.Dash);
    }

    void updateDash()
    {
        // On arrival the boss either preps another dash or recalculates orbitAngle from where it
        // landed and goes idle.
        if(moveToPoint(dashTarget))
        {

            if (consecutiveDashCount < maxConsecutiveDashes)
            {
                startPrepDash();
            }
            else
            {
                calculateOrbitAngle();
                SetState(AIState.Idle);
            }
        }
    }

    Vector3 getRoomSquareEdgePosition()
    {
        // Aims from the boss through roomCenter, turns by a random ±50°, scales to diagonalMax and
        // clamps each axis, so the target lands on the far edge of the rectangle, e.g. straight
        // along +x with width 30 and diagonal 50 gives x 50, clamped to 30.
        Vector3 dir = roomCenter.position - transform.position;
        dir.y = 0;

        // At the exact centre a random direction replaces the zero vector, because a zero vector
        // cannot be normalized into a direction.
        if(dir.magnitude <= 0)
        {
            dir = new Vector3(Random.Range(-1.0f, 1.0f), 0, Random.Range(-1.0f, 1.0f));
        }

        dir = Quaternion.Euler(0, Random.Range(-50f, 50f), 0) * dir;
        dir.Normalize();
        dir *= diagonalMax;

        if(dir.x > roomWidth)
        {
            dir.x = roomWidth;
        }
        else if(dir.x < -roomWidth)
        {
            dir.x = -roomWidth;
        }

        if(dir.z > roomDepth)
        {
            dir.z = roomDepth;
        }
        else if(dir.z < -roomDepth)
        {
            dir.z = -roomDepth;
        }

        dir += roomCenter.position;

        // The target is kept at roomCenter's height so the dash stays level.
        dir.y = roomCenter.position.y;

        return dir;
    }

    public void TakeDmg(float dmg)
    {
        // Only accumulates; resets happen when a transform is chosen.
        damageCounter += dmg;
        Debug.Log("DAMAGE COUNTER: " + damageCounter);
    }


    void resetDamageCounter()
    {
        Debug.Log("Dmg counter");
        damageCounter = 0;
    }

    void avoidPlayer()
    {
        Vector3 dif = transform.position - PlayerGlobal.instance.transform.position;
        dif.y = 0;

        // A player within 12 units on the horizontal plane triggers one escape dash while the boss
        // is idle.
        if(dif.magnitude < 12)
        {
            beginDashSequence(1, false);
        }
    }

    void throwPot(bool alt = false)
    {
        throwCount++;

        GameObject pot;

        if (!alt)
            pot = Instantiate(hurlPotPrefab, transform.position + Vector3.up * 6, Quaternion.identity);
        else
            pot = Instantiate(hurlPotPrefabAlt, transform.position + Vector3.up * 6, Quaternion.identity);

        HurlPot hurl = pot.GetComponent<HurlPot>();

        // ThrowAt is only called if the spawned prefab has a HurlPot, and aims at where the player
        // is at that moment.
        if (hurl)
        {
            hurl.ThrowAt(PlayerGlobal.instance.transform.position);
        }
    }

    protected override void OnDrawGizmosSelected()
    {
        // Draws the room rectangle from its half extents, the last dash target and, in blue, the
        // orbit offset.
        Gizmos.DrawWireCube(roomCenter.position, new Vector3(roomWidth * 2, 0, roomDepth * 2));

        Gizmos.DrawSphere(dashTarget, 1);

        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(arenaOrbitPos, 1);
    }
}

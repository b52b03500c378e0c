/*
 * Controls a larger stilt grunt with the same chase, attack and stilt-breaking flow as the smaller
 * one. Its patrol differs: after reaching a waypoint it heads for the waypoint closest to the
 * player instead of the next one in order. Its waypoints are the child transforms of one parent.
 * FixedUpdate updates the flat player offset and stateTimer before dispatching on state, and
 * SetState adds per-state timers and animator triggers once the base accepts a change.
 */
using UnityEngine;

public class AI_StiltGruntBig : AI_Wanderer
{
    public GameObject throwPrefab;
    public Transform handBone;
    public float attackDistance = 4.0f;
    public Transform patrolTransforms;

    private int patrolIndex;
    private Vector3[] patrolPoints;

    private CharacterMovementControl movement;
    private Vector3 pVector;

    private SphereCollider baseCollider;
    private bool oneStilt;
    public GameObject[] leftStilt;
    public GameObject[] rightStilt;
    public GameObject gruntPrefab;

    protected override void Start()
    {
        base.Start();
        movement = GetComponent<CharacterMovementControl>();
        baseCollider = GetComponentInChildren<SphereCollider>();
        movement.SetDefaultRotationOffset(180.0f);
        movement.SetShouldUpdateRotation(true);
        // The result includes the parent's own Transform first, which the copy skips by reading
        // pt[i + 1]; a parent with no children gives an empty route.
        Transform[] pt = patrolTransforms.GetComponentsInChildren<Transform>();
        patrolPoints = new Vector3[pt.Length - 1];
        for (int i = 0; i < patrolPoints.Length; i++)
        {
            patrolPoints[i] = pt[i + 1].position;
        }

        SetState(AIState.Patrol);

    }

    /// <summary>
    /// Chase and Patrol impose a 3 s minimum before an attack; Attack holds for 2 s after firing
    /// its trigger with the speed zeroed.
    /// </summary>
    public override bool SetState(AIState newState)
    {
        bool b = base.SetState(newState);
        if (b)
        {
            Debug.Log("SetState: " + newState);
            switch (newState)
            {
                case AIState.Idle:
                    break;
                case AIState.Chase:
                    stateTimer = 3;
                    break;
                case AIState.Attack:
                    anim.SetFloat("speed", 0);
                    anim.SetTrigger("attack");
                    stateTimer = 2;
                    break;
                case AIState.Patrol:
                    stateTimer = 3;
                    break;
            }
        }
        return b;
    }

    void FixedUpdate()
    {
        // Horizontal offset from the player; its length is checked against attackDistance in Chase
        // and Patrol.
        pVector = transform.position - PlayerGlobal.instance.transform.position;
        pVector.y = 0;

        if (stateTimer > 0)
        {
            stateTimer -= Time.fixedDeltaTime;
        }

        switch (GetState())
        {
            case AIState.Idle:
                if (CanSeePlayer(fov, false))
                {
                    SetState(AIState.Chase);
                }
                break;
            case AIState.Patrol:
                updatePatrol();
                break;
            case AIState.Chase:
                pathfinder.MoveToPoint(PlayerGlobal.instance.transform.position, attackDistance);
                // The pathfinder is asked to stop at attackDistance; the attack waits for both the
                // range and the 3 s chase timer.
                if (pVector.magnitude < attackDistance && stateTimer <= 0)
                {
                    pathfinder.StopMovement();
                    SetState(AIState.Attack);
                }
                break;
            case AIState.Attack:
                if (stateTimer <= 0)
                {
                    decideMoveAfterAttack();
                }
                break;
            case AIState.LastStand1:
                break;
            case AIState.LastStand2:
                break;
            case AIState.Feared:
                break;

        }
    }

    /// <summary>
    /// Being within one unit of the player's height resumes the chase; otherwise the grunt patrols.
    /// </summary>
    void decideMoveAfterAttack()
    {
        if (samePlaneAsPlayer())
        {
            SetState(AIState.Chase);
        }
        else
        {
            SetState(AIState.Patrol);
        }
    }

    /// <summary>
    /// Throws a pot from one unit above the hand toward the player's current position; the prefab
    /// is spawned even when it has no HurlPot.
    /// </summary>
    public void Shoot()
    {
        GameObject g = Instantiate(throwPrefab, handBone.position + Vector3.up, Quaternion.identity);
        HurlPot bomb = g.GetComponent<HurlPot>();
        if (bomb)
        {
            bomb.ThrowAt(PlayerGlobal.instance.transform.position);
        }
    }
    bool samePlaneAsPlayer()
    {
        return Mathf.Abs(baseCollider.transform.position.y - PlayerGlobal.instance.transform.position.y) < 1;
    }

    void updatePatrol()
    {
        if (patrolPoints.Length > 0)
        {
            Vector3 pv = transform.position - patrolPoints[patrolIndex];
            pv.y = 0;
            if (pv.magnitude < 1)
            {

                // Reaching a waypoint (within one unit) picks the next target near the player
                // instead of advancing in order.
                patrolIndex = selectPatrolPointNearPlayer();

            }
            else
            {
                pathfinder.MoveToPoint(patrolPoints[patrolIndex], 0.5f);
            }
        }

        if (pVector.magnitude < attackDistance && stateTimer <= 0)
        {
            SetState(AIState.Attack);
        }
    }

    /// <summary>
    /// Returns the index of the waypoint closest to the player, skipping the current one so the
    /// grunt always moves on. Example: distances 2, 5 and 7 with current index 0 give index 1. With
    /// a single waypoint, or with all of them beyond 9999 units, it returns 0.
    /// </summary>
    int selectPatrolPointNearPlayer()
    {
        int bestIndex = 0;
        float shortestDistance = 9999;
        Vector3 d;
        for (int i = 0; i < patrolPoints.Length; i++)
        {
            if (i != patrolIndex)
            {
                d = PlayerGlobal.instance.transform.position - patrolPoints[i];
                if (d.magnitude < shortestDistance)
                {
                    shortestDistance = d.magnitude;
                    bestIndex = i;
                }
            }
        }
        return bestIndex;
    }

    /// <summary>
    /// The first break hides both objects on that side, triggers its animation and fears the grunt;
    /// a second break spawns gruntPrefab one unit up and destroys this object.
    /// </summary>
    public void BreakStilt(bool right)
    {
        if (oneStilt)
        {
            Instantiate(gruntPrefab, transform.position + Vector3.up, transform.rotation);
            Destroy(gameObject);
        }
        else
        {
            if (right)
            {
                rightStilt[0].SetActive(false);
                rightStilt[1].SetActive(false);
                anim.SetTrigger("right_break");
            }
            else
            {
                leftStilt[0].SetActive(false);
                leftStilt[1].SetActive(false);
                anim.SetTrigger("left_break");
            }

            SetState(AIState.Feared);
            oneStilt = true;
        }
    }
}

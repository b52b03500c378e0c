/*
 * Steers a character toward a destination using paths produced by the Seeker base class.
 * MoveToPoint, CreatePathToPoint or SetPath records the destination and requests a path.
 * onPathCreated then stores or rejects the result and resets the waypoint index. While canMove is
 * set, each FixedUpdate advances the index once a corner is within 2 units horizontally and sends
 * a flattened direction to CharacterMovementControl, or heads straight for the destination when
 * line of sight overrides the path. Movement stops within moveToRange, and creatingPath blocks new
 * requests until the callback runs.
 */
using Pathfinding;
using UnityEngine;

public class AI_Pathfinder : Seeker
{
    public float trackingDistanceTolerance = 1.0f;
    public bool needsToBeNearTarget = true;
    /// <summary>
    /// Distance from the destination that counts as arrived; every MoveToPoint and
    /// CreatePathToPoint call overwrites it.
    /// </summary>
    private float moveToRange = 2.0f;
    public Vector3 posOffset = default(Vector3);
    public float maxPathLength = 150.0f;
    private CharacterMovementControl characterMovementControl;
    public bool overridePathIfCanSeeTarget = false;
    private Vector3 currentDestinationPoint;
    /// <summary>
    /// Set while a path request is pending; MoveToPoint and CreatePathToPoint ignore new targets
    /// until onPathCreated clears it.
    /// </summary>
    private bool creatingPath = false;
    private RaycastHit[] hitData = new RaycastHit[10];

    private bool canMove = false;
    private Path thePath;
    /// <summary>
    /// Index into vectorPath of the point being steered toward; reset to 0 whenever a path result
    /// arrives.
    /// </summary>
    private int wayPointCount = 0;
    private RaycastModifier rMod;

    public void MoveToPoint(Vector3 p, float minRange = 2.0f)
    {
        moveToRange = minRange;

        // Within minRange of the point the call does nothing, leaving canMove and any current path
        // as they were.
        if (Vector3.Distance(p, transform.position + posOffset) > minRange)
        {
            canMove = true;

            if (!creatingPath)
            {
                // A new path is requested only when the target moved more than
                // trackingDistanceTolerance or no usable path exists; with tolerance 1.0, a target
                // shifting 0.5 units keeps the current path.
                if (Vector3.Distance(currentDestinationPoint, p) > trackingDistanceTolerance || thePath == null)
                {
                    currentDestinationPoint = p;
                    createPathToPoint(currentDestinationPoint);
                }
            }
        }
    }

    /// <summary>
    /// Same checks as MoveToPoint but canMove is not set, so a path is computed without starting
    /// movement.
    /// </summary>
    public void CreatePathToPoint(Vector3 p, float minRange = 2.0f)
    {
        moveToRange = minRange;

        if (Vector3.Distance(p, transform.position + posOffset) > minRange)
        {
            if (!creatingPath)
            {
                if (Vector3.Distance(currentDestinationPoint, p) > trackingDistanceTolerance || thePath == null)
                {
                    currentDestinationPoint = p;
                    createPathToPoint(currentDestinationPoint);
                }
            }
        }
    }

    public void StopMovement()
    {
        canMove = false;
        thePath = null;
    }

    public bool HasDestination()
    {
        return canMove;
    }

    // Use this for initialization
    void Start()
    {
        characterMovementControl = GetComponent<CharacterMovementControl>();
        rMod = GetComponent<RaycastModifier>();

        // If a RaycastModifier is present, it is switched to graph raycasts instead of physics
        // raycasts.
        if (rMod)
        {
            rMod.useRaycasting = false;
            rMod.useGraphRaycasting = true;
        }
    }

    protected virtual void FixedUpdate()
    {
        if (canMove)
        {
            // When the override is on and the straight line to the destination is clear, the path
            // is dropped and the character walks directly at the destination.
            if (overridePathIfCanSeeTarget && CanSeePoint(currentDestinationPoint))
            {
                thePath = null;
                moveToEndPoint();
            }
            else
            {
                moveToNextWayPoint();
            }
        }
    }

    void moveToEndPoint()
    {
        if (DistanceToDestination() > moveToRange)
        {
            move(currentDestinationPoint);
        }
        else
        {
            canMove = false;
        }
    }

    void moveToNextWayPoint()
    {
        // The index is advanced before the steering point is read, so a reached corner is skipped
        // in the same step.
        checkNextWaypont();

        if (DistanceToDestination() > moveToRange)
        {
            // Without a remaining path this returns the character's own position, which move turns
            // into a zero direction.
            var nextWayPoint = getNextWaypoint();
            move(nextWayPoint);
        }
        else
        {
            thePath = null;
            canMove = false;
        }
    }

    protected virtual void move(Vector3 targetPoint)
    {
        if (canMove)
        {
            // Height is dropped so input stays horizontal; normalizing gives unit length, or zero
            // when the target is straight above, below or at the character.
            var dirVec = targetPoint - (transform.position + posOffset);
            dirVec.y = 0;
            var forwardVec = dirVec.normalized;
            characterMovementControl.TakeMovementInput(forwardVec);
        }
    }

    public float DistanceToDestination()
    {
        var distVec = (transform.position + posOffset) - currentDestinationPoint;
        return distVec.magnitude;
    }

    void createPathToPoint(Vector3 p)
    {
        currentDestinationPoint = p;

        // Without PlayerGlobal.instance no request is made, creatingPath stays false and no path
        // is stored.
        if (PlayerGlobal.instance != null)
        {
            creatingPath = true;
            // The result arrives through the callback, so creatingPath stays true until
            // onPathCreated runs.
            StartPath(transform.position + posOffset, currentDestinationPoint, onPathCreated);
        }
    }

    /// <summary>
    /// Takes a prebuilt path, makes its last point the destination and passes it through the Seeker
    /// again, so onPathCreated applies the same checks. An empty path is only logged.
    /// </summary>
    public void SetPath(Path path)
    {
        if (path.vectorPath.Count > 0)
        {
            Debug.Log("Set path, last point: " + path.vectorPath[path.vectorPath.Count - 1]);
            canMove = true;
            creatingPath = true;
            thePath = path;
            currentDestinationPoint = path.vectorPath[path.vectorPath.Count - 1];
            StartPath(path, onPathCreated);
        }
        else
        {
            Debug.Log(" Trying to set 0 length path");
        }
    }

    void onPathCreated(Path p)
    {
        if (p.error == false)
        {
            thePath = p;
            var endPoint = thePath.vectorPath[thePath.vectorPath.Count - 1];

            var pathLength = thePath.GetTotalLength();

            // Routes longer than maxPathLength or shorter than 1 unit are discarded; with the
            // default 150, a 160-unit route leaves thePath null and PathFailed returns true.
            if (pathLength > maxPathLength || pathLength < 1.0f)
            {
                thePath = null;
            }

            if (needsToBeNearTarget)
            {
                // With needsToBeNearTarget, a path whose end lies more than 3 units from the
                // requested destination is rejected.
                if (Vector3.Distance(endPoint, currentDestinationPoint) > 3.0f)
                {
                    thePath = null;
                }
            }
        }
        else
        {
            thePath = null;
        }

        // Cleared in every outcome, so after a rejected or failed result the next MoveToPoint call
        // can request again.
        creatingPath = false;
        wayPointCount = 0;
    }

    Vector3 getNextWaypoint()
    {
        // Running past the last point clears the path, and the caller then steers toward its own
        // position.
        if (thePath != null && thePath.vectorPath.Count > wayPointCount)
        {
            return thePath.vectorPath[wayPointCount];
        }
        else
        {
            thePath = null;
        }

        return transform.position + posOffset;
    }

    public bool HasPath()
    {
        return thePath != null;
    }

    void checkNextWaypont()
    {
        if (thePath != null && wayPointCount < thePath.vectorPath.Count)
        {
            var nextCorner = thePath.vectorPath[wayPointCount];
            var dirVec = nextCorner - (transform.position + posOffset);

            dirVec.y = 0;

            // A horizontal distance under 2 units counts as reaching the corner; the index moves
            // at most one step per call.
            if (dirVec.magnitude < 2.0f)
            {
                ++wayPointCount;
            }
        }
    }

    /// <summary>
    /// Also advances the waypoint index, so each call can move progress along the path forward.
    /// </summary>
    public Vector3 GetNextWayPoint()
    {
        checkNextWaypont();
        return getNextWaypoint();
    }

    public bool CanSeePoint(Vector3 p)
    {
        var dirVec = p - transform.position;

        // Casts from one unit above the pivot along the full distance to p; any hit on Globals'
        // solidLayers counts as blocked, and only the hit count is used.
        var hitCount = Physics.RaycastNonAlloc(transform.position + Vector3.up, dirVec.normalized, hitData, dirVec.magnitude, (int)Globals.instance.solidLayers);
        return hitCount <= 0;
    }

    public bool IsCreatingPath()
    {
        return creatingPath;
    }

    public bool IsMoving()
    {
        return canMove;
    }

    public bool PathFailed()
    {
        // Also true before any request has been made, since neither a request nor a path exists
        // yet.
        return !IsCreatingPath() && !HasPath();
    }
}

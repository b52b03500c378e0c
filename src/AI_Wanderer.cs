/*
 * Gives derived enemies random roaming: pick a point within wanderRange of the current position,
 * walk there, pause, and repeat. Derived classes call updateWander to drive this. A backup timer
 * forces a fresh pick every three pause lengths, so a walk that never finishes is replaced.
 */
using UnityEngine;

public class AI_Wanderer: AI_Brain {

    public float wanderRange = 8;
    public float wanderPauseTime = 0.5f;
    public bool wanderIdle = true;
    float wanderTimer;
    float wanderBackupTimer;
    Vector3 wanderTarget;
    bool wandering;

    public float maxWanderLimit;

    protected void pickWanderPoint()
    {
        wanderBackupTimer = wanderPauseTime * 3;
        wandering = true;

        // The offset is drawn from a square, so diagonal targets can be up to about 1.41 times
        // wanderRange away.
        Vector3 offset = new Vector3(Random.Range(-wanderRange, wanderRange), 0,  Random.Range(-wanderRange, wanderRange));
        wanderTarget = transform.position + offset;

        // A maxWanderLimit below 0.1 means no limit; otherwise targets farther than that from
        // spawnPoint are rejected.
        if (maxWanderLimit < 0.1f || spawnDistance(wanderTarget) < maxWanderLimit)
        {
          
            
                if (pathfinder && pathfinder.CanSeePoint(wanderTarget))
                {
                    pathfinder.MoveToPoint(wanderTarget, 2);
                }
                else{
                    wandering = false;
                }
                // Paths longer than 1.5 times wanderRange are cancelled, for example anything over
                // 12 units at the default range of 8.
                if (pathfinder && pathfinder.DistanceToDestination() > wanderRange * 1.5f)
                {
                    wandering = false;
                    pathfinder.StopMovement();
                }
        }    else{
                    wandering = false;
                }
        
    }

    protected void endWandering()
    {
        pathfinder.StopMovement();
    }

    protected void resetWander()
    {
        // Zeroing both timers makes the next updateWander pick a point at once.
        wanderTimer = wanderBackupTimer = 0;
    }

    protected void updateWander()
    {
        wanderTimer -= Time.deltaTime;
        wanderBackupTimer -= Time.deltaTime;
        if (wandering)
        {
            if (!pathfinder.HasDestination())
            {
                wandering = false;
                wanderTimer = wanderPauseTime;
            }
        }
        else
        {
            if (wanderTimer <= 0)
            {
                pickWanderPoint();
            }
        }

        if(wanderBackupTimer <= 0)
        {
            pickWanderPoint();
        }
    }

    private float spawnDistance(Vector3 p)
    {
        return Vector3.Distance(p, spawnPoint);
    }
}

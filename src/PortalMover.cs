/*
 * Moves the portal along the base pathfinder's route using its own damped velocity. move
 * accelerates toward each path point, and FixedUpdate applies friction and then adds the velocity
 * to the position every step.
 */
using UnityEngine;

public class PortalMover : AI_Pathfinder
{
    public float friciton = 0.9f;
    public float accel = 1f;

    Vector3 target;
    Vector3 velocity;

    void Start()
    {
        
    }

    public void MoveToLocation(Vector3 pos)
    {
        target = pos;
        MoveToPoint(pos, 2f);
    }


    protected override void move(Vector3 targetPoint)
    {
        Vector3 diff = transform.position - targetPoint;
        Vector3 dir = diff.normalized;
        velocity -= dir * accel * Time.fixedDeltaTime;
    }


    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        // Multiplying by 0.9 each step bleeds off speed, so the portal settles once the
        // acceleration stops.
        velocity *= friciton;
        transform.position += velocity;
    }

}

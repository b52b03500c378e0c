/*
 * Walks an object through waypoints given as offsets from its start position, using AI_Pathfinder,
 * pausing where a wait time is set. The route either loops or runs back and forth. Another
 * component must call FollowPatrolRoute each step, while FixedUpdate counts down the pause.
 */
using UnityEngine;

public class AI_Patrol : MonoBehaviour
{
    public Vector3[] nodes;
    [HideInInspector]
    public Vector3[] useNodes;
    public float[] waitTimes;
    public float minimumNodeDistance = 2f;
    public bool loop;

    private AI_Pathfinder pathfinder;
    private int currentNode;
    private bool reverse;
    private float timer;

    private void Start()
    {
        pathfinder = GetComponent<AI_Pathfinder>();
        useNodes = new Vector3[nodes.Length];
        for (int i = 0; i < nodes.Length; i++)
        {
            // Offsets become world points once, so moving the object later does not move the
            // route.
            useNodes[i] = nodes[i] + transform.position;
        }
    }

    public bool HasPatrolRoute()
    {
        return useNodes.Length > 0;
    }

    private void FixedUpdate()
    {
        if (timer > 0f)
        {
            timer -= Time.fixedDeltaTime;
        }
    }

    public void FollowPatrolRoute()
    {
        // While paused no move order is issued.
        if (timer <= 0f)
        {
            if (useNodes.Length > 0)
            {
                Vector3 node = useNodes[currentNode];
                pathfinder.MoveToPoint(node, minimumNodeDistance);
                if (Vector3.Distance(transform.position, node) < minimumNodeDistance)
                {
                    nextNode();
                }
            }
        }
    }

    private void nextNode()
    {
        // waitTimes may be shorter than the node list, and a missing or zero entry means no pause.
        if (currentNode < waitTimes.Length && waitTimes[currentNode] > 0f)
        {
            timer = waitTimes[currentNode];
            pathfinder.StopMovement();
            gameObject.SendMessage ("StopPatrol", SendMessageOptions.DontRequireReceiver);
        }
        // Without loop, 4 nodes visit 0,1,2,3,2,1,0,1,2,3; with one node it stays on node 0.
        if (reverse)
        {
            currentNode--;
            if (currentNode < 0)
            {
                currentNode = 1;
                reverse = false;
            }
        }
        else
        {
            currentNode++;
            if (currentNode >= useNodes.Length)
            {
                if (loop)
                {
                    currentNode = 0;
                }
                else
                {
                    currentNode = Mathf.Max(0, useNodes.Length - 2);
                    reverse = useNodes.Length > 1;
                }
            }
        }
    }

    public bool IsPaused()
    {
        return timer > 0f;
    }
}

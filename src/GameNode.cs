/*
 * Keeps a registry of enabled nodes that other code queries for a spot near a point, picking at
 * random, the furthest or the closest among nodes that are neither locked nor on cooldown.
 * Enabling or disabling a node adds it to or removes it from the static list. Handing out a
 * position through GetPosition puts that node on a lockTime cooldown, which FixedUpdate counts
 * down. The queries that return a node start no cooldown. Every query reuses one static scratch
 * list and each node's checkDistance field.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class GameNode : MonoBehaviour
{
    /// <summary>
    /// Holds every enabled node; OnEnable and OnDisable maintain it, so disabled nodes are never
    /// candidates.
    /// </summary>
    public static List<GameNode> nodeList = new List<GameNode>();

    public float lockTime = 5f;
    public float randomRange;
    /// <summary>
    /// Scratch buffer cleared at the start of each query and shared by all of them.
    /// </summary>
    static List<GameNode> tempList = new List<GameNode>();

    /// <summary>
    /// Seconds left before this node can be handed out again; GetPosition sets it to lockTime.
    /// </summary>
    float grabbedTimer;
    /// <summary>
    /// Per-query scratch distance, written while filtering and read while ranking.
    /// </summary>
    float checkDistance;

    /// <summary>
    /// Picks a random node among grabbable ones strictly closer than range to near, optionally only
    /// those with a clear line per CanSeePoint. It returns that node's jittered position, which
    /// starts its cooldown, or near unchanged when no node qualifies.
    /// </summary>
    public static Vector3 GrabPosition(Vector3 near, float range, bool canSee = false)
    {
        tempList.Clear();
        GameNode node;

        for (int i = 0; i < nodeList.Count; i++)
        {
            node = nodeList[i];
            if (node.CanGrab() && Vector3.Distance(node.transform.position, near) < range)
            {
                if (canSee)
                {
                    if (CanSeePoint(near, node.transform.position))
                    {
                        tempList.Add(node);
                    }
                }
                else
                {
                    tempList.Add(node);
                }
            }
        }
        if (tempList.Count > 0)
        {
            int nodeIndice = UnityEngine.Random.Range(0, tempList.Count);
            node = tempList[nodeIndice];
            return node.GetPosition();
        }

        return near;
    }

    /// <summary>
    /// Same filtering and random pick as GrabPosition, but returns the node itself, or null when
    /// none qualifies, and starts no cooldown.
    /// </summary>
    public static GameNode GrabNode(Vector3 near, float range, bool canSee = false)
    {
        tempList.Clear();
        GameNode node;

        for (int i = 0; i < nodeList.Count; i++)
        {
            node = nodeList[i];
            if (node.CanGrab() && Vector3.Distance(node.transform.position, near) < range)
            {
                if (canSee)
                {
                    if (CanSeePoint(near, node.transform.position))
                    {
                        tempList.Add(node);
                    }
                }
                else
                {
                    tempList.Add(node);
                }
            }
        }
        if (tempList.Count > 0)
        {
            int nodeIndice = UnityEngine.Random.Range(0, tempList.Count);
            node = tempList[nodeIndice];
            return node;
        }

        return null;
    }

    /// <summary>
    /// Returns the furthest candidate's jittered position, starting its cooldown, or near when no
    /// node is within range.
    /// </summary>
    public static Vector3 GrabFurthestPosition(Vector3 near, float range)
    {
        GameNode temp = GrabFurthestNode(near, range);
        if (temp != null)
        {
            return temp.GetPosition();
        }
        return near;
    }

    public static GameNode GrabFurthestNode(Vector3 near, float range)
    {
        tempList.Clear();
        float distance;
        for (int i = 0; i < nodeList.Count; i++)
        {
            distance = Vector3.Distance(nodeList[i].transform.position, near);
            if (nodeList[i].CanGrab() && distance < range)
            {
                tempList.Add(nodeList[i]);
                nodeList[i].checkDistance = distance;
            }
        }
        if (tempList.Count > 0)
        {
            // Starting at -1 lets any real distance win; on equal distances the earlier node in
            // nodeList is kept because the test is strict.
            float greatestValue = -1f;
            GameNode greatestNode = null;
            for (int i = 0; i < tempList.Count; i++)
            {
                if (tempList[i].checkDistance > greatestValue)
                {
                    greatestNode = tempList[i];
                    greatestValue = tempList[i].checkDistance;
                }
            }

            return greatestNode;
        }

        return null;
    }

    public static Vector3 GrabClosestPosition(Vector3 near, float range)
    {
        GameNode temp = GrabClosestNode(near, range);
        if (temp != null)
        {
            return temp.GetPosition();
        }
        return near;
    }

    public static GameNode GrabClosestNode(Vector3 near, float range)
    {
        tempList.Clear();
        float distance;
        for (int i = 0; i < nodeList.Count; i++)
        {
            distance = Vector3.Distance(nodeList[i].transform.position, near);
            if (nodeList[i].CanGrab() && distance < range)
            {
                tempList.Add(nodeList[i]);
                nodeList[i].checkDistance = distance;
            }
        }
        if (tempList.Count > 0)
        {
            // Sentinel that any candidate nearer than 999999 units replaces; ties keep the earlier
            // node.
            float smallestValue = 999999f;
            GameNode smallestNode = null;
            for (int i = 0; i < tempList.Count; i++)
            {
                if (tempList[i].checkDistance < smallestValue)
                {
                    smallestNode = tempList[i];
                    smallestValue = tempList[i].checkDistance;
                }
            }

            return smallestNode;
        }

        return null;
    }

    /// <summary>
    /// Filters by distance from origin but ranks by distance to near, skipping exclude. For
    /// example, with origin at (0,0,0), range 10 and near at (8,0,0), a node at (7,0,0) beats one
    /// at (1,0,0).
    /// </summary>
    public static GameNode GrabClosestNodeToNear(Vector3 origin, Vector3 near, float range, GameNode exclude = null)
    {
        tempList.Clear();
        float distance;
        for (int i = 0; i < nodeList.Count; i++)
        {
            if (nodeList[i] != exclude)
            {
                distance = Vector3.Distance(nodeList[i].transform.position, origin);
                if (nodeList[i].CanGrab() && distance < range)
                {
                    tempList.Add(nodeList[i]);
                    distance = Vector3.Distance(nodeList[i].transform.position, near);
                    nodeList[i].checkDistance = distance;
                }
            }
        }
        if (tempList.Count > 0)
        {
            float smallestValue = 999999f;
            GameNode smallestNode = null;
            for (int i = 0; i < tempList.Count; i++)
            {
                if (tempList[i].checkDistance < smallestValue)
                {
                    smallestNode = tempList[i];
                    smallestValue = tempList[i].checkDistance;
                }
            }

            return smallestNode;
        }

        return null;
    }

    /// <summary>
    /// Raises both ends one unit on y and returns true when the segment hits nothing in
    /// Globals.instance.solidLayers.
    /// </summary>
    public static bool CanSeePoint(Vector3 from, Vector3 p)
    {
        return !Physics.Linecast(from + Vector3.up, p + Vector3.up, Globals.instance.solidLayers);
    }

    ParticleSystem[] pSys;

    void Start()
    {
        pSys = GetComponentsInChildren<ParticleSystem>();
    }

    /// <summary>
    /// Plays each child particle system cached in Start; before Start runs the cache is null and
    /// nothing plays.
    /// </summary>
    public void PlayParticles()
    {
        if (pSys != null)
        {
            if (pSys.Length > 0)
            {
                for (int i = 0; i < pSys.Length; i++)
                {
                    if (pSys[i])
                    {
                        pSys[i].Play();
                    }
                }
            }
        }
    }

    void FixedUpdate()
    {
        if (grabbedTimer > 0f)
        {
            grabbedTimer -= Time.fixedDeltaTime;
        }
    }

    /// <summary>
    /// A node is grabbable only when its cooldown has run out and it is not locked.
    /// </summary>
    public bool CanGrab()
    {
        return grabbedTimer <= 0f && !locked;
    }

    /// <summary>
    /// Only x and z are ever written, so y stays 0 and the offset is horizontal.
    /// </summary>
    Vector3 pos;

    /// <summary>
    /// Starts the cooldown, then shifts the node position by a random horizontal direction times a
    /// random length in [0, randomRange]. For example, pos (30,0,40) normalizes to (0.6,0,0.8), and
    /// a length of 1.5 gives an offset of (0.9,0,1.2).
    /// </summary>
    public Vector3 GetPosition()
    {
        grabbedTimer = lockTime;
        pos.x = UnityEngine.Random.Range(-100f, 100f);
        pos.z = UnityEngine.Random.Range(-100f, 100f);
        float range = UnityEngine.Random.Range(0f, randomRange);
        Debug.Log("NodeName: " + name + " pos: " + transform.position + " offset: " + range);
        return transform.position + pos.normalized * range;
    }

    bool locked;

    public void Lock()
    {
        locked = true;
    }

    public void Unlock()
    {
        locked = false;
    }

    public bool IsLocked()
    {
        return locked;
    }

    /// <summary>
    /// Draws a 24-segment circle of radius randomRange around the node, 15 degrees per segment,
    /// matching the jitter range of GetPosition; the local checkDistance holds the step angle, not
    /// the field.
    /// </summary>
    protected void OnDrawGizmos()
    {
        Vector3 p = transform.position;
        Gizmos.color = Color.white;
        int steps = 24;
        float checkDistance = 360f / steps;
        for (int i = 0; i < steps; i++)
        {
            Vector3 s = Quaternion.Euler(0f, i * checkDistance, 0f) * transform.forward * randomRange;
            Vector3 e = Quaternion.Euler(0f, (i + 1) * checkDistance, 0f) * transform.forward * randomRange;
            Gizmos.DrawLine(p + s, p + e);
        }
    }

    void OnEnable()
    {
        nodeList.Add(this);
    }

    void OnDisable()
    {
        nodeList.Remove(this);
    }
}

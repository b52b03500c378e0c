/*
 * While hunting, re-checks line of sight to the player at random 0.5 to 1 s intervals. It
 * refreshes lastKnownPlayerPos while the player is visible and for up to outOfSightTrackTime
 * seconds after sight is lost, and the gizmo draws that point.
 */
using UnityEngine;

public class AI_Hunter : MonoBehaviour {
    AI_Pathfinder pathfinding;
    float timer;
    bool isHunting;
    public float outOfSightTrackTime = 1f;
    Vector3 lastKnownPlayerPos;
    float rayCastTimer;
    bool canSeePlayer;

    void Start()
    {
        pathfinding = GetComponent<AI_Pathfinder>();
    }

    void FixedUpdate()
    {
        if (isHunting && PlayerGlobal.instance)
        {
            if (rayCastTimer <= 0f)
            {
                rayCastTimer = 0.5f + Random.Range(0f, 0.5f);
                canSeePlayer = pathfinding.CanSeePoint(PlayerGlobal.instance.transform.position);
            }
            else
            {
                rayCastTimer -= Time.fixedDeltaTime;
            }
            if (canSeePlayer)
            {
                timer = 0f;
                lastKnownPlayerPos = PlayerGlobal.instance.transform.position;
            }
            else if (timer < outOfSightTrackTime)
            {
                timer += Time.fixedDeltaTime;
                lastKnownPlayerPos = PlayerGlobal.instance.transform.position;
            }
        }
    }

    public void StartHunting ()
    {
        isHunting = true;
    }

    public void EndHunting ()
    {
        isHunting = false;
    }

    /// <summary>
    /// Returns the player's current position, not the stored one, and turns hunting on as a side
    /// effect.
    /// </summary>
    public Vector3 GetLastKnownPlayerPosition()
    {
        isHunting = true;
        return PlayerGlobal.instance.transform.position;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawSphere(lastKnownPlayerPos, 1f);
    }
}

/*
 * Keeps every registered forest spirit and steers the ones currently following the player. Each
 * physics step it first extends a trail of player positions spaced more than half a unit apart,
 * then moves each following spirit either straight out from the player when it is close or to a
 * point further back along that trail, and finally hides spirits far from the camera and drops
 * hidden ones from the line. A player slash while spirits follow frightens them all, empties the
 * line and pauses steering for four seconds. The trail walk depends on the index and distance
 * fields being reset once before each steering pass.
 */
using System.Collections.Generic;
using UnityEngine;

public class ForestSpiritController : MonoBehaviour
{
    /// <summary>
    /// Set in Start and cleared in OnDestroy only if it still points at this object, so a newer
    /// controller's reference is not wiped.
    /// </summary>
    public static ForestSpiritController instance;
    float nodeRange = 0.5f;
    /// <summary>
    /// Every registered spirit; used for distance culling and FearAll.
    /// </summary>
    List<ForestSpirit> mainList = new List<ForestSpirit>();
    /// <summary>
    /// Spirits currently following; their order decides their slot along the trail.
    /// </summary>
    List<ForestSpirit> congaList = new List<ForestSpirit>();
    float congaNodeDist = 3f;
    /// <summary>
    /// Player positions, oldest first, capped at 100 entries.
    /// </summary>
    List<Vector3> trackedPointList = new List<Vector3>();
    /// <summary>
    /// While above zero, updateConga counts down instead of steering.
    /// </summary>
    float slashTimer;

    private void Start()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    //UPDATE

    private void FixedUpdate()
    {
        // The trail is extended before updateConga reads points from it in the same step.
        updateTrackedPointList();
        updateConga();
        updateCulling();
    }

    //CULLING

    void updateCulling()
    {
        for (int i = 0; i < (int)mainList.Count; i++)
        {
            if (mainList[i] != null)
            {
                float playerDist = Vector3.Distance(CameraMovementControl.instance.transform.position, mainList[i].transform.position);
                // Default visible range; a spirit's cullRange above zero overrides it.
                float distVisible = 70f;
                if (mainList[i].cullRange > 0f)
                {
                    distVisible = mainList[i].cullRange;
                }
                if (playerDist < distVisible)
                {
                    if (!mainList[i].gameObject.activeSelf)
                    {
                        mainList[i].gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (mainList[i].gameObject.activeSelf)
                    {
                        mainList[i].gameObject.SetActive(false);
                        // A spirit hidden by distance also leaves the following line, so
                        // updateConga never steers inactive spirits.
                        if (congaList.Contains(mainList[i]))
                        {
                            congaList.Remove(mainList[i]);
                        }
                    }
                }
            }
        }
    }

    //CONGA

    public void AddSpirit(ForestSpirit sp)
    {
        mainList.Add(sp);
    }

    public void RemoveSpirit(ForestSpirit sp)
    {
        mainList.Remove(sp);
    }

    public void AddConga(ForestSpirit spirit)
    {
        congaList.Add(spirit);
        // Checked on every add, so the unlock call repeats for each spirit added past the tenth.
        if (congaList.Count >= 10)
        {
            AchievementControl.UnlockAchievement("ach_conga");
        }
    }

    public void RemoveConga(ForestSpirit spirit)
    {
        congaList.Remove(spirit);
    }

    public void FearAll()
    {
        Debug.Log("FEAR ALL");
        for (int i = 0; i < (int)mainList.Count; i++)
        {
            // Only spirits whose interactable flag is false are frightened here.
            if (mainList[i].interactable == false)
            {
                mainList[i].GetFearedInstant();
            }
        }
    }

    void updateConga()
    {
        if (slashTimer > 0f)
        {
            slashTimer -= Time.fixedDeltaTime;
        }
        else
        {

            // index and totalDist are the shared cursor for GetPointAlongTrail; resetting them
            // once per pass lets each later spirit continue walking back from where the previous
            // spirit's point was found, instead of rescanning from the newest point.
            index = trackedPointList.Count - 1;
            totalDist = 0f;
            // Counts only spirits placed on the trail, so spirits pushed away from the player take
            // no trail slot.
            int forestSpiritIndex = 0;
            for (int i = 0; i < (int)congaList.Count; i++)
            {
                diffVec = congaList[i].transform.position - PlayerGlobal.instance.transform.position;
                // Within 4 units, the spirit is sent to 3 units from the player along its current
                // direction.
                if (diffVec.magnitude < 4f)
                {
                    congaList[i].MoveTo(PlayerGlobal.instance.transform.position + diffVec.normalized * 3f, true);
                }
                else
                {
                    // Trail slot n targets (n + 1) * 3 - 1 units back along the trail: 2, 5 and 8
                    // units for the first three trail spirits.
                    congaList[i].MoveTo(GetPointAlongTrail((forestSpiritIndex + 1) * congaNodeDist - 1f), true);
                    forestSpiritIndex++;
                }
            }

            if (congaList.Count > 0 && PlayerGlobal.instance.IsSlashing())
            {
                fearAll();
            }
        }
        // Runs even while the timer counts down, so a slash with spirits following keeps renewing
        // the four-second pause.
        if (congaList.Count > 0 && PlayerGlobal.instance.IsSlashing())
        {
            slashTimer = 4f;
        }
    }

    void fearAll()
    {
        slashTimer = 4f;
        for (int i = 0; i < (int)congaList.Count; i++)
        {
            congaList[i].GetFeared();
        }
        congaList.Clear();
    }

    //trailing

    void updateTrackedPointList()
    {
        // The first point seeds the trail.
        if (trackedPointList.Count <= 0)
        {
            Enqueue(PlayerGlobal.instance.transform.position);
        }
        else
        {
            if (Vector3.Distance(PlayerGlobal.instance.transform.position, lastQueued) > nodeRange)
            {
                Enqueue(PlayerGlobal.instance.transform.position);
            }

        }
        // With points more than 0.5 apart, 100 entries cover more than 50 units of path.
        if (trackedPointList.Count > 100)
        {
            trackedPointList.RemoveAt(0);
        }
    }

    void Enqueue(Vector3 v)
    {
        lastQueued = v;
        trackedPointList.Add(PlayerGlobal.instance.transform.position);
    }
    
    /// <summary>
    /// Walks from the newest segment backwards, summing segment lengths until the total reaches
    /// dist, then returns the point that far back, measured from the newer end of the last segment.
    /// Example: segments of 1 unit and dist 2.5 give totals 1, 2, 3; at 3 it returns 0.5 units
    /// along the third segment. Returns the oldest point when the trail runs out and the player
    /// position when fewer than two points exist.
    /// </summary>
    Vector3 GetPointAlongTrail(float dist)
    {
        if (dist <= 0f)
        {
            dist = 0f;
        }
        if (trackedPointList.Count <= 1)
        {
            return PlayerGlobal.instance.transform.position;
        }
        while (totalDist < dist)
        {
            if (index < 0)
            {
                return trackedPointList[0];
            }
            diffVec = Vector3.zero;
            if (index >= trackedPointList.Count - 1)
            {
                totalDist = 0;
                prevTotalDist = 0;
                diffVec = Vector3.zero;
            }
            else
            {
                diffVec = (trackedPointList[index] - trackedPointList[index + 1]);
                totalDist += diffVec.magnitude;
            }
            if (totalDist >= dist)
            {
                return trackedPointList[index + 1] + diffVec.normalized * (dist - prevTotalDist);
            }
            index--;
            prevTotalDist = totalDist;
        }
        return trackedPointList[index + 1] + (trackedPointList[index] - trackedPointList[index + 1]).normalized * (dist - prevTotalDist);
    }

    Vector3 lastQueued;

    int index;

    float totalDist;
    float prevTotalDist;
    Vector3 diffVec;

    private void OnDrawGizmos()
    {
        for (int i = trackedPointList.Count - 1; i >= 0; i--)
        {
            Gizmos.DrawSphere(trackedPointList[i], 0.2f);
        }
    }
}

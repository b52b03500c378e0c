/*
 * Keeps the player's safe respawn point on the floor block nearest this object, and drops
 * replacement blocks into the slots of destroyed ones. Start records an anchor transform at each
 * SmashCube and gives each block a random quarter turn about Y. FixedUpdate first advances falling
 * replacements, then overrides the player's safe position. replaceAll fills empty slots with
 * blocks that updateFalling drops onto their anchors, tracked in three lists that share one index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MendingFloor : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        randGen = new System.Random();
        blocks = GetComponentsInChildren<SmashCube>();
        points = new Transform[blocks.Length];
        for (int i = 0; i < points.Length; i++)
        {
            points[i] = new GameObject("P_" + i).transform;
            points[i].position = blocks[i].transform.position;
            points[i].SetParent(transform);

            int randomRotationX = 0;
            int randomRotationZ = 0;
            // A whole number from 0 to 3, times 90 degrees about Y.
            int randomRotationY = randGen.Next() % 4;

            blocks[i].transform.rotation = Quaternion.Euler(randomRotationX * 90, randomRotationY * 90, randomRotationZ * 90);
        }
    }

    public GameObject floorTilePrefab;
    private Transform[] points;
    private SmashCube[] blocks;

    System.Random randGen;
    Vector3 safePoint;
    /// <summary>
    /// Picks the surviving block closest to this transform, ignoring any that are 9999 units or
    /// more away, and returns a point 10 up and 2 right of its anchor. With no block left it
    /// returns the last point found, which is the zero vector if none was ever found.
    /// </summary>
    Vector3 getCentristPoint()
    {
        Vector3 v;
        float closestDis = 9999;
        int closestId = -1;
        for (int i = 0; i < blocks.Length; i++)
        {
            if (blocks[i] != null)
            {
                v = transform.position - blocks[i].transform.position;
                if (v.magnitude < closestDis)
                {
                    closestId = i;
                    closestDis = v.magnitude;
                }
            }
        }

        if (closestId == -1)
            return safePoint;

        safePoint = points[closestId].transform.position + Vector3.up * 10 + Vector3.right * 2;
        return safePoint;
    }

    private void FixedUpdate()
    {
        updateFalling();
        PlayerGlobal.instance.OverrideSafePos(getCentristPoint());
    }

    void replaceAll()
    {
        Debug.Log("REPLACE ALL");

        
        for(int i = 0; i < blocks.Length; i++)
        {
            // A destroyed block compares equal to null in Unity, so this finds emptied slots.
            if (blocks[i] == null)
            {
                GameObject go = Instantiate(floorTilePrefab, transform);
                // A replacement starts 100 units above its anchor, with a random downward speed
                // from 0 to 2 units per step.
                go.transform.position = points[i].position + Vector3.up * 100;
                blocks[i] = go.GetComponent<SmashCube>();
                blocks[i].destroyCompletely = true;
                blocks[i].transform.localScale = new Vector3(4.4f, 4.4f, 4.4f);
                newCubeList.Add(blocks[i]);
                cubeSpeed.Add(UnityEngine.Random.Range(0f, -2f));
                idList.Add(i);

                int randomRotationX = 0;
                int randomRotationZ = 0;
                int randomRotationY = randGen.Next() % 4;

                blocks[i].transform.rotation = Quaternion.Euler(randomRotationX * 90, randomRotationY * 90, randomRotationZ * 90);
            }
        }
    }

    List<SmashCube> newCubeList = new List<SmashCube>();
    List<float> cubeSpeed = new List<float>();
    List<int> idList = new List<int>();

    void updateFalling()
    {
        // The loop runs backwards so RemoveAt does not skip the next entry; the three lists must
        // be removed from together to stay aligned.
        for(int i = newCubeList.Count - 1; i >= 0; i--)
        {
            // Speed is in units per physics step and grows by 4 times the step length each step;
            // with a 0.02 step it gains 0.08 downward per step.
            cubeSpeed[i] += Time.fixedDeltaTime * -4;
            newCubeList[i].transform.position += Vector3.up * cubeSpeed[i];

            // Once a block reaches or passes its anchor height, it snaps onto the anchor and is no
            // longer tracked.
            if(newCubeList[i].transform.position.y <= points[idList[i]].position.y)
            {
                newCubeList[i].transform.position = points[idList[i]].position;

                newCubeList.RemoveAt(i);
                cubeSpeed.RemoveAt(i);
                idList.RemoveAt(i);

                ScreenShake.ShakeXY(6, 24, 16, 0, null);
            }
        }
    }
}

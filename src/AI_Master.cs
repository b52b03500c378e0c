/*
 * Holds a static list of registered brains and, on each CheckAll, shows or hides each brain's
 * GameObject by its distance from the camera. Add and Remove keep the list, Clear empties it, and
 * all state is static; the lazily created instance holds nothing itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class AI_Master
{
    private static List<AI_Brain> brainList = new List<AI_Brain>();
    public static AI_Master instance = null;

    public static float maxDist = 50f;

    private static float dist;

    private static void init()
    {
        if (instance == null)
        {
            instance = new AI_Master();
        }
    }
    public static void Add(AI_Brain brain)
    {
        init();
        if (brain != null)
        {
            brainList.Add(brain);
        }
    }

    public static void Remove(AI_Brain brain)
    {
        init();
        if (brain != null)
        {
            brainList.Remove(brain);
        }
    }

    public static void CheckAll()
    {
        init();
        if (CameraMovementControl.instance != null)
        {
            for (int i = 0; i < brainList.Count; i++)
            {
                if (brainList[i] == null)
                {
                    brainList.RemoveAt(i);
                    // Stops the pass after removing one destroyed brain, so the rest of the list
                    // is skipped until the next call.
                    return;
                }
                if (brainList[i].cullAtRange)
                {
                    dist = Vector3.Distance(CameraMovementControl.instance.transform.position, brainList[i].transform.position);
                    float _maxDist = maxDist;
                    // A positive per-brain cullRange replaces the shared 50-unit maxDist.
                    if (brainList[i].cullRange > 0f)
                    {
                        _maxDist = brainList[i].cullRange;
                    }
                    if (dist < _maxDist)
                    {
                        if (!brainList[i].gameObject.activeSelf)
                        {
                            brainList[i].gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        // Hidden brains stay registered, so a later call can show them again when
                        // the camera comes back within range.
                        if (brainList[i].gameObject.activeSelf)
                        {
                            brainList[i].gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
    }

    public static void Clear()
    {
        Debug.Log("Clear master ai: " + brainList.Count);
        brainList.Clear();
    }
}

/*
 * Each chunk adds itself to a static list on Start and hides its contents unless it is already the
 * current chunk. Every LateUpdate, a chunk whose box collider holds the camera-control position
 * becomes current: it hides every shown chunk that is neither itself nor one of its
 * connectingChunks, then shows its connections and itself. Only the contents object is toggled, so
 * the chunk component keeps running and can still detect the camera.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelChunk : MonoBehaviour
{

    /// <summary>
    /// Shared by all chunks; because TurnOn returns early when this already equals the caller, the
    /// hide and show pass runs only when the camera moves into a different chunk.
    /// </summary>
    static LevelChunk currentChunk;
    static List<LevelChunk> chunkList = new List<LevelChunk>();
    public LevelChunk[] connectingChunks;
    public GameObject contents;

    BoxCollider box;
    // Use this for initialization
    void Start()
    {
        chunkList.Add(this);
        box = GetComponent<BoxCollider>();
        // Before any chunk has called TurnOn this is null, so every chunk starts hidden.
        if (currentChunk != this)
            TurnOffSingle();
    }

    void OnDestroy()
    {
        chunkList.Remove(this);
        if (currentChunk == this)
            currentChunk = null;
    }

    public void TurnOn()
    {
        if (currentChunk == this)
            return;

        currentChunk = this;
        deactivateAllUnneededChunks();

        for (int i = 0; i < connectingChunks.Length; i++)
        {
            connectingChunks[i].TurnOnSingle();
        }

        TurnOnSingle();
    }

    void deactivateAllUnneededChunks()
    {
        // The connection list checked here belongs to the chunk that called TurnOn, which has just
        // become currentChunk.
        bool keep;
        for (int i = 0; i < chunkList.Count; i++)
        {
            if (chunkList[i].IsOn())
            {
                keep = false;
                if (currentChunk == chunkList[i])
                {
                    keep = true;
                }
                else
                {
                    for (int j = 0; j < connectingChunks.Length; j++)
                    {
                        if (chunkList[i] == connectingChunks[j])
                        {
                            keep = true;
                            continue;
                        }
                    }
                }
                if (!keep)
                {
                    chunkList[i].TurnOffSingle();
                }
            }
        }
    }

    public void TurnOnSingle()
    {
        if (!contents.activeSelf)
        {
            contents.SetActive(true);
        }
    }

    public bool IsOn()
    {
        // A chunk with no contents object counts as off and is skipped by the hide pass.
        return contents != null && contents.activeSelf;
    }

    public void TurnOff()
    {

    }

    public void TurnOffSingle()
    {
        if (contents.activeSelf)
        {
            contents.SetActive(false);
        }
    }

    // Update is called once per frame
    void LateUpdate()
    {
        if (CameraMovementControl.instance != null)
        {
            if (PointInOABB(CameraMovementControl.instance.transform.position, box))
            {
                TurnOn();
            }
        }
    }

    bool PointInOABB(Vector3 point, BoxCollider box)
    {
        // Moves the point into the box's local space, centred on the collider, so it can be
        // compared with half the local size; a size.x of 10 accepts local x strictly between -5
        // and 5.
        point = box.transform.InverseTransformPoint(point) - box.center;

        float halfX = (box.size.x * 0.5f);
        float halfY = (box.size.y * 0.5f);
        float halfZ = (box.size.z * 0.5f);
        if (point.x < halfX && point.x > -halfX &&
           point.y < halfY && point.y > -halfY &&
           point.z < halfZ && point.z > -halfZ)
        {
            return true;
        }
        else
        {
            return false;
        }
    }


    void OnDrawGizmosSelected()
    {

        Gizmos.color = Color.red;

        // The wire cubes use a fixed 50-unit size, not each connected collider's size.
        Vector3 size = new Vector3(50f, 50f, 50f);
        for (int i = 0; i < connectingChunks.Length; i++)
        {
            if (connectingChunks[i] != null)
            {
                BoxCollider oob = connectingChunks[i].GetComponent<BoxCollider>();
                if (oob)
                {
                    Gizmos.DrawWireCube(connectingChunks[i].transform.position + oob.center, size);
                }
            }
        }


    }
}

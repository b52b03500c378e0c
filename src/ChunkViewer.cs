/*
 * Draws wireframe boxes in gridColor in the scene view around every LevelChunk under this object
 * while chunk viewing is on. SetShowChunks(true) collects the chunks and their BoxColliders into
 * two parallel arrays, and OnDrawGizmos reads both arrays by the same index.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

public class ChunkViewer : MonoBehaviour
{
    public Color gridColor = Color.green;

    private bool viewChunks;
    private LevelChunk[] chunkList;

    private BoxCollider[] chunkBoxes;

    private Vector3 boxSizeDefault = new Vector3(50f, 50f, 50f);


    private void OnDrawGizmos()
    {

        if (viewChunks)
        {
            Gizmos.color = gridColor;

            // The arrays are only filled by SetShowChunks(true), which also sets viewChunks, so
            // they always exist whenever this loop runs.
            for (int i = 0; i < chunkList.Length; i++)
            {
                if (chunkBoxes[i] != null)
                {
                    Gizmos.DrawWireCube(chunkList[i].transform.position + chunkBoxes[i].center, chunkBoxes[i].size);
                }
                else
                {
                   // A chunk without a BoxCollider gets a 50-unit cube centred on its position
                   // instead.
                   Gizmos.DrawWireCube(chunkList[i].transform.position, boxSizeDefault);
                }

            }
        }
    }

    public bool ShowChunks()
    {
        return viewChunks;
    }

    public void SetShowChunks(bool show)
    {
        viewChunks = show;

        if (viewChunks)
        {
            // Chunks are gathered only here, so chunks added later are not drawn until viewing is
            // switched on again.
            chunkList = GetComponentsInChildren<LevelChunk>();

            chunkBoxes = new BoxCollider[chunkList.Length];
            for (int i = 0; i < chunkList.Length; i++)
            {
                chunkBoxes[i] = chunkList[i].GetComponent<BoxCollider>();
            }
        }
    }
}

/*
 * Each frame, eases this object toward the first entry in copyPriority that is non-null and
 * active, so earlier entries take precedence. If no entry qualifies, it stays put.
 */
using UnityEngine;

public class CopyPositionMultiple : MonoBehaviour
{
    public GameObject[] copyPriority;
    public float lerpSpeed;

    void Update()
    {
        for (int i = 0; i < copyPriority.Length; i++)
        {
            if (copyPriority[i] != null && copyPriority[i].activeInHierarchy)
            {
                // The step is lerpSpeed times the frame delta: at 5 and 60 fps, it covers about 8%
                // of the gap per frame.
                transform.position = Vector3.Lerp(transform.position, copyPriority[i].transform.position, lerpSpeed * Time.deltaTime);
                break;
            }
        }
    }
}

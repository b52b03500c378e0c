/*
 * After StartSlam, activates the objects in objectList one at a time as mainTimer passes each
 * threshold in timers. At most one threshold is handled per frame. Thresholds beyond objectList's
 * length deactivate this object instead. IsFinished reports true once every threshold has been
 * passed.
 */
using UnityEngine;

public class TextSlammer : MonoBehaviour
{
    public GameObject[] objectList;

    public float[] timers;

    float mainTimer;

    bool started;

    int index;

    // Update is called once per frame
    void Update()
    {
        if (started)
        {
            mainTimer += Time.deltaTime;
            if(index < timers.Length)
            {
                // Only one index advances per frame, so thresholds that are equal or already
                // passed still take one frame each.
                if (mainTimer > timers[index])
                {
                    if (objectList.Length > index)
                    {
                        objectList[index].SetActive(true);
                    }
                    else
                        gameObject.SetActive(false);
                    index++;
                }
            }
        }
    }

    public void StartSlam()
    {
        started = true;
    }

    public bool IsFinished()
    {
        if (index >= timers.Length)
            return true;
        return false;
    }
}

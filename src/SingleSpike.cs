/*
 * Moves one spike up and back down. Spike queues a start delay, at most eight pending; Update
 * counts every queued delay down, and when one expires it restarts the run: the spike sits at 20%
 * height for half a second, then follows tweenCurve over timeToSpike seconds between its start
 * position and one unit above it. While the curve value is above 0.4, a player entering the
 * trigger takes one damage.
 */
using System.Collections.Generic;
using UnityEngine;

public class SingleSpike : MonoBehaviour
{
    public AnimationCurve tweenCurve;
    float yMax = 1f;
    Vector3 startPos;
    Vector3 endPos;

    float tween;
    public float timeToSpike = 1f;

    protected bool spiking;
    protected float spikeValue;

    protected List<float> waitList = new List<float>();

    float prepDelay;
    bool shouldPlayWaveSound;

    private void Start()
    {
        startPos = transform.position;
        endPos = transform.position + new Vector3(0f, yMax, 0f);
    }

    public void Stop()
    {
        waitList.Clear();
    }

    public bool IsDropping()
    {
        // True once a run has passed 60% of its timeToSpike.
        return tween > 0.6f;
    }

    private void Update()
    {
        for (int i = 0; i < waitList.Count; i++)
        {
            waitList[i] -= Time.deltaTime;
        }

        // An expired delay restarts the run from the bottom, even if a run is already underway.
        if (checkTimer())
        {
            spiking = true;
            tween = 0f;
            prepDelay = 0f;
            transform.position = startPos;
        }

        if (spiking)
        {
            // prepDelay reaches 1 after 0.5 seconds; the wave sound plays only on that step.
            if (prepDelay < 1f)
            {
                transform.position = Vector3.Lerp(startPos, endPos, 0.2f);
                prepDelay += Time.deltaTime / 0.5f;
                if (prepDelay >= 1f)
                {
                    if (shouldPlayWaveSound)
                        SoundEngine.Event("SpikeWaveRise", gameObject);
                }
            }
            else
            {
                if (tween < 1f)
                    tween += Time.deltaTime / timeToSpike;
                // On finishing, tween returns to 0, so the lines below leave the spike at the
                // curve's height at 0.
                if (tween > 1f)
                {
                    tween = 1f;
                    transform.position = startPos;
                    spiking = false;
                    tween = 0f;
                }
                spikeValue = tweenCurve.Evaluate(tween);
                transform.position = Vector3.Lerp(startPos, endPos, spikeValue);
            }
        }
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        if (spikeValue > 0.4f)
        {
            if (other.CompareTag("Player"))
            {
                Damageable d = other.gameObject.GetComponent<Damageable>();
                if (d)
                {
                    d.ReceiveDamage(1f, 0f, transform.position, transform.position);
                }
            }
        }
    }

    public void Spike(float wait = 0f, bool playWaveSound = false)
    {
        // Resets the prep phase at once, even while earlier queued delays are still pending.
        prepDelay = 0f;
        shouldPlayWaveSound = playWaveSound;
        // Further calls are dropped once eight delays are queued.
        if (waitList.Count < 8)
        {
            waitList.Add(wait);
        }
    }

    bool checkTimer()
    {
        // Removes and reports only the first expired delay each frame, so two delays expiring
        // together start two runs on consecutive frames.
        if (waitList.Count > 0)
        {
            for (int i = 0; i < waitList.Count; i++)
            {
                if (waitList[i] <= 0f)
                {
                    waitList.RemoveAt(i);
                    return true;
                }
            }
        }
        return false;
    }
}

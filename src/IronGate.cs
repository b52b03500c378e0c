/*
 * A gate lock that opens in stages once unlocked. The main lock pops, and after a one-second wait
 * all child spikes drop. Once every spike reports finished, the gate slides over unlockTime
 * seconds along a curve. If the gate should already be unlocked at Start, both it and its main
 * lock are destroyed instead.
 */
using UnityEngine;

public class IronGate : BaseLock
{
    public float unlockTime;
    public float spikeDropTime = 1.0f;
    public AnimationCurve unlockCurve;
    public Vector3 endPos;
    IronSpike[] spikes;
    float popLockTimer;

    public IronLock mainLock;

    float timer;

    bool dropped;

    Vector3 startPos;
    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
        spikes = GetComponentsInChildren<IronSpike>();
        startPos = transform.position;
        if (shouldUnlock())
        {
            if (mainLock)
            {
                Destroy(mainLock.gameObject);
            }
            Destroy(gameObject);
        }
    }

    protected override void doUnlock()
    {
        base.doUnlock();
        // PopLock arms popLockTimer, which starts the staged sequence in Update.
        PopLock();
    }

    void unlockGate()
    {
        SoundEngine.Event("IronGateSpikeShuffle", gameObject);
        timer = unlockTime;
        for (int i = 0; i < spikes.Length; i++)
        {
            spikes[i].Drop(spikeDropTime);
        }
    }

    bool allSpikesReady()
    {
        for (int i = 0; i < spikes.Length; i++)
        {
            if (!spikes[i].IsFinished())
            {
                return false;
            }
        }
        return true;
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
        if (IsUnlocked())
        {
            // The branches run as sequential phases: the pop wait, the spike wait, then the slide.
            if (popLockTimer > 0)
            {
                popLockTimer -= Time.deltaTime;
                if (popLockTimer <= 0)
                {
                    unlockGate();
                }
            }
            else if (!dropped)
            {
                if (allSpikesReady())
                {
                    dropped = true;
                    SoundEngine.Event("IronGateDrop", gameObject);
                }
            }
            else if (timer > 0)
            {
                timer -= Time.deltaTime;
                // timer counts from unlockTime down to 0, so the curve input rises from 0 to 1.
                setPosition(unlockCurve.Evaluate(1 - (timer / unlockTime)));
            }
        }
    }

    void setPosition(float t)
    {
        Vector3 end = endPos;
        // The position is startPos minus endPos scaled by (1 - t). At t = 0.25, three quarters of
        // endPos is subtracted, and at t = 1 the gate is at startPos.
        transform.position = startPos - (end * (1 - t));
    }

    public void PopLock()
    {
        popLockTimer = 1.0f;
        if (mainLock)
        {
            mainLock.PopLock();
        }
        else
        {
            // Without a main lock there is nothing to watch pop, so the wait shrinks and the
            // spikes drop on the next frame.
            popLockTimer = 0.001f;
        }
    }
}

/*
 * When its BaseLock unlocks, makes the first active AILookAtIK in lookIk glance at tempTarget for
 * lookTime seconds. It saves that IK's target, player-look flag and range, and restores them when
 * the timer runs out. If the keys are already unlocked at Start, didUnlock is set, so the glance
 * does not replay for a lock opened earlier.
 */
using UnityEngine;

public class AILookOverride : BaseLock
{
    AILookAtIK currentIk;
    public AILookAtIK[] lookIk;
    Transform baseTarget;
    bool alwaysLookPlayer;
    float baseRange;

    public Transform tempTarget;
    public float lookTime;

    bool didUnlock;
    float timer;

    protected override void Start()
    {
        base.Start();

        if (KeysAreUnlocked())
        {
            didUnlock = true;
        }

    }

    protected override void doUnlock()
    {
        base.doUnlock();

        // didUnlock limits the override to one time per instance.
        if (!didUnlock)
        {

            // With an empty array didUnlock stays false, so a later unlock could still run this.
            if (lookIk.Length != 0)
            {

                Debug.Log("Look override UNLOCK: " + name);
                didUnlock = true;

                for (int i = 0; i < lookIk.Length; i++)
                {

                    if (lookIk[i] != null && lookIk[i].gameObject.activeInHierarchy)
                    {
                        currentIk = lookIk[i];
                        Debug.Log("Look override: " + currentIk.gameObject.name);
                        baseTarget = currentIk.GetLookTarget();
                        alwaysLookPlayer = currentIk.alwaysLookAtPlayer;

                        currentIk.alwaysLookAtPlayer = false;
                        currentIk.SetLookTargetLerped(tempTarget);
                        baseRange = currentIk.range;
                        // Widens the range to 50 units so a distant tempTarget still drives the
                        // look.
                        currentIk.range = 50;
                        timer = lookTime;
                        break;

                    }
                }



            }
        }
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();

        // timer is positive only after an unlock found an active IK.
        if (timer > 0f)
        {
            timer -= Time.deltaTime;

            if (timer <= 0f)
            {
                reset();
            }
        }


    }

    void reset()
    {
        if (currentIk != null)
        {
            // The saved target is put back with setFocus false, so the IK's focus is cleared
            // rather than restored. The lerped setter also slows the move back.
            currentIk.SetLookTargetLerped(baseTarget, false);
            currentIk.alwaysLookAtPlayer = alwaysLookPlayer;
            currentIk.range = baseRange;
            currentIk = null;
        }
    }
}

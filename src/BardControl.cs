/*
 * Lets an animation event make the character's look IK glance at tempTarget for lookTime seconds.
 * It saves the previous target and the always-look-at-player flag, and puts both back, with a
 * lerp, when the Update timer runs out.
 */
using UnityEngine;

public class BardControl : MonoBehaviour
{
    private AILookAtIK lookIk;
    public Transform tempTarget;
    private Transform baseTarget;
    private bool alwaysLookPlayer;
    private float timer;

    void Start()
    {
        lookIk = GetComponent<AILookAtIK>();
    }

    protected void Update()
    {
        if (timer > 0)
        {
            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                reset();
            }
        }
    }

    void reset()
    {
        lookIk.SetLookTargetLerped(baseTarget, false);
        lookIk.alwaysLookAtPlayer = alwaysLookPlayer;
    }

    public void Anim_LookAtPoint(float lookTime)
    {
        if (lookIk)
        {
            baseTarget = lookIk.GetLookTarget();
            alwaysLookPlayer = lookIk.alwaysLookAtPlayer;
            lookIk.alwaysLookAtPlayer = false;
            lookIk.SetLookTargetLerped(tempTarget, true);
            // A lookTime of zero or less never starts the countdown, so the previous target is not
            // put back.
            timer = lookTime;
        }
    }
}

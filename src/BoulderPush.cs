/*
 * Keeps a boulder still until its button target fires, then makes its rigidbody non-kinematic so
 * physics can move it.
 */
using UnityEngine;

public class BoulderPush : ButtonTarget
{
    bool hasBeenPushed;

    Rigidbody body;

    void Start()
    {
        body = GetComponent<Rigidbody>();
    }

    void Update()
    {
    }

    public override void Trigger()
    {
        base.Trigger();
        hasBeenPushed = true;
        body.isKinematic = false;
    }
}

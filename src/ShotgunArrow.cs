/*
 * Pellet whose random 70–100% power also sets its TimedDelete timer, and which loses 2% of its
 * speed each physics step.
 */
using UnityEngine;

public class ShotgunArrow : ArrowBullet {
    protected override void FixedUpdate(){
        base.FixedUpdate();
        body.velocity *= 0.98f;
    }

    public override void Shoot (Vector3 dir, float power = 1)
    {
        power *= UnityEngine.Random.Range(0.7f,1.0f);
        GetComponent<TimedDelete>().timer = power;
        base.Shoot (dir, power);
    }
}

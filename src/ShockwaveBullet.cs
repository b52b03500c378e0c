/*
 * Bullet that posts optional sound events when shot and when destroyed, and shakes the screen on
 * every physics step while it exists.
 */
using UnityEngine;

public class ShockwaveBullet : Bullet
{
    GroundSensor gSensor;

    public string wwiseEventId;
    public string wwiseEventIdDestroy;

    protected override void Start()
    {
        base.Start();

        gSensor = GetComponent<GroundSensor>();

    }

    public override void Shoot(Vector3 dir, float power = 1)
    {
        base.Shoot(dir, power);
        if (wwiseEventId != "")
        {
            SoundEngine.Event(wwiseEventId, base.gameObject);
        }
    }

    void OnDestroy()
    {
        if (wwiseEventIdDestroy != "")
        {
            SoundEngine.Event(wwiseEventIdDestroy, base.gameObject);
        }
    }
    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        // Runs each FixedUpdate, so the shake lasts as long as the bullet does.
        ScreenShake.ShakeXY( 1, 1, 8, 0, null );

    }

}

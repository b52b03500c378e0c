/*
 * A damageable tree whose log tilts a little with each hit and falls to endPos once health runs
 * out, unlocking key. A key that is already unlocked makes it start fallen.
 */
using UnityEngine;

public class ChopTree : Damageable
{
    public Transform fallLog;
    public AnimationCurve fallCurve;
    public Vector3 endPos;
    Quaternion endRot = Quaternion.Euler(90f, 0f, 0f);
    Quaternion startRot;
    Vector3 startPos;
    float fallTween;
    public BaseKey key;

    protected override void Start()
    {
        base.Start();
        // Only an already unlocked key snaps the tree to its fallen pose at start.
        if(key && key.IsUnlocked())
        {
            forceUnlock();
        }
    }

    /// <summary>
    /// Each hit tilts the log by (1 − health percent) × 8 degrees, for example 4 degrees at half
    /// health. It records that pose as the start of the fall. Hits on a dead tree change nothing,
    /// and the method always returns true.
    /// </summary>
    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1)
    {
        if (IsAlive())
        {
            base.ReceiveDamage(dmg, poiseDmg, originPos, hitPos, type, hitForce);
            applyHealthChange(-dmg);

            float percent = (1 - GetCurrentHealthPercent()) * 8f;
            Debug.Log("percent: " + percent + " hp: " + currentHealth);
            fallLog.localRotation = Quaternion.Euler(percent, 0, 0);
            startRot = fallLog.localRotation;
            startPos = fallLog.localPosition;
        }
        

        return true;
    }

    private void FixedUpdate()
    {
        // Once dead, the log follows fallCurve over one second. At the end the screen shakes and
        // the key unlocks, once, because fallTween no longer rises.
        if (!IsAlive())
        {
            if (fallTween < 1)
            {
                fallTween += Time.fixedDeltaTime;
                float percent = fallCurve.Evaluate(fallTween);
                fallLog.localRotation = Quaternion.Lerp(startRot, endRot, percent);
                fallLog.localPosition = Vector3.Lerp(startPos, endPos, percent);
                if(fallTween >= 1)
                {
                    ScreenShake.ShakeXY(4, 12f, 10);
                    if (key)
                    {
                        key.Unlock();
                    }
                }
            }
            
        }      
    }

    void forceUnlock()
    {
        // fallTween at 1 jumps straight to the curve's end and keeps FixedUpdate from replaying
        // the fall.
        fallTween = 1;
        float percent = fallCurve.Evaluate(fallTween);
        fallLog.localRotation = Quaternion.Lerp(startRot, endRot, percent);
        fallLog.localPosition = Vector3.Lerp(startPos, endPos, percent);
        applyHealthChange(-maxHealth);
    }
}

/*
 * Draws a health bar as two scaled transforms: bar shows the current fraction at once, while
 * changeBar shows a trailing fraction that waits hitPauseTime after a hit, then shrinks at
 * reductionSpeed per second until it meets the current value. A rising value moves both bars up
 * together.
 */
using UnityEngine;

public class BossWeaponHPBar : MonoBehaviour
{
    public Transform bar;
    public Transform changeBar;
    public float reductionSpeed;

    public float hitPauseTime = 0.5f;
    float waitTimer;
    [SerializeField] bool debugDrainKey = false;

    float oldPercent = 1f;
    float currentPercent = 1f;
    bool active = true;

    Vector3 oldScale;
    Vector3 barScale;
    private void Start()
    {
        // z scale stays 1; x and y are written every frame.
        oldScale.z = barScale.z = 1f;

    }

    public void SetPercent(float percent)
    {
        if (percent < 0f)
        {
            percent = 0f;
        }
        // Only when the trailing bar has caught up does a hit restart the pause and anchor the
        // trailing value; hits during a drain add no extra pause. Example: at 0.8, a hit to 0.6
        // keeps 0.8 shown for 0.5 seconds, then drains towards 0.6.
        if(oldPercent <= currentPercent + 0.001f)
        {
            oldPercent = currentPercent;
            waitTimer = hitPauseTime;
        }
        currentPercent = percent;
        if (currentPercent > oldPercent)
        {
            oldPercent = currentPercent;
        }
    }

    private void Update()
    {
     
        if (active)
        {
            if (debugDrainKey && Input.GetKey(KeyCode.A))
            {
                SetPercent(currentPercent - Time.deltaTime * 0.5f);
            }
            if (waitTimer > 0f)
            {
                waitTimer -= Time.deltaTime;
            }
            else
            {
                if (oldPercent > currentPercent)
                {
                    oldPercent -= Time.deltaTime * reductionSpeed;
                    // Clamped so the trailing bar never drops below the current value.
                    if (oldPercent < currentPercent)
                    {
                        oldPercent = currentPercent;
                    }
                }
            }

            oldScale.x = oldPercent;
            barScale.x = currentPercent;

            barScale.y = oldScale.y = 1f;

            bar.localScale = barScale;
            changeBar.localScale = oldScale;
        }
    }

    /// <summary>
    /// Sets both bars to p at once with no pause or drain, and without the clamp at zero that
    /// SetPercent applies.
    /// </summary>
    public void ForcePercent(float p)
    {
        oldPercent = currentPercent = p;

        oldScale.x = oldPercent;
        barScale.x = currentPercent;

        barScale.y = oldScale.y = 1f;

        bar.localScale = barScale;
        changeBar.localScale = oldScale;
    }
}

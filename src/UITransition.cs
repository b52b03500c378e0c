/*
 * Animates a UI element opening or closing over a set time after an optional delay, using unscaled
 * time. While opening, percent rises from 0 to 1. While closing, it falls from 1 to 0, for
 * subclasses to use in their update overrides. An open finishes by enabling targetScript. A close
 * deactivates the object and calls FinishedTransition on the UIObject passed to Close.
 */
using UnityEngine;

public class UITransition : MonoBehaviour
{
    public UIObject targetScript;
    public AnimationCurve closeCurve;
    public float closeTime;
    public float closeDelay;
    public AnimationCurve openCurve;
    public float openTime;
    public float openDelay;
    private float delayTimer;
    private float closeTimer;
    private float openTimer;
    protected float percent;
    protected RectTransform thisRect;
    protected virtual void Start()
    {
        thisRect = GetComponent<RectTransform>();
    }
    public bool IsClosed()
    {
        // Also true while an open transition runs, since only closeTimer is checked.
        return closeTimer <= 0;
    }
    void Update()
    {
        // A pending delay holds back both transitions.
        if (delayTimer > 0)
        {
            delayTimer -= Time.unscaledDeltaTime;
            return;
        }
        if (closeTimer > 0)
        {
            closeTimer -= Time.unscaledDeltaTime;
            updateCloseTransition();

            if (closeTimer <= 0)
            {
                closeFully();
            }
        }
        if (openTimer > 0)
        {
            openTimer -= Time.unscaledDeltaTime;
            updateOpenTransition();

            if (openTimer <= 0)
            {
                openFully();
            }
        }
    }
    protected virtual void init()
    {
    }
    public void Open()
    {
        init();
        Debug.Log("UITRANSITION Open: " + name);
        // Opening again while an open is running does not restart it. Either way, Open cancels any
        // close and activates the object.
        if (openTimer <= 0)
        {
            delayTimer = openDelay;
            openTimer = openTime;

            closeTimer = 0;
        }
        gameObject.SetActive(true);
    }
    protected virtual void updateOpenTransition()
    {
        // Example: openTime 0.5 with 0.2 left gives a percent of 0.6.
        percent = 1f - (openTimer / openTime);
    }
    private void openFully()
    {
        if (targetScript)
        {
            targetScript.enabled = true;
        }
    }
    public void Close(UIObject master = null)
    {
        init();
        Debug.Log("UITRANSITION Close: " + name);

        delayTimer = closeDelay;
        closeTimer = closeTime;

        openTimer = 0;

        // Replaces targetScript, so a later openFully enables the object passed here, or nothing
        // when Close is called with no argument.
        targetScript = master;
    }
    private void closeFully()
    {
        gameObject.SetActive(false);

        if (targetScript)
        {
            targetScript.FinishedTransition();
        }
    }
    protected virtual void updateCloseTransition()
    {
        percent = closeTimer / closeTime;
    }

}

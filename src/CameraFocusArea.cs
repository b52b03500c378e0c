/*
 * Trigger volume that eases a 0-1 tween up over transitionTime while a Player-tagged collider is
 * inside, and down after it leaves. Subclasses read the tween through tweenCurve. Update steps the
 * tween and then calls the overridable updateZoom hook. canUpdateZoom is raised while the player
 * is inside with a zoomMultiplier of at least 0.01 in size, and cleared when the tween reaches 0.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class CameraFocusArea : CameraFocusObject
{
    public AnimationCurve tweenCurve;
    public float transitionTime;
    public float zoomMultiplier;
    protected float tween;

    protected bool playerInside = false;
    protected bool canUpdateZoom = false;

    void Start()
    {
       Collider c = GetComponent<Collider>();
		if (c)
		{
			if (PlayerGlobal.instance != null)
			{
				// Uses the collider's axis-aligned bounds, not its exact shape. OnEnable runs
				// before Start, so its reset does not undo this snap to full strength.
				if (c.bounds.Contains(PlayerGlobal.instance.transform.position))
				{
					tween = 1;
					playerInside = true;
				}
			}
		}
        
    }

    protected float baseFov = 5;

    protected override void OnEnable()
    {
        tween = 0;
    }

    /// <summary>
    /// Resets the tween and the player flag, so re-enabling starts from outside with no influence.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        tween = 0;
        playerInside = false;
    }

    protected override void Update()
    {
        updateTween();
        updateZoom();
    }

    protected virtual void updateZoom()
    {
    }

    /// <summary>
    /// For example, transitionTime 0.5 at 60 fps adds about 0.033 per frame and reaches 1 in about
    /// 30 frames. Any overshoot is clamped.
    /// </summary>
    protected void updateTween()
    {
        if (playerInside)
        {
            if (zoomMultiplier >= 0.01f || zoomMultiplier <= -0.01f)
            {
                canUpdateZoom = true;
            }

            if (tween < 1)
            {
                tween += Time.deltaTime / transitionTime;

            }

            if (tween > 1)
            {

                tween = 1;
                return;
            }
        }
        else
        {

            if (tween > 0)
            {
                tween -= Time.deltaTime / transitionTime;

            }

            if (tween < 0)
            {
                if (canUpdateZoom)
                {
                    canUpdateZoom = false;
                }
                tween = 0;
            }
        }
    }

    private void OnTriggerStay(Collider col)
    {
        if (col.CompareTag("Player"))
        {
            // Raised again on every physics step while the player stays inside.
            playerInside = true;
        }
    }

    private void OnTriggerExit(Collider col)
    {
        if (col.CompareTag("Player"))
        {
            playerInside = false;
        }
    }
}

/*
 * Eases the camera's base field of view between a fixed 7 and zoomFov while the player stays
 * inside this box trigger. Presence is tracked as a short countdown: each physics step
 * OnTriggerStay tops enterCount back up to 2 and FixedUpdate takes one off, so the count only
 * reaches zero about two physics steps after the player leaves. Update then moves tween toward 1
 * or 0 and pushes the curve-shaped result to FovZoom every frame.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class CameraZoomArea : MonoBehaviour
{
    public AnimationCurve tweenCurve;
    public float transitionTime, zoomFov = 7f;
    const float baseFov = 7f;

    bool playerInside, initialized;
    float tween;
    int enterCount;

    void Init()
    {
        if(!initialized)
        {
            initialized = true;
            // A player already standing in the box on the first Update starts fully zoomed, with
            // no ease-in.
            if(GetComponent<BoxCollider>().bounds.Contains(PlayerGlobal.instance.transform.position))
            {
                playerInside = true;
                enterCount = 2;
                tween = 1f;
                FovZoom.instance.SetCurrentBaseZoom(Mathf.Lerp(baseFov, zoomFov, tweenCurve.Evaluate(tween)));
            }
        }
    }

    void OnEnable()
    {
        if(enterCount > 0)
        {
            // Reapplies the current zoom when the component is re-enabled while the player still
            // counts as inside.
            FovZoom.instance.SetCurrentBaseZoom(Mathf.Lerp(baseFov, zoomFov, tweenCurve.Evaluate(tween)));
        }
    }

    void FixedUpdate()
    {
        if(enterCount > 0)
        {
            enterCount--;
        }
    }

    // Update is called once per frame
    void Update()
    {
        Init();

        if(enterCount > 0)
        {
            if(tween < 1f)
            {
                // tween covers its 0 to 1 range in transitionTime seconds; with transitionTime 0.5
                // and 0.02 s frames it gains 0.04 per frame, so it takes 25 frames.
                tween += Time.deltaTime / transitionTime;
                if(tween >= 1f)
                {
                    tween = 1f;
                }
            }
            FovZoom.instance.SetCurrentBaseZoom(Mathf.Lerp(baseFov, zoomFov, tweenCurve.Evaluate(tween)));
        }
        else
        {
            if(tween > 0f)
            {
                tween -= Time.deltaTime / transitionTime;
                if(tween <= 0f)
                {
                    tween = 0f;
                }
                // Nothing is pushed once tween has settled at 0.
                FovZoom.instance.SetCurrentBaseZoom(Mathf.Lerp(baseFov, zoomFov, tweenCurve.Evaluate(tween)));
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if(other.GetComponent<PlayerGlobal>())
        {
            playerInside = true;
        }
    }

    void OnTriggerExit(Collider col)
    {
        if(col.GetComponent<PlayerGlobal>() != null)
        {
            playerInside = false;
        }
    }

    void OnTriggerStay(Collider other)
    {
        if(other.CompareTag("Player"))
        {
            // Capped at 2, so after the player leaves the count always drops to zero within two
            // decrements.
            enterCount++;
            if(enterCount > 2)
            {
                enterCount = 2;
            }
        }
    }
}

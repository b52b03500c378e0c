/*
 * Animates a UI panel between a source RectTransform and targetEndPos. Scale records the source
 * and opens the panel, and Update advances tween on unscaled time, so it still runs with timeScale
 * at 0. Position and size follow openCurve of tween. After Close, the tween runs back at twice the
 * speed and the panel is deactivated at zero.
 */
using UnityEngine;

public class MagnifierUi3D : MonoBehaviour {

    public RectTransform targetEndPos;
    private RectTransform thisTransform;
    private RectTransform startTransform;
    private Vector2 endSize;

    private float tween = 0f;
    public AnimationCurve openCurve;
    public float openTime;
    private bool open;

    private bool didInit;

    private void init()
    {
        // init runs once, from Start or ForceClosed. It captures the panel's designed size as the
        // open size and hides the panel until Scale is called.
        if (!didInit)
        {
            didInit = true;

            thisTransform = GetComponent<RectTransform>();
            endSize = thisTransform.sizeDelta;

            gameObject.SetActive(false);
            Debug.Log("Mag scale false start");
        }
    }

    private void Start ()
    {
        init();
    }

    void Update ()
    {
        if (open)
        {
            // tween rises slightly past 1, by five fixed steps (0.1 at the default 0.02 step), so
            // at rest the curve is evaluated a little beyond 1.
            if (tween < (1f + Time.fixedDeltaTime * 5f))
                tween += Time.unscaledDeltaTime / openTime;
            else
                tween = (1f + Time.fixedDeltaTime * 5f);
        } else
        {
            if (tween > 0f)
                tween -= Time.unscaledDeltaTime / (openTime * 0.5f);

            if (tween <= 0f)
                gameObject.SetActive(false);
        }

        thisTransform.position = Vector3.Lerp(startTransform.position, targetEndPos.position, openCurve.Evaluate(tween));
        thisTransform.sizeDelta = Vector2.Lerp(startTransform.sizeDelta, endSize, openCurve.Evaluate(tween));
    }

    public Vector3 GetCalcPos()
    {
        return Vector3.Lerp(startTransform.position, targetEndPos.position, openCurve.Evaluate(tween));
    }

    public void Scale(RectTransform rt)
    {
        Debug.Log("MAG SCALE START: " + rt.gameObject.name);
        open = true;
        gameObject.SetActive(true);

        startTransform = rt;
        tween = 0f;

        if (thisTransform != null && startTransform != null)
        {
            thisTransform.position = Vector3.Lerp(startTransform.position, targetEndPos.position, openCurve.Evaluate(tween));
            thisTransform.sizeDelta = Vector2.Lerp(startTransform.sizeDelta, endSize, openCurve.Evaluate(tween));
        }
    }

    public void Close()
    {
        open = false;
    }

    public void ForceClosed()
    {
        init();

        open = false;
        tween = 0f;
        gameObject.SetActive(false);

        if (thisTransform != null && startTransform != null)
        {
            thisTransform.position = startTransform.position;
            thisTransform.sizeDelta = startTransform.sizeDelta;
        }
    }

    public bool IsOpen()
    {
        // A panel still closing counts as open until tween reaches zero.
        return (tween > 0f && gameObject.activeSelf);
    }

    public float GetTween()
    {
        return tween;
    }

    public float GetCurveTween()
    {
        return openCurve.Evaluate(tween);
    }
}

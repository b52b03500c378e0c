/*
 * Places this object at the world point found by reading the target's position as screen
 * coordinates through cam, plus posOffset, and copies the target's local rotation. It also sizes
 * an optional blackout behind this object in proportion to its x scale.
 */
using UnityEngine;

public class Copy2DPos : MonoBehaviour {

    public Transform target;
    public Camera cam;
    public Vector3 eulerOffset;
    public Vector3 posOffset;

    public Transform blackout;
    private SpriteRenderer blackoutSprite;

    private Vector3 eAngles;

	// Use this for initialization
	void Start () {
        if (blackout)
            blackoutSprite = blackout.GetComponentInChildren<SpriteRenderer>();
	}
	
	// Update is called once per frame
	void Update () {
        if (target)
        {
            // target.position is read as a screen-space point, so its z sets the distance from the
            // camera.
            transform.position = cam.ScreenToWorldPoint(target.position) + posOffset;
            transform.localRotation = target.localRotation;
            UpdateBlackout();
        }
	}

    public void SetTarget(Transform t)
    {
        target = t;

        if (target)
        {
            transform.position = cam.ScreenToWorldPoint(target.position) + posOffset;
            transform.localRotation = target.localRotation;
            UpdateBlackout();
        }
    }

    public void DoClose()
    {
        gameObject.SetActive(false);

        if (blackout)
            blackout.gameObject.SetActive(false);
    }

    public void UpdateBlackout()
    {
        if (blackout)
        {
            // The blackout is shown only at an x scale of 1.1 or more. Example: at scale 2 it sits
            // 4 units forward and is scaled to 4.3.
            if (transform.localScale.x < 1.1f)
                blackout.gameObject.SetActive(false);
            else
                blackout.gameObject.SetActive(true);

            blackout.localPosition = transform.localPosition + Vector3.forward * transform.localScale.x * 2f;
            blackout.localScale = Vector3.one * transform.localScale.x * 2.15f;
        }
    }
}

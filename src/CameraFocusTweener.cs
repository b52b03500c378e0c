/*
 * Animates a sibling CameraFocusObject's strength after ChangeStrength. Over t seconds (3 by
 * default), it lerps from the current strength to the requested one, passes the result through
 * curve, and reports the 0 to 1 progress to SetMainFocusStrength.
 */
using UnityEngine;

public class CameraFocusTweener : MonoBehaviour
{

    /// <summary>
    /// timer starts at 1, so Update does nothing until ChangeStrength resets it to 0.
    /// </summary>
    private float timer = 1;
    public AnimationCurve curve;
    private CameraFocusObject focusObject;
    float newStrength;
    float oldStrength;
    float maxTime;

	// Use this for initialization
	void Start ()
    {
        focusObject = GetComponent<CameraFocusObject>();
	}
	
	// Update is called once per frame
	void Update ()
    {
        if(focusObject && timer < 1)
        {
            timer += Time.deltaTime / maxTime;
            focusObject.strength = curve.Evaluate(Mathf.Lerp(oldStrength, newStrength, timer));
            CameraMovementControl.instance.SetMainFocusStrength(timer);
        }
	}

    public void ChangeStrength(float str, float t)
    {
        maxTime = t;
        timer = 0;
        newStrength = str;
        // The start value is the strength as it is now, and each frame writes curve(lerp(old, new,
        // timer)).
        oldStrength = focusObject.strength;
    }

    public void ChangeStrength(float str)
    {
        ChangeStrength(str, 3);
}
}

/*
 * Moves a UI element back and forth to the left of its start position in a repeating loop. It uses
 * unscaled time, so it keeps moving while the game is paused.
 */
using UnityEngine;

public class UIArrow : MonoBehaviour
{
    Vector3 startPos;
    RectTransform rTrans;
    public float distance = 5;
    public AnimationCurve curve;
    float speed = 0.8f;
    float tween;

    // Use this for initialization
    void Start()
    {
        rTrans = GetComponent<RectTransform>();
        startPos = rTrans.localPosition;
    }
    
    void Update()
    {
        tween += (Time.unscaledDeltaTime * speed);
        if (tween > 1) {
            // Keeps tween in 0..1 so the curve repeats. At speed 0.8 one cycle takes 1.25 seconds.
            tween -= 1;
        }
        rTrans.localPosition = startPos + (Vector3.left * distance * curve.Evaluate(tween));
    }
}

/*
 * Scales one key icon in and out. While shown, tween rises over showTime and the scale follows
 * curve; when hidden, it falls back to zero in 0.15 seconds, scaled by fadeCurve. Icons start at
 * zero scale.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIKeyIcon : MonoBehaviour {
    public AnimationCurve curve;
    public AnimationCurve fadeCurve;

    public float showTime = 1.0f;
    float tween;
    bool showing;

    Vector3 scale;

    Image image;

    void Start() {
        image = GetComponentInChildren<Image>();

        showing = false;
        scale.x = scale.y = scale.z = 0;
        image.transform.localScale = scale;
    }

    public void Show(bool value) {
        showing = value;
    }

    void Update() {
        if (showing) {
            if (tween < 1) {
                tween += Time.deltaTime / showTime;
                if (tween > 1) {
                    tween = 1;
                }

                scale.x = scale.y = scale.z = curve.Evaluate(tween);
                image.transform.localScale = scale;
            }
        } else if(tween > 0) {
            tween -= Time.deltaTime / 0.15f;
            if (tween < 0) {
                tween = 0;
            }

            scale.x = scale.y = scale.z = fadeCurve.Evaluate(tween);
            image.transform.localScale = scale;
        }
    }
}

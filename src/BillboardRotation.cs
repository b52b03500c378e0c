/*
 * Each LateUpdate turns this object's forward axis towards the player camera, keeping world up.
 * When scaleSpeed is positive, it also pulses the scale along a sine wave based on the scale
 * captured in Start.
 */
using UnityEngine;

public class BillboardRotation : MonoBehaviour {

    // Use this for initialization
    void Start()
    {
        baseScale = transform.localScale;
    }

    Vector3 baseScale;
    float scale;
    public float scaleWobble;
    public float scaleSpeed;

    // Update is called once per frame
    void LateUpdate() {
        if (PlayerGlobal.GetCamera()) { 
            transform.LookAt(PlayerGlobal.GetCamera().transform.position, Vector3.up);
        }

        if (scaleSpeed > 0)
        {
            scale += Time.deltaTime * scaleSpeed;
            // For example, scaleWobble 0.2 moves the scale between 1.0x and 1.2x, one cycle every
            // 2π/scaleSpeed seconds.
            float v = 0.5f + (Mathf.Sin(scale) * 0.5f);

            transform.localScale = baseScale * (1 + (v * scaleWobble));
        }
    }
}

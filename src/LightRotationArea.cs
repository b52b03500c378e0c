/*
 * Moves a light's rotation and colour, and the scene's ambient colour, toward target values by the
 * player's height while the player is inside this trigger. Start records the original values.
 * Update moves a 0..1 strength toward the height fraction while inside and lowers it after exit.
 * updateLight always blends from the recorded values, so they act as the fixed starting point.
 */
using UnityEngine;

public class LightRotationArea : MonoBehaviour
{
    public Transform sourcePoint;
    public float lowHeight;
    public float maxHeight;
    /// <summary>
    /// Blend weight from the recorded values toward the target values. It is kept at or below 1 and
    /// reaches 0 after the player leaves.
    /// </summary>
    float useStrength;
    bool inside = false;

    public Color targetAmbience;
    public Light sourceLight;
    public Light targetLight;
    Color sourceAmbience;
    // Start is called before the first frame update
    void Start()
    {
        // These are read only once, so later changes made elsewhere to the light or to the ambient
        // colour are not blended from.
        sourceRotation = sourceLight.transform.rotation;
        sourcePos = sourcePoint.position;
        sourceAmbience = RenderSettings.ambientLight;
        sourceColor = sourceLight.color;
    }
    Quaternion sourceRotation;
    Vector3 sourcePos;
    float sourceIntensity;
    Color sourceColor;
    // Update is called once per frame
    void Update()
    {
        if (inside)
        {
            // Fraction of the way from lowHeight to maxHeight in world y. For example, with
            // lowHeight 10, maxHeight 30 and the player at y 20, t is 0.5.
            float t = (PlayerGlobal.instance.transform.position.y - lowHeight) / (maxHeight - lowHeight);
            // Eases toward t at a rate tied to frame time, so a height change is followed over a
            // few seconds.
            useStrength = Mathf.Lerp(useStrength, t, Time.deltaTime * 0.4f);
            if (useStrength > 1)
            {
                useStrength = 1;
            }
        }
        else
        {
            if (useStrength > 0)
            {
                // Falls at a steady 0.4 per second once outside, so a full strength of 1 takes 2.5
                // seconds to fade out.
                useStrength -= Time.deltaTime * 0.4f;
            }
            else
            {
                useStrength = 0;
            }
        }
        updateLight();
    }

    void updateLight()
    {
        sourceLight.transform.rotation = Quaternion.Lerp(sourceRotation, targetLight.transform.rotation, useStrength);
        sourceLight.color = Color.Lerp(sourceColor, targetLight.color, useStrength);
        // A target ambience with alpha 0 leaves RenderSettings.ambientLight untouched.
        if (targetAmbience.a > 0)
        {
            RenderSettings.ambientLight = Color.Lerp(sourceAmbience, targetAmbience, useStrength);
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(0f, 0f, 0.5f, 0.25f);
        Vector3 p = transform.position;
        // Height is zeroed so the two planes sit at world heights lowHeight and maxHeight, the
        // same scale Update compares the player's y against.
        p.y = 0;
        Gizmos.DrawCube(p + Vector3.up * lowHeight, new Vector3(500, 0.1f, 500));
        Gizmos.DrawCube(p + Vector3.up * maxHeight, new Vector3(500, 0.1f, 500));
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            inside = true;
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            inside = false;
        }
    }
}

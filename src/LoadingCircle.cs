/*
 * Drives a shader-based progress circle through one static instance. SetPercent caps the value at
 * 1, writes it to the material's "_Percent" property and shows the text object only while the
 * value is above zero. Whenever no SetPercent call arrives, Update drains the value back toward
 * zero at five units per second.
 */
using UnityEngine;
public class LoadingCircle : MonoBehaviour
{
    // Static singleton instance
    private static LoadingCircle instance;
    // Private variables
    private MeshRenderer meshRenderer;
    /// <summary>
    /// Set by SetPercent and cleared at the end of every Update, so the value holds only while
    /// callers keep calling SetPercent each frame.
    /// </summary>
    private bool updatedThisFrame;
    private float percent;
    public GameObject textObject;
    void Awake()
    {
        meshRenderer = GetComponent<MeshRenderer>();
        instance = this;
        SetPercent(0);
    }
    void OnDestroy()
    {
        // Clears the instance when the LoadingCircle gets destroyed.
        if (instance == this)
        {
            instance = null;
        }
    }
    void Update()
    {
        // Let the loading percent fall back, but only if it hasn't been updated this frame.
        if (!updatedThisFrame)
        {
            if (percent > 0)
            {
                // At five units per second, a full circle at 1 drains to zero in about 0.2
                // seconds.
                percent -= Time.deltaTime * 5;
                if (percent <= 0)
                {
                    textObject.SetActive(false);
                }
            }
            instance.meshRenderer.material.SetFloat("_Percent", percent);
        }
        updatedThisFrame = false;
    }
    public static void SetPercent(float p)
    {
        if (instance && instance.meshRenderer)
        {
            // Keeps the percent from going over 1.
            if (p > 1)
            {
                p = 1;
            }
            if (p > 0)
            {
                instance.textObject.SetActive(true);
            }
            else
            {
                instance.textObject.SetActive(false);
            }
            instance.updatedThisFrame = true;
            instance.percent = p;
            instance.meshRenderer.material.SetFloat("_Percent", p);
        }
    }
}

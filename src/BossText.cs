/*
 * Shows a text object and keeps jittering its screen position around its starting point,
 * optionally shaking the screen every frame as well. The first Update activates the text, plays
 * the configured sound event once and re-reads the base position. After that, updateText runs
 * every frame.
 */
using UnityEngine;
using TMPro;

public class BossText : MonoBehaviour
{
    public string wwiseEvent = "BossText";
    public float shakeIntensity;
    public float textShakeIntensity;
    public GameObject textObj;
    private float timer;
    private bool active;
    private Vector3 basePosition;
    bool restarted = false;
    private float blackWaitTimer = 1;
    private bool fullyRestarted = false;

    private void Start()
    {
        basePosition = textObj.transform.position;
        updateText();
    }

    void Update()
    {
        if (!active)
        {
            active = true;
            textObj.SetActive(true);

            // An empty event name skips the sound.
            if (wwiseEvent != "")
                SoundEngine.Event(wwiseEvent, gameObject);

            basePosition = textObj.transform.position;
        }

        if (active)
        {
            updateText();
        }
    }

    void updateText()
    {
        if (shakeIntensity > 0)
        {
            ScreenShake.Shake(shakeIntensity, 16, shakeIntensity);
        }

        // The jitter is applied in normalized screen units, so it is at most 0.1% of the screen
        // size times textShakeIntensity; on a 1920-wide screen with intensity 10, that is up to
        // about 19 pixels sideways.
        var basePos = basePosition;
        basePos.x /= Screen.width;
        basePos.y /= Screen.height;
        basePos.x += UnityEngine.Random.Range(-0.001f, 0.001f) * textShakeIntensity;
        basePos.y += UnityEngine.Random.Range(-0.001f, 0.001f) * textShakeIntensity;
        basePos.x *= Screen.width;
        basePos.y *= Screen.height;
        textObj.transform.position = basePos;
    }
}

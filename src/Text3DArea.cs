/*
 * Fades all child TextMesh Pro texts in from fully transparent white once the player first enters
 * this trigger. The fade advances through the tween curve and freezes while player input is
 * paused; nothing fades it back out.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Text3DArea : MonoBehaviour
{
    public float timeToShow;
    public AnimationCurve tween;
    /// <summary>
    /// Update does nothing for the first 0.1 seconds.
    /// </summary>
    float delay = 0.1f;

    TMP_Text[] text;
    bool active = false;

    float timer;

    Color color;

    private void Start()
    {
        text = GetComponentsInChildren<TMP_Text>();
        color = new Color(1f, 1f, 1f, 0f);
        for (int i = 0; i < text.Length; i++)
        {
            text[i].color = color;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            showText();
        }
    }

    void showText()
    {
        if (!active)
        {
            active = true;
        }
    }

    void Update()
    {
        if (delay > 0f)
        {
            delay -= Time.deltaTime;
            return;
        }
        if (PlayerGlobal.instance != null)
        {
            if (!active || PlayerGlobal.instance.InputPaused())
            {
            }
            else
            {

                // timer reaches 1 after timeToShow seconds of unpaused time, for example 0.5 per
                // second when timeToShow is 2; it keeps growing past 1 and goes to the curve
                // unclamped.
                timer += Time.deltaTime / timeToShow;
                float alpha = tween.Evaluate(timer);

                color.a = alpha;
                for (int i = 0; i < text.Length; i++)
                {
                    text[i].color = color;
                }
            }
        }
    }
}

/*
 * Fades child TextMesh Pro texts in after Trigger and out after End, with linear progress taking
 * two seconds either way. Progress only rises while active and input is not paused, so a pause
 * fades the text back out.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Text3DAreaTriggered : MonoBehaviour
{
    public AnimationCurve tween;

    TMP_Text[] text;
    bool active = false;

    float timer;
    float alpha;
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

    public void Trigger()
    {
        // Activates the object first so its Update runs even if it was disabled.
        gameObject.SetActive(true);
        showText();
    }

    void showText()
    {
        if (!active)
        {
            active = true;
        }
    }

    public void End()
    {
        active = false;
    }

    void Update()
    {
        if (active && !PlayerGlobal.instance.InputPaused())
        {
            if (alpha < 1f)
                alpha += Time.deltaTime / 2f;
            if (alpha > 1f) alpha = 1f;
        }
        else
        {
            if (alpha > 0f)
                alpha -= Time.deltaTime / 2f;
            if (alpha < 0f) alpha = 0f;
        }


        // The curve maps the linear 0 to 1 progress to the displayed alpha.
        float tweenValue = tween.Evaluate(alpha);

        color.a = tweenValue;
        for (int i = 0; i < text.Length; i++)
        {
            text[i].color = color;
        }
    }
}

/*
 * A selection slot that grows and shifts toward its highlight colours over tweenTime while
 * highlighted, and returns to base size and colour when not. Size and colour are only written
 * while the tween is moving. Once upgraded, it switches to the alternate icon and the upgraded
 * icon highlight colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class DpadSelectionIcon : MonoBehaviour
{
    /// <summary>
    /// A fixed resting size, not set in the inspector.
    /// </summary>
    Vector2 baseSize = new Vector2(126, 126);
    [Space]
    public Vector2 maxSize;

    public AnimationCurve curve;

    public float tweenTime;

    public Image icon;
    public Image iconUpgraded;
    public Image dot;
    public Image border;

    public Color baseColor;
    public Color highlightColor;
    public Color upgradedHighlightColor;
    bool isUpgraded;

    RectTransform rTrans;
    RectTransform iconTransform;

    public string weaponId;

    bool highlighted;

    float tween;

    void Start()
    {
        rTrans = GetComponent<RectTransform>();
        iconTransform = icon.GetComponent<RectTransform>();

        border.color = baseColor;
    }

    void Update()
    {
        float t;
        if(highlighted)
        {
            if(tween < 1f)
            {
                // For example, with a tweenTime of 0.2 the slot reaches maxSize 0.2 s after being
                // highlighted.
                tween += Time.deltaTime/tweenTime;
                if(tween > 1f)
                tween = 1f;

                t = curve.Evaluate(tween);
                rTrans.sizeDelta = Vector2.Lerp(baseSize, maxSize, t);
                icon.color = Color.Lerp(baseColor, (isUpgraded) ? upgradedHighlightColor : highlightColor, t);
                border.color = Color.Lerp(baseColor, highlightColor, t);
                if(iconUpgraded)
                iconUpgraded.color = icon.color;
            }
        }else{
            if(tween > 0f)
            {
                tween -= Time.deltaTime/tweenTime;
                if(tween < 0f)
                    tween = 0f;

                // As tween falls from 1 to 0, this plays the curve forward, so shrinking follows
                // the same curve in time order as growing.
                t = curve.Evaluate(1f - tween);
                rTrans.sizeDelta = Vector2.Lerp(maxSize, baseSize, t);
                icon.color = Color.Lerp((isUpgraded) ? upgradedHighlightColor : highlightColor, baseColor, t);
                border.color = Color.Lerp(highlightColor, baseColor, t);

                if(iconUpgraded)
                iconUpgraded.color = icon.color;
            }
        }
    }

    void updateMaterial()
    {
    }

    public void SetHighlighted(bool value)
    {
        highlighted = value;

        // The dot changes at once, while size and colour animate.
        dot.enabled = value;
    }

    public void ForceOff()
    {
        tween = 0f;

        // Fetched here because this can run before Start. The border colour is not reset.
        rTrans = GetComponent<RectTransform>();
        rTrans.sizeDelta = Vector2.Lerp(maxSize, baseSize, 1f);
        icon.color = Color.Lerp((isUpgraded) ? upgradedHighlightColor : highlightColor, baseColor, 1f);

        if(iconUpgraded)
        iconUpgraded.color = icon.color;
    }

    public void SetUnlocked(bool value)
    {
        icon.enabled = value;
    }

    public void SetUpgraded()
    {
        if(!isUpgraded)
        {
            Debug.Log("Set Upgraded: " + this.name);
            // Resetting the tween replays the grow animation with the upgraded colour if the slot
            // is highlighted. If it isn't, nothing visible changes until it is.
            tween = 0f;
            isUpgraded = true;
            
            if(iconUpgraded)
            {
                iconUpgraded.enabled = true;
                icon.enabled = false;
            }
        }
    }
}

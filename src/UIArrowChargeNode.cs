/*
 * Animates one charge pip. Its icon scale and brightness tween from prevCharge to currentCharge
 * along the curve over tweenTime. A highlight swaps to the highlighted icon and tweens its
 * vertical offsets using the same tween.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIArrowChargeNode : MonoBehaviour
{
    float currentCharge;

    public Image icon;
    public Image highlightedIcon;

	public Color color;

    float prevCharge;
    float tween;
    float tweenTime = 0.1f;

    bool fromHalf;

    RectTransform iconRt;
    bool isHalf;

    float colorModifier = 1f;

    public AnimationCurve curve;

    void Start()
    {
        iconRt = icon.GetComponent<RectTransform>();
    }

	void Update()
	{
        if(tween < 1f)
        tween += Time.deltaTime/tweenTime;

        float charge = 0;
        
        // LerpUnclamped lets the curve overshoot, but the result is clamped at 0 so the scale
        // never goes negative.
        charge = Mathf.LerpUnclamped(prevCharge, currentCharge, curve.Evaluate(tween));
        if(charge < 0)
            charge = 0;

        icon.transform.localScale = Vector3.one * charge;
        highlightedIcon.transform.localScale = Vector3.one * charge;

        // Brightness runs from 70% when empty to 100% when full. For example, a charge of 0.5
        // gives 85%.
        icon.color = color * (0.7f + 0.3f * charge) * colorModifier;
        highlightedIcon.color = color * (0.7f + 0.3f * charge) * colorModifier;

        lerpScaler();
    }

    public void SetHalfCharge()
    {
        // The guard keeps repeated calls from restarting the animation.
        if(!isHalf)
        {
            isHalf = true;
            tween = 0f;
            prevCharge = currentCharge;
            currentCharge = 0.5f;
        }
    }

    public void SetFullCharge()
    {
        // Already-full nodes are skipped, so repeated checkCharges passes don't restart their
        // tween.
        if(currentCharge < 1f)
        {
            isHalf = false;
            tween = 0f;
            prevCharge = currentCharge;
            currentCharge = 1f;
        }
    }

    public void UseCharge()
    {
        isHalf = false;
        fromHalf = false;
        prevCharge = currentCharge;
        tween = 0f;
        currentCharge = 0f;
    }

    public float GetCharge()
    {
        return currentCharge;
    }

    public void SetHighlighted(bool value)
    {
        // May run before Start, because the bar sets highlights in the same call that creates the
        // node.
        if(iconRt == null)
            iconRt = icon.GetComponent<RectTransform>();

        botPrev = bot;
        topPrev = top;

        if(value)
        {
            highlightedIcon.gameObject.SetActive(true);
            icon.gameObject.SetActive(false);
            // Moves offsetMin.y to -10 and offsetMax.y to 10. The offsets reuse the charge tween,
            // so they snap straight to the new values unless a charge change restarted that tween.
            top = -10f;
            bot = 10f;
            colorModifier = 1f;
        }else{
            highlightedIcon.gameObject.SetActive(false);
            icon.gameObject.SetActive(true);
            top = bot = 0f;
            colorModifier = 1f;
        }
    }

    Vector2 tMin, tMax;
    float top, bot, topPrev, botPrev;

    /// <summary>
    /// Copies the current x offsets back unchanged, so only the vertical offsets animate.
    /// </summary>
    void lerpScaler()
    {
        tMin.x = iconRt.offsetMin.x;
        tMax.x = iconRt.offsetMax.x;

        tMin.y = Mathf.LerpUnclamped(topPrev, top, curve.Evaluate(tween));
        tMax.y = Mathf.LerpUnclamped(botPrev, bot, curve.Evaluate(tween));

        iconRt.offsetMin = tMin;
        iconRt.offsetMax = tMax;
    }
}

/*
 * Menu button built on UIObject that shows or hides a highlighter object and recolours its child
 * text between the shared highlight and non-highlight colours. Awake puts every button in the
 * de-highlighted state before Start runs. For that reason Highlight and DeHighlight look up the
 * child text themselves when Start has not cached it yet. Clicked and DisengageLock do nothing
 * here and are overridden by subclasses.
 */
using UnityEngine;
using TMPro;

public class UIButton : UIObject
{
    public GameObject highlighter;
    TMP_Text buttonText;
    public bool canClickAction = true, ignoreHighlight, useBoxWidth;
    public string highlightSound = "MenuNavigation";
    protected bool canFlash = true;
    public bool playSound = true;

    protected override void Start()
    {
        base.Start();
        buttonText = GetComponentInChildren<TMP_Text>();
    }

    protected virtual void Awake()
    {
        DeHighlight();
        DisengageLock();
    }

    public void SetCanFlash(bool value)
    {
        canFlash = value;
    }

    private void OnEnable()
    {
        SetCanFlash(true);
    }

    public virtual void Highlight()
    {
        // The sound plays only when the highlighter was inactive, so calling Highlight on a button
        // that is already highlighted stays silent; an empty sound name skips the sound.
        if (!highlighter.activeSelf && playSound && highlightSound != "")
		{
            SoundEngine.Event(highlightSound, gameObject);
        }

        highlighter.SetActive(true);
        Debug.Log("highlight: " + base.name);

        if (buttonText == null)
		{
            buttonText = GetComponentInChildren<TMP_Text>();
        }
        if (buttonText && !ignoreHighlight)
		{
            buttonText.color = highlightColor;
        }
    }

    public virtual void DeHighlight()
    {
        highlighter.SetActive(false);
        Debug.Log("de-highlight: " + base.name);
        if (buttonText == null)
        {
            buttonText = GetComponentInChildren<TMP_Text>();
        }
        if (buttonText && !ignoreHighlight)
        {
            buttonText.color = nonHighlightColor;
        }
    }

    public virtual void DisengageLock() { }

    public virtual void Clicked() { }

    public override float GetWidth()
    {
        RectTransform wrec;
        // The width comes from the button's own rect when useBoxWidth is set or no child text was
        // found, and otherwise from the text's rect.
        if (useBoxWidth || buttonText == null)
        {
            wrec = GetComponent<RectTransform>();
        }
		else
		{
            wrec = buttonText.GetComponent<RectTransform>();
        }

        return wrec.rect.width;
    }
}

/*
 * Shows one key binding row in the keybind submenu and starts rebinding it when activated. Clicks
 * go to the parent submenu, which calls StartRebinding. That asks Buttons to listen for a new
 * input and swaps the label for the press-key text. FixedUpdate watches for Buttons to stop
 * listening and then has the parent refresh, which calls Refresh here to redraw the bound name. A
 * row with toggleOption set is a stick-swap switch instead: it flips the stored SwapSticks
 * preference rather than rebinding.
 */
using InControl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIItemKeybind : UIButton
{
    public string bindId;
    public BindingSourceType bindingType;
    public UIMenu_KeybindSubMenu parent;
    BindingSource actualBind;
    public TMP_Text text;
    public TMP_Text pressKeyText;
    bool didInit;
    bool listening;
    public bool useIcons;
    public Image toggleOption;
    /// <summary>
    /// Runs once, from the first updateText. The toggle image starts hidden until Refresh reads the
    /// stored preference.
    /// </summary>
    private void init()
    {
        if (!didInit) {
            didInit = true;

            if (toggleOption != null)
            {
                toggleOption.enabled = false;
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        updateText();
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        // Only the row that started the rebind has listening set, so only that row asks the parent
        // to refresh, whether the bind finished or was cancelled.
        if (listening && !Buttons.IsListeningForBind())
        {
            //Done, relisten
            parent.Refresh();
        }
    }

    private void updateText()
    {
        init();

        // Toggle rows and rows with no binding type leave their label text untouched. A "-" marks
        // a missing binding.
        if (bindingType != BindingSourceType.None && toggleOption == null)
        {
            actualBind = Buttons.GetKey(bindId, bindingType);

            if (actualBind != null && text != null)
            {
                if (useIcons)
                {
                    text.spriteAsset = ControllerIcons.GetSpriteAsset();
                    text.text = ControllerIcons.getSpriteFromButtonName(actualBind.Name);
                }
                else
                {
                    text.text = actualBind.Name;
                }
            } else if (text != null)
            {
                text.text = "-";
            }
        }

        // Undoes the swap made by StartRebinding, hiding the press-key text and showing the label
        // again.
        if (pressKeyText){
            pressKeyText.gameObject.SetActive(false);
        }
        if (text)
        {
            text.gameObject.SetActive(true);
        }
    }
    public void Refresh() {
        listening = false;
        updateText();

        // Without a stored SwapSticks key, the toggle image keeps whatever state it already has.
        if (toggleOption && PlayerPrefs.HasKey("SwapSticks"))
        {
            if (PlayerPrefs.GetInt("SwapSticks") == 1)
            {
                toggleOption.enabled = true;
            }
            else
            {
                toggleOption.enabled = false;
            }
        }
    }
    protected override void onClickEvent()
    {
        //Do nothing we are a text element
    }

    /// <summary>
    /// For a toggle row, this flips the image, stores 1 or 0 under SwapSticks, applies the swap
    /// through Buttons and returns without rebinding.
    /// </summary>
    public void StartRebinding() {
        if (toggleOption != null) {
            toggleOption.enabled = !toggleOption.enabled;
            if (toggleOption.enabled)
            {
                SoundEngine.Event("MenuConfirm", gameObject);

                PlayerPrefs.SetInt("SwapSticks", 1);
            }
            else
            {
                SoundEngine.Event("SubMenuClose", gameObject);

                PlayerPrefs.SetInt("SwapSticks", 0);
            }
            Buttons.instance.SwapSticks(toggleOption.enabled, true);
            return;
        }
        
        // Ignored while any rebind is pending, so two rows never listen at the same time.
        if (!Buttons.IsListeningForBind())
        {
            listening = true;
            Debug.Log("ATTEMPT REBIND");
            Buttons.instance.ListenForRebind(bindId, actualBind, bindingType);

            if (pressKeyText) {
                pressKeyText.gameObject.SetActive(true);
            }
            if (text)
            {
                text.gameObject.SetActive(false);
            }

            // Switches the submenu's context text to the active-bind one. The submenu's Refresh or
            // Escape handling switches it back.
            parent.SetContext("ui_ctx_curr_bind");
        }
    }

    public override void Clicked()
    {
        if (parent)
        {
            parent.GotClicked(this);
        }
    }

    /// <summary>
    /// Joins the dialogue lines for the id with no separator, then passes the result through
    /// UpdateText for controller icon parsing.
    /// </summary>
    void setText(string newTextId)
    {
        if (DialogueManager.instance == null)
        {
            //No dialogue manager, something got wrong
            return;
        }
        Debug.Log("Get Text Button: ");
        text.text = "";

        string[] lines = DialogueManager.GetLines(newTextId);

        if (lines != null)
        {
            for (int i = 0; i < lines.Length; i++)
            {
                text.text += lines[i];
            }
            UpdateText(text.text);
        }
        else
        {
            Debug.LogError("Text missing: " + newTextId);
        }
    }

    /// <summary>
    /// Sets the icon sprite asset before the text so that sprite tags produced by ParseString can
    /// resolve.
    /// </summary>
    public void UpdateText(string str)
    {
        if (text)
        {
            text.spriteAsset = ControllerIcons.GetSpriteAsset();
            text.text = ControllerIcons.ParseString(str);
        }
    }
}

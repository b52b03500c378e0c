/*
 * Shows a prompt string with controller glyphs. The text is parsed through ControllerIcons with
 * the matching sprite asset. After rendering, it only watches for a change in input device style
 * or class and renders again when one happens. The font is also updated whenever the dialogue
 * language changes.
 */
using UnityEngine;
using TMPro;

public class ContextSensitiveMenu : MonoBehaviour
{
    TMP_Text text;

    InControl.InputDeviceStyle deviceType;
    InControl.InputDeviceClass deviceClass;

    /// <summary>
    /// Set after a successful render. Until then, Update retries every frame.
    /// </summary>
    bool done;

    string contentString;

    DialogueManager.Language currentLanguage;

    void Start()
    {
        text = GetComponentInChildren<TMP_Text>();

        text.isRightToLeftText = false;
    }

    protected void checkLanguage()
    {
        DialogueManager.Language lang = DialogueManager.GetCurrentLanguage();
        if(lang != currentLanguage)
        {
            if(text)
                text.font = DialogueManager.GetCurrentFont();
            Debug.Log("MFText update lang");

            currentLanguage = lang;
        }
    }

    void Update()
    {
        if(!done)
        {
            if(contentString != "")
            {
                updateText();
            }
        }else{
            waitForChange();
        }
    }

    public void Refresh()
    {
        updateText();
    }

    void waitForChange()
    {
        if(deviceType != Buttons.GetDeviceType() || !classStayedTheSame())
        {
            done = false;
        }
    }

    public void UpdateText(string str)
    {
        contentString = str;
        updateText();
    }

    bool classStayedTheSame()
    {
        InControl.InputDeviceClass device = Buttons.GetDeviceClass();
        // Controller and Remote count as the same class, so switching between them does not
        // re-render.
        if(device == InControl.InputDeviceClass.Controller || device == InControl.InputDeviceClass.Remote)
        {
            return deviceClass == InControl.InputDeviceClass.Controller || deviceClass == InControl.InputDeviceClass.Remote;
        }
        return deviceClass == device;
    }

    void updateText()
    {
        // Waits until Buttons has initialised. Until then done stays false and Update keeps
        // retrying.
        if(text && Buttons.instance && Buttons.instance.IsInitialised() && contentString != "")
        {
            checkLanguage();
            deviceClass = Buttons.GetDeviceClass();
            deviceType = Buttons.GetDeviceType();
            done = true;

            text.spriteAsset = ControllerIcons.GetSpriteAsset();
            text.text = ControllerIcons.ParseString(contentString);

            Debug.Log("MFText update");
        }
    }
}

/*
 * Shows a TMP_Text whose button tokens are turned into icons for the current device, and redraws
 * it when the device changes. Update keeps calling UpdateText until Buttons reports it is
 * initialised. That call sets done and records the device style and class. After that,
 * waitForChange clears done on any change, so the next frame parses the text again. A non-empty
 * textId is itself the source string; otherwise the component's current text is used.
 */
using UnityEngine;
using InControl;
using TMPro;

public class GameText : MonoBehaviour
{
    public string textId;
    TMP_Text text;


    InputDeviceStyle deviceType;
    InputDeviceClass deviceClass;

    bool done;

	// Use this for initialization
	void Start ()
    {
        text = GetComponentInChildren<TMP_Text>();

        text.isRightToLeftText = false;

        if (text && textId == "")
        {
            UpdateText(text.text);
        }
    }

    // Update is called once per frame
    void Update ()
    {
        if (!done)
        {
            if (textId != "")
            {
                UpdateText(textId);
            }
            else
            {
                UpdateText(text.text);
            }
        }
        else
        {
            waitForChange();
        }
	}

    public void Refresh()
    {
        if(textId != "")
        {
            UpdateText(textId);
        }
    }
    private void waitForChange()
    {
        if (deviceType != Buttons.GetDeviceType() || !classStayedTheSame())
        {
            done = false;
        }
    }

    bool classStayedTheSame()
    {
        InputDeviceClass curDeviceClass = Buttons.GetDeviceClass();
        // Controller and Remote count as one class, so switching between them causes no redraw.
        // Any other class must match exactly.
        if (curDeviceClass == InputDeviceClass.Controller || curDeviceClass == InputDeviceClass.Remote)
            return deviceClass == InputDeviceClass.Controller || deviceClass == InputDeviceClass.Remote;
        return deviceClass == curDeviceClass;
    }

    public void UpdateText(string str)
    {
        // Until Buttons exists and is initialised nothing happens and done stays false, so Update
        // tries again every frame.
        if (Buttons.instance && Buttons.instance.IsInitialised())
        {
            done = true;
            deviceType = Buttons.GetDeviceType();
            deviceClass = Buttons.GetDeviceClass();
            if (text)
            {
                // The sprite sheet is set before the text so the new tags resolve against the
                // matching device's icons.
                text.spriteAsset = ControllerIcons.GetSpriteAsset();
            }
            text.text = ControllerIcons.ParseString(str);
        }
    }
}

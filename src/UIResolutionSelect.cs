/*
 * Lets the player step through the screen's supported resolutions and apply one. On start and on
 * enable it finds the entry matching the saved width and height, preferring one that also matches
 * the saved refresh rate. Action passes both the chosen and the previously applied resolution to
 * the master, then opens the resolution prompt.
 */
using UnityEngine;

public class UIResolutionSelect : UIOption
{
    Resolution[] resolutions;
    int index;
    int prevIndex;

    protected override void Start()
    {
        base.Start();
        checkResolution();
    }

    void checkResolution() {
        resolutions = Screen.resolutions;
        // A size match alone sets index to the last matching entry, and an exact refresh-rate
        // match overrides it. With no match at all, index keeps its earlier value.
        int extraRefresh = -1;

        for (int i = 0; i < resolutions.Length; i++)
        {
            if (resolutions[i].height == GameConfig.GetScreenHeight())
            {
                if (resolutions[i].width == GameConfig.GetScreenWidth())
                {
                    index = i;

                    if (resolutions[i].refreshRate == GameConfig.GetScreenRefreshRate())
                    {
                        extraRefresh = i;
                    }
                }
            }
            Debug.Log("Res list: " + resolutions[i].width + "x" + resolutions[i].height + " Selected?: " + (index == i));
        }

        if (extraRefresh >= 0)
        {
            index = extraRefresh;
        }

        prevIndex = index;

        updateText();
    }
    void OnEnable()
    {
        checkResolution();
    }
    protected override void onRightEvent()
    {
        index++;
        if (index >= resolutions.Length)
        {
            index = 0; //Just a cap
        }
        updateText();
        SoundEngine.Event("MenuNavigation", gameObject);
    }
    protected override void onLeftEvent()
    {
        index--;
        if (index < 0)
        {
            index = resolutions.Length - 1; //Just cap it
        }
        updateText();
        SoundEngine.Event("MenuNavigation", gameObject);
    }
    void updateText()
    {
        // index can be left over from an earlier, longer list, so it is bounds-checked before
        // display.
        if (index < resolutions.Length)
        {
            if (itemInfoTextArea) {
                itemInfoTextArea.text = resolutions[index].width + " x " + resolutions[index].height + ", " + resolutions[index].refreshRate;
            }
        }
    }
    public override void Action()
    {
        base.Action();
        Debug.Log("Set Resolution: " + resolutions[index].width + " x " + resolutions[index].height);

        master.SetResolution(resolutions[index].width, resolutions[index].height, resolutions[prevIndex].width, resolutions[prevIndex].height, resolutions[index].refreshRate, resolutions[prevIndex].refreshRate);

        master.OpenPrompt_Resolution();

        // The applied entry becomes the previous one for the next Action.
        prevIndex = index;
    }
}

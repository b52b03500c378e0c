/*
 * A slider drawn as a row of child images, where the first value blocks use onColor. On start it
 * reads the value from GameConfig by id and clamps it to the block count. It applies the value as
 * a 0..1 fraction to music, sfx or screen shake volume. If the sound engine is not ready yet,
 * Update retries the apply every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIVolumeSlider : UIOption
{
    public GameObject blockContainer;
    public Color offColor;
    public Color onColor;
    private Image[] blocks;
    public string id;
    float maxIntVal = 5;
    int value;
    bool retry;

    protected override void Start()
    {
        base.Start();

        blocks = blockContainer.GetComponentsInChildren<Image>();
        value = blocks.Length;

        value = GameConfig.GetInt(id);

        if (value > blocks.Length)
        {
            value = blocks.Length;
        }

        // maxIntVal is a float so that value / maxIntVal is not integer division: with 5 blocks, a
        // value of 3 gives 0.6. With no blocks it falls back to 5.
        maxIntVal = blocks.Length;
        if (maxIntVal <= 0)
        {
            maxIntVal = 5;
        }

        SetAmount(value, false);
    }

    protected override void Update()
    {
        base.Update();

        if (retry)
        {
            doSetAmounts();
        }
    }

    /// <summary>
    /// The blocks and the saved config use this argument, but doSetAmounts reads the field value.
    /// Every caller here passes the field itself.
    /// </summary>
    public void SetAmount(int value, bool writeValues = true)
    {
        Debug.Log("SET VOLUME: " + value + " id: " + id);
        for (int i = 0; i < blocks.Length; i++)
        {
            if (i >= value)
            {
                blocks[i].color = offColor;
            }
            else
            {
                blocks[i].color = onColor;
            }
        }

        if (writeValues) {
            GameConfig.SetInt(id, value);
        }
        doSetAmounts();
    }

    void doSetAmounts()
    {
        Debug.Log("DO SET VOLUME: " + value + " id: " + id);

        if (!SoundEngine.AkIsInitialised())
        {
            retry = true;
            return; //Wait for it to init
        }

        retry = false; //Reset retries

        // Ids other than music, sfx and shake are saved but not applied.
        if (id == "music")
        {
            SoundEngine.SetFloat("SettingsMusicVolume", value / maxIntVal, null);
            return;
        }
        if (id == "sfx")
        {
            SoundEngine.SetFloat("SettingsSfxVolume", value / maxIntVal, null);
            return;
        }
        if (id == "shake")
        {
            ScreenShake.SetMasterShake(value / maxIntVal);
        }
    }

    public void Increase()
    {
        Debug.Log("Inc");
        value++;
        // A value past the ends is clamped and returns without sound or saving.
        if (value > blocks.Length)
        {
            value = blocks.Length; //Just a cap
            return;
        }
        SoundEngine.Event("MenuNavigation", gameObject);
        SetAmount(value);
    }
    public void Decrease()
    {
        value--;
        if (value < 0)
        {
            value = 0; //Just a cap
            return;
        }
        SoundEngine.Event("MenuNavigation", gameObject);
        SetAmount(value);
    }

    protected override void onRightEvent()
    {
        Debug.Log("RIIIIGHT");
        base.onRightEvent();
        Debug.Log("doinc");
        Increase();
    }
    protected override void onLeftEvent()
    {
        base.onLeftEvent();
        Decrease();
    }
}

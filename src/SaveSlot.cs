/*
 * Shows one save slot's summary on the title screen. Start loads the GameSave named by saveId,
 * switches between the empty and filled layouts, and for a filled save shows hearts, arrow
 * charges, weapon icons, play time and a completion percentage. init records the colors of every
 * child Image and TMP_Text the first time it runs. SetSelection later restores those colors or
 * halves them to dim the slot. setGold and setWhite rewrite the stored colors so that the gold or
 * plain look survives dimming. LoadSave makes this slot's save the current one and fades into its
 * spawn scene; EraseSave wipes the save and returns to the empty look.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SaveSlot : MonoBehaviour
{
    /// <summary>
    /// One contributor to the completion percentage. count 1 treats id as a flag worth weight once
    /// unlocked; any other count multiplies the key's stored count by weight.
    /// </summary>
    [Serializable]
    public struct PercentContributor
    {
        public string id;

        public int count;

        public float weight;
    }

    private GameSave saveFile;

    public string saveId;

    public GameObject inactiveContent;

    public GameObject activeContent;

    public TMP_Text gamePercent;

    public TMP_Text gameTime;

    public GameObject[] hpNodes;

    public GameObject[] apNodes;

    public GameObject iconFire;

    public GameObject iconBombs;

    public GameObject iconHookshot;

    public GameObject iconArrows;

    public GameObject iconFireUp;

    public GameObject iconBombsUp;

    public GameObject iconHookshotUp;

    public GameObject iconArrowsUp;

    public TrinketDesk deskRef;

    public Image[] borders;

    public Color goldBorderColor;

    /// <summary>
    /// Colors SetSelection restores for images. setGold replaces the border entries with gold.
    /// </summary>
    private Color[] storedColors;

    /// <summary>
    /// Image colors as first captured, used by setWhite to undo the gold.
    /// </summary>
    private Color[] storedColorsWhite;

    private Image[] storedImages;

    private TMP_Text[] storedText;

    /// <summary>
    /// Text colors SetSelection restores; setGold replaces the percentage text's entry with gold.
    /// </summary>
    private Color[] storedTextColors;

    private Color[] storedTextColorsWhite;

    /// <summary>
    /// Makes init capture colors only once, from whichever method calls it first.
    /// </summary>
    private bool didInit;

    public PercentContributor[] stats;

    private float slotPercentageComplete;

    private void Start()
    {
        this.saveFile = new GameSave(this.saveId);
        this.saveFile.Load(false);
        // Only a loaded save shows the filled layout and is checked for achievements; otherwise
        // the empty layout is shown.
        if (this.saveFile.IsLoaded())
        {
            this.inactiveContent.SetActive(false);
            this.activeContent.SetActive(true);
            this.populate();
            AchievementControl.CheckAchievementsInSaveFile(this.saveFile);
        }
        else
        {
            this.inactiveContent.SetActive(true);
            this.activeContent.SetActive(false);
        }
        // Captures colors after the layouts are switched, unless SetSelection or setGold has
        // already called init.
        this.init();
    }

    public void SetCanFlash(bool value)
    {
        // Uses the first UIFlash found on this object or its children; if none exists, nothing
        // happens.
        UIFlash componentInChildren = base.GetComponentInChildren<UIFlash>();
        if (componentInChildren)
        {
            componentInChildren.SetCanFlash(value);
        }
    }

    private void init()
    {
        if (!this.didInit)
        {
            this.didInit = true;
            // GetComponentsInChildren skips components on inactive objects by default, so only
            // graphics in the layout active at this moment are recorded.
            this.storedImages = base.GetComponentsInChildren<Image>();
            this.storedColors = new Color[this.storedImages.Length];
            this.storedColorsWhite = new Color[this.storedImages.Length];
            for (int i = 0; i < this.storedColors.Length; i++)
            {
                this.storedColors[i] = this.storedImages[i].color;
                this.storedColorsWhite[i] = this.storedImages[i].color;
            }
            this.storedText = base.GetComponentsInChildren<TMP_Text>();
            this.storedTextColors = new Color[this.storedText.Length];
            this.storedTextColorsWhite = new Color[this.storedText.Length];
            for (int j = 0; j < this.storedText.Length; j++)
            {
                this.storedTextColors[j] = this.storedText[j].color;
                this.storedTextColorsWhite[j] = this.storedText[j].color;
            }
        }
    }

    /// <summary>
    /// Turns the slot gold for a complete save. Each border's live color is multiplied by
    /// goldBorderColor, so a white border becomes exactly gold. Its stored color is set to plain
    /// gold so that SetSelection keeps it.
    /// </summary>
    private void setGold()
    {
        this.init();
        for (int i = 0; i < this.borders.Length; i++)
        {
            if (this.borders[i] != null)
            {
                Image image = this.borders[i];
                image.color = this.borders[i].color * this.goldBorderColor;
            }
            for (int j = 0; j < this.storedColors.Length; j++)
            {
                if (this.storedImages[j] == this.borders[i])
                {
                    this.storedColors[j] = this.goldBorderColor;
                }
            }
        }
        for (int k = 0; k < this.storedText.Length; k++)
        {
            // The percentage text gets the same treatment, so it stays gold when the slot is
            // re-selected.
            if (this.storedText[k] == this.gamePercent)
            {
                this.storedTextColors[k] = this.goldBorderColor;
            }
        }
        TMP_Text tmp_Text = this.gamePercent;
        tmp_Text.color = tmp_Text.color * this.goldBorderColor;
        AchievementControl.UnlockAchievement("ach_chore");
    }

    /// <summary>
    /// Undoes setGold. Borders are set to white, stored border colors return to their captured
    /// values, every text returns to its captured color, and the percentage is forced white.
    /// </summary>
    private void setWhite()
    {
        this.init();
        for (int i = 0; i < this.borders.Length; i++)
        {
            if (this.borders[i] != null)
            {
                this.borders[i].color = Color.white;
            }
            for (int j = 0; j < this.storedColors.Length; j++)
            {
                if (this.storedImages[j] == this.borders[i])
                {
                    this.storedColors[j] = this.storedColorsWhite[j];
                }
            }
        }
        for (int k = 0; k < this.storedText.Length; k++)
        {
            this.storedText[k].color = this.storedTextColorsWhite[k];
            this.storedTextColors[k] = this.storedTextColorsWhite[k];
        }
        this.gamePercent.color = Color.white;
    }

    public void SetSelection(bool value)
    {
        this.init();
        // true restores the stored colors.
        if (value)
        {
            for (int i = 0; i < this.storedImages.Length; i++)
            {
                this.storedImages[i].color = this.storedColors[i];
            }
            for (int j = 0; j < this.storedText.Length; j++)
            {
                this.storedText[j].color = this.storedTextColors[j];
            }
        }
        else
        {
            // false multiplies every stored color by 0.5. Unity scales all four channels, alpha
            // included, so (1,1,1,1) becomes (0.5,0.5,0.5,0.5) and the slot is darker and half
            // transparent.
            for (int k = 0; k < this.storedImages.Length; k++)
            {
                this.storedImages[k].color = this.storedColors[k] * 0.5f;
            }
            for (int l = 0; l < this.storedText.Length; l++)
            {
                this.storedText[l].color = this.storedTextColors[l] * 0.5f;
            }
        }
    }

    private void populate()
    {
        // At least four hearts are shown. With max_hp 6 and ten nodes, nodes 0 to 5 are active and
        // 6 to 9 are hidden.
        int hearts = this.saveFile.GetCountKey("max_hp");
        if (hearts < 4)
        {
            hearts = 4;
        }
        for (int i = 0; i < this.hpNodes.Length; i++)
        {
            if (i < hearts)
            {
                this.hpNodes[i].SetActive(true);
            }
            else
            {
                this.hpNodes[i].SetActive(false);
            }
        }
        // Four base charges plus extras, never below four. For example, an extra count of 2 shows
        // six nodes.
        int arrowCharges = 4 + this.saveFile.GetCountKey("extra_arrow_charges");
        if (arrowCharges < 4)
        {
            arrowCharges = 4;
        }
        for (int j = 0; j < this.apNodes.Length; j++)
        {
            if (j < arrowCharges)
            {
                this.apNodes[j].SetActive(true);
            }
            else
            {
                this.apNodes[j].SetActive(false);
            }
        }
        // Every weapon icon is hidden first, so at most one icon per weapon appears. Arrows always
        // get an icon; the other weapons appear only once unlocked.
        this.iconArrows.SetActive(false);
        this.iconArrowsUp.SetActive(false);
        this.iconFire.SetActive(false);
        this.iconFireUp.SetActive(false);
        this.iconBombs.SetActive(false);
        this.iconBombsUp.SetActive(false);
        this.iconHookshot.SetActive(false);
        this.iconHookshotUp.SetActive(false);
        if (this.saveFile.IsKeyUnlocked("upgraded_arrows"))
        {
            this.iconArrowsUp.SetActive(true);
        }
        else
        {
            this.iconArrows.SetActive(true);
        }
        if (this.saveFile.IsKeyUnlocked("unlocked_fire"))
        {
            if (this.saveFile.IsKeyUnlocked("upgraded_fire"))
            {
                this.iconFireUp.SetActive(true);
            }
            else
            {
                this.iconFire.SetActive(true);
            }
        }
        if (this.saveFile.IsKeyUnlocked("unlocked_bombs"))
        {
            if (this.saveFile.IsKeyUnlocked("upgraded_bombs"))
            {
                this.iconBombsUp.SetActive(true);
            }
            else
            {
                this.iconBombs.SetActive(true);
            }
        }
        if (this.saveFile.IsKeyUnlocked("unlocked_hookshot"))
        {
            if (this.saveFile.IsKeyUnlocked("upgraded_hookshot"))
            {
                this.iconHookshotUp.SetActive(true);
            }
            else
            {
                this.iconHookshot.SetActive(true);
            }
        }
        this.calculatePercent();
        // The threshold is below 100 so that weights summed in floating point still count as
        // complete.
        if (this.slotPercentageComplete >= 99.99f)
        {
            Debug.Log("Set Gold - 100 percent complete: " + this.slotPercentageComplete);
            this.setGold();
        }
        if (this.gameTime)
        {
            this.gameTime.text = this.saveFile.GetGameTimeString();
        }
    }

    public void LoadSave()
    {
        // useSaveFile runs first, making this slot's save current before the spawn scene is looked
        // up.
        this.useSaveFile();
        // The fade color is set to white and the fade is locked so the screen stays white through
        // the scene load.
        ScreenFade.storedFadeColor = Color.white;
        ScreenFade.instance.SetColor(Color.white, false);
        ScreenFade.instance.FadeOut(1f, true, null);
        ScreenFade.instance.LockFade();
        GameSceneManager.DontSaveNext();
        GameSceneManager.LoadSceneFadeOut(GameSave.GetSaveData().GetSpawnScene(), 1f, true);
        GameSceneManager.ReloadSaveOnLoad();
    }

    public void EraseSave()
    {
        // After erasing, a fresh GameSave for the same id replaces the old object. The slot
        // switches to the empty layout, and any linked desk reloads to match.
        this.saveFile.Erase();
        this.saveFile = new GameSave(this.saveId);
        this.saveFile.Load(true);
        this.inactiveContent.SetActive(true);
        this.activeContent.SetActive(false);
        if(deskRef != null)
        {
            deskRef.Load();
        }
        // Removes any gold left from a completed save.
        setWhite();
    }

    private void useSaveFile()
    {
        GameSave.currentSave = this.saveFile;
        // An empty slot starts from the inventory's default values instead of saved ones.
        if (!GameSave.currentSave.IsLoaded() && Inventory.instance)
        {
            Inventory.instance.LoadDefaultValues();
        }
        LightNight.SetNightState(GameSave.currentSave.GetNightState());
        if (GameTimeTracker.instance)
        {
            GameTimeTracker.instance.SetTime(GameSave.currentSave.GetGameTime());
        }
    }

    private void calculatePercent()
    {
        // Sums every contributor and shows the raw float, for example 12.5 shows as "12.5%".
        this.slotPercentageComplete = 0f;
        for (int i = 0; i < this.stats.Length; i++)
        {
            this.slotPercentageComplete += this.checkStat(this.stats[i]);
        }
        this.gamePercent.text = this.slotPercentageComplete.ToString() + "%";
    }

    private float checkStat(PercentContributor stat)
    {
        float result;
        // Flag stat: either its full weight or zero.
        if (stat.count == 1)
        {
            result = (this.saveFile.IsKeyUnlocked(stat.id) ? stat.weight : 0f);
        }
        else
        {
            // Counted stat: a count of 3 with weight 2.5 adds 7.5.
            result = (float)this.saveFile.GetCountKey(stat.id) * stat.weight;
        }
        return result;
    }
}

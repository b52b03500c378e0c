/*
 * Runs the save-slot list on the title screen. Up and down move a highlight through the slots, and
 * clicking a slot opens a two-option submenu to start or erase. A back input closes, in order of
 * priority, the delete prompt, the submenu, or the whole menu. The selectedSlot flag decides
 * whether navigation moves through slots or submenu options, and an open currentPrompt makes
 * submenu navigation ignore input. Choosing start stores the button in transitionButton so
 * FinishedTransition can load the save after the closing transition; choosing erase opens the
 * confirmation prompt at once. Each SaveSlot mirrors the selection by dimming every slot except
 * the highlighted one.
 */
using UnityEngine;

public class SaveMenu : UIMenu
{
    /// <summary>
    /// Buttons for the save slots, kept in the same order as saveSlots so one index addresses both.
    /// </summary>
    public UIButton[] slots;

    /// <summary>
    /// Highlighted slot; navigation wraps it from the last slot to the first and back.
    /// </summary>
    private int index;

    /// <summary>
    /// SaveSlot components taken from slots in Start. An entry is null when its button has none, so
    /// every use is null-checked.
    /// </summary>
    private SaveSlot[] saveSlots;

    public GameObject subMenu;

    public UITransition subMenuTrans;

    /// <summary>
    /// Submenu buttons. Element 0 starts the game and element 1 erases, and openSubMenu indexes
    /// both, so at least two are required.
    /// </summary>
    public UIButton[] selectedOptions;

    /// <summary>
    /// True while the start/erase submenu is open; it switches navigation and clicks from slots to
    /// options.
    /// </summary>
    private bool selectedSlot;

    private int optionIndex;

    private UITransition thisTransition;

    /// <summary>
    /// Set when backing out to the title screen. It blocks FixedUpdate input until
    /// FinishedTransition hands focus back and clears it.
    /// </summary>
    private bool doClose;

    /// <summary>
    /// Edge latch so that a held back input acts only once until it is released.
    /// </summary>
    private bool button;

    /// <summary>
    /// Submenu button whose closing transition FinishedTransition acts on.
    /// </summary>
    private UIButton transitionButton;

    /// <summary>
    /// Prompt that currently has focus, or null; while set, submenu navigation is ignored.
    /// </summary>
    private UIPrompt currentPrompt;

    public UIPrompt promptDeleteGame;

    protected override void Start()
    {
        base.Start();
        this.GainFocus(true);
        if (this.slots[this.index])
        {
            this.slots[this.index].Highlight();
        }
        // saveSlots gets the same length as slots, so the loops below can use either length.
        this.saveSlots = new SaveSlot[this.slots.Length];
        for (int i = 0; i < this.slots.Length; i++)
        {
            this.saveSlots[i] = this.slots[i].GetComponent<SaveSlot>();
        }
        if (this.cursor)
        {
            // The cursor stays hidden until the submenu shows it, but it is placed on the current
            // option in advance.
            this.cursor.gameObject.SetActive(false);
            this.cursor.Highlight(this.selectedOptions[this.optionIndex]);
        }
        // Shows the highlighted slot at full color and dims the others.
        for (int j = 0; j < this.saveSlots.Length; j++)
        {
            if (this.saveSlots[j] != null)
            {
                this.saveSlots[j].SetSelection(j == this.index);
            }
        }
        this.thisTransition = base.GetComponent<UITransition>();
    }

    protected override void onDownEvent()
    {
        base.onDownEvent();
        // With no slot chosen, moves down the slot list. For example, with three slots, index 2
        // becomes 3 and wraps to 0.
        if (!this.selectedSlot)
        {
            if (this.slots[this.index])
            {
                this.slots[this.index].DeHighlight();
            }
            this.index++;
            if (this.index >= this.slots.Length)
            {
                this.index = 0;
            }
            if (this.slots[this.index])
            {
                this.slots[this.index].Highlight();
            }
            // Updates the dimming so that only the new slot is shown at full color.
            for (int i = 0; i < this.saveSlots.Length; i++)
            {
                if (this.saveSlots[i] != null)
                {
                    this.saveSlots[i].SetSelection(i == this.index);
                }
            }
            SoundEngine.Event("MenuNavigation", base.gameObject);
        }
        else if(this.currentPrompt == null)
        {
            SoundEngine.Event("MenuNavigation", base.gameObject);
            if (this.selectedOptions[this.optionIndex])
            {
                this.selectedOptions[this.optionIndex].DeHighlight();
            }
            this.optionIndex++;
            if (this.optionIndex >= this.selectedOptions.Length)
            {
                this.optionIndex = 0;
            }
            if (this.selectedOptions[this.optionIndex])
            {
                this.selectedOptions[this.optionIndex].Highlight();
            }
            if (this.cursor)
            {
                this.cursor.Highlight(this.selectedOptions[this.optionIndex]);
                this.cursor.gameObject.SetActive(true);
            }
        }
    }

    protected override void onUpEvent()
    {
        base.onDownEvent();
        // Same as the down handler, but moves backward through slots or options.
        if (!this.selectedSlot)
        {
            if (this.slots[this.index])
            {
                this.slots[this.index].DeHighlight();
            }
            // Wraps below zero to the last slot. For example, with three slots, index 0 becomes -1
            // and then 2.
            this.index--;
            if (this.index < 0)
            {
                this.index = this.slots.Length - 1;
            }
            if (this.slots[this.index])
            {
                this.slots[this.index].Highlight();
            }
            for (int i = 0; i < this.saveSlots.Length; i++)
            {
                if (this.saveSlots[i] != null)
                {
                    this.saveSlots[i].SetSelection(i == this.index);
                }
            }
            SoundEngine.Event("MenuNavigation", base.gameObject);
        }
        else if (this.currentPrompt == null)
        {
            SoundEngine.Event("MenuNavigation", base.gameObject);
            if (this.selectedOptions[this.optionIndex])
            {
                this.selectedOptions[this.optionIndex].DeHighlight();
            }
            // Wraps to the last option. With two options, 0 becomes 1.
            this.optionIndex--;
            if (this.optionIndex < 0)
            {
                this.optionIndex = this.selectedOptions.Length - 1;
            }
            if (this.selectedOptions[this.optionIndex])
            {
                this.selectedOptions[this.optionIndex].Highlight();
            }
            if (this.cursor)
            {
                this.cursor.Highlight(this.selectedOptions[this.optionIndex]);
                this.cursor.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Moves the slot highlight to i without playing a sound or changing the dimming; i must be a
    /// valid slot index.
    /// </summary>
    private void forceIndex(int i)
    {
        if (this.slots[this.index])
        {
            this.slots[this.index].DeHighlight();
        }
        this.index = i;
        if (this.slots[this.index])
        {
            this.slots[this.index].Highlight();
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        // While the menu is closing, all back input is ignored.
        if (this.doClose)
        { return;  }
        // Shoot and Esc both act as back, and the latch makes them fire once per press.
        if (Buttons.Held("Shoot") || Buttons.Held("Esc"))
        {
            if (!this.button)
            {
                this.button = true;
                // Order matters: an open prompt is cancelled first, then the submenu is closed,
                // and only then the menu itself.
                if(this.currentPrompt != null)
                {
                    if(this.currentPrompt == this.promptDeleteGame)
                    {
                        ClosePrompt_ConfirmDelete(false);
                    }
                }
                else if (this.selectedSlot)
                {
                    this.closeSubMenu(false);
                }
                else
                {
                    // Closes only when a TitleScreen exists, because FinishedTransition hands
                    // focus to it.
                    if (TitleScreen.instance)
                    {
                        this.doClose = true;
                        base.LoseFocus(true);
                        SoundEngine.Event("SubMenuClose", base.gameObject);
                    }
                }
            }
        }
        else
        {
            this.button = false;
        }
    }

    private void openSubMenu()
    {
        this.subMenuTrans.Open();
        this.selectedSlot = true;
        // Each opening resets to the first option, which is start.
        this.optionIndex = 0;
        this.selectedOptions[1].DeHighlight();
        this.selectedOptions[0].Highlight();
        if (this.cursor)
        {
            this.cursor.Highlight(this.selectedOptions[this.optionIndex]);
            this.cursor.gameObject.SetActive(true);
        }
        for (int i = 0; i < this.saveSlots.Length; i++)
        {
            if (this.saveSlots[i] != null)
            {
                this.saveSlots[i].SetSelection(i == this.index);
            }
        }
    }

    private void closeSubMenu(bool silent = false)
    {
        // Re-enables the flashing that GotClicked turned off on the slots that were not chosen.
        for (int i = 0; i < this.saveSlots.Length; i++)
        {
            if (this.saveSlots[i] != null)
            {
                this.saveSlots[i].SetCanFlash(true);
            }
        }
        this.subMenuTrans.Close(null);
        this.selectedSlot = false;
        for (int j = 0; j < this.saveSlots.Length; j++)
        {
            if (this.saveSlots[j] != null)
            {
                this.saveSlots[j].SetSelection(j == this.index);
            }
        }
        // startGame passes true so that no close sound follows the start sound.
        if (!silent)
        {
            SoundEngine.Event("SubMenuClose", base.gameObject);
        }
    }

    protected override void onClickEvent()
    {
        base.onClickEvent();
        // Confirms the current button: the highlighted option while the submenu is open, otherwise
        // the highlighted slot.
        if (this.selectedSlot)
        {
            if (this.selectedOptions[this.optionIndex])
            {
                this.selectedOptions[this.optionIndex].Clicked();
                return;
            }
        }
        else if (this.slots[this.index])
        {
            this.slots[this.index].Clicked();
        }
    }

    protected override void gainFocus()
    {
        base.gainFocus();
    }

    public override void FinishedTransition()
    {
        base.FinishedTransition();
        Debug.Log("Finished Transition Save menu");
        // Dispatches on the button stored before the transition. The start option loads the game
        // here.
        if (this.transitionButton == this.selectedOptions[0])
        {
            this.startGame();
        }
        else if(this.transitionButton == this.selectedOptions[1])
        {
            Debug.Log("UI Erase");
            OpenPrompt_ConfirmDelete();
        }
        else if (this.doClose)
        {
            TitleScreen.instance.GainFocus(true);
            this.doClose = false;
        }
    }

    public override void GotClicked(UIButton button)
    {
        base.GotClicked(button);
        Debug.Log("GotClicked: " + button.name + " selectedSlot: " + selectedSlot.ToString());
        if (this.selectedSlot)
        {
            if(this.currentPrompt == null)
            {
                // Start option: the button is stored so that FinishedTransition starts the game
                // after focus is lost.
                if (button == this.selectedOptions[0])
                {
                    this.transitionButton = button;
                    if(this.subMenuTrans)
                    {
                        // Gives the submenu and this menu the same 0.25 closing delay.
                        this.subMenuTrans.closeDelay = 0.25f;
                        if (this.thisTransition)
                        {
                            this.thisTransition.closeDelay = 0.25f;
                        }
                        this.subMenuTrans.Close(null);
                    }
                    SoundEngine.Event("StartGame", base.gameObject);
                    base.LoseFocus(true);
                    if (this.cursor)
                    {
                        this.cursor.Highlight(button);
                        this.cursor.OptionSelected();
                    }
                }
                else if (button == this.selectedOptions[1])
                {
                    Debug.Log("UI Erase");
                    OpenPrompt_ConfirmDelete();
                    if (this.cursor)
                    {
                        this.cursor.Highlight(button);
                        this.cursor.OptionSelected();
                    }
                }
            }
        }
        else
        {
            // A slot was clicked: it becomes the current index and is highlighted, the other slots
            // lose their highlight and stop flashing, and then the submenu opens.
            SoundEngine.Event("MenuConfirm", base.gameObject);
            for (int i = 0; i < this.slots.Length; i++)
            {
                if (this.slots[i] == button)
                {
                    this.index = i;
                    this.slots[i].Highlight();
                }
                else
                {
                    this.slots[i].DeHighlight();
                    if (this.saveSlots[i] != null)
                    {
                        this.saveSlots[i].SetCanFlash(false);
                    }
                }
            }
            this.openSubMenu();
        }
    }

    private void startGame()
    {
        Debug.Log("START GAME HERE");
        // The SaveSlot is read from the button at index. The submenu is closed silently before
        // loading so the start sound plays alone.
        SaveSlot component = this.slots[this.index].GetComponent<SaveSlot>();
        if (component)
        {
            this.closeSubMenu(true);
            component.LoadSave();
        }
        else
        {
            Debug.Log("Save File error");
        }
    }

    public void OpenPrompt_ConfirmDelete()
    {
        SoundEngine.Event("MenuConfirm", base.gameObject);
        this.currentPrompt = this.promptDeleteGame;
        this.promptDeleteGame.GainFocus(true);
        // While the prompt has focus, the submenu options stop flashing; ClosePrompt_ConfirmDelete
        // turns flashing back on.
        for (int i = 0; i < this.selectedOptions.Length; i++)
        {
            this.selectedOptions[i].SetCanFlash(false);
        }
    }

    public void ClosePrompt_ConfirmDelete(bool value)
    {
        // Acts only when the delete prompt is the current prompt, so a second call does nothing.
        if(this.currentPrompt == this.promptDeleteGame)
        {
            this.currentPrompt = null;
            // Focus comes back to this menu and the submenu closes before the erase runs.
            base.GainFocus(false);
            closeSubMenu(false);
            this.promptDeleteGame.LoseFocus(true);
            Debug.Log("CLOSE DELETE GAME PROMPT: " + value);
            // true means the deletion was confirmed, and the save behind the highlighted slot is
            // erased. The back input passes false, which cancels.
            if (value)
            {
                Debug.Log("DELETE HERE");
                SaveSlot component = this.slots[this.index].GetComponent<SaveSlot>();
                if (component)
                {
                    component.EraseSave();
                }
            }
            this.cursor.OptionDeSelected();
            for (int i = 0; i < this.selectedOptions.Length; i++)
            {
                this.selectedOptions[i].SetCanFlash(true);
            }
        }
    }

    /// <summary>
    /// Callback from a prompt. Only the delete_game id is handled; any other id is ignored.
    /// </summary>
    public override void Close(string id, bool value)
    {
        if(id == "delete_game")
        {
            ClosePrompt_ConfirmDelete(value);
        }
    }
}

/*
 * Runs the title screen's main menu. The static instance lets other menus give focus back to it.
 * Start clears static gameplay state and loads the _GAMEMANAGER scene additively unless it is
 * already loaded. Up and down wrap a highlight through actions. A click stores the button and
 * drops focus, and FinishedTransition then opens the save menu, the options panel, or quits, by
 * the button's position 0, 1 or 2 in actions. When the exit prompt is open, the Shoot input or the
 * prompt's Close callback closes it.
 */
using TheGameWithin;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TitleScreen : UIMenu
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy. SaveMenu checks it before backing out to this menu.
    /// </summary>
    public static TitleScreen instance;

    public UIAction[] actions;

    private int index;

    public SaveMenu saveMenu;

    public UIMenuOptions optionsMenu;

    public UIMenuKeyBindings keybindMenu;

    public UIMenuController optionsPanel;

    private bool button;

    private UIButton postTransitionButton;

    private UIPrompt currentPrompt;

    public UIPrompt promptExitGame;

    private void Awake()
    {
        TitleScreen.instance = this;
    }

    private void OnDestroy()
    {
        TitleScreen.instance = null;
    }

    protected override void Start()
    {
        base.Start();
        this.GainFocus(true);

        // Resets static values held by gameplay classes, such as spawn and door targets, back to
        // their starting state.
        LightNight.Reset();
        JeffersonBackpack.Reset();
        LevelSpawn.currentSpawnID = "";
        DoorTrigger.currentTargetDoor = "";
        DoorTrigger.spawnedAtDoor = false;
        PlayerGlobal.ResetStaticVars();

        // Removes the highlight from every action before highlighting the one at index.
        for (int i = 0; i < this.actions.Length; i++)
        {
            this.actions[i].DeHighlight();
        }
        if (this.actions[this.index])
        {
            this.actions[this.index].Highlight();
        }
        // If _GAMEMANAGER is already loaded, Start returns here, and the cursor confinement below
        // is also skipped.
        for (int j = 0; j < SceneManager.sceneCount; j++)
        {
            if (SceneManager.GetSceneAt(j).name == "_GAMEMANAGER")
            {
                return;
            }
        }
        SceneManager.LoadScene("_GAMEMANAGER", LoadSceneMode.Additive);
        // The mouse is kept inside the window only in builds, not in the editor.
        if (!Application.isEditor)
        {
            Cursor.lockState = CursorLockMode.Confined;
        }
    }

    protected override void onDownEvent()
    {
        base.onDownEvent();
        if (this.actions[this.index])
        {
            this.actions[this.index].DeHighlight();
        }
        // Moves down the actions, wrapping the last to the first. With three actions, 2 becomes 0.
        this.index++;
        if (this.index >= this.actions.Length)
        {
            this.index = 0;
        }
        if (this.actions[this.index])
        {
            this.actions[this.index].Highlight();
        }
        SoundEngine.Event("MenuNavigation", base.gameObject);
    }

    protected override void onUpEvent()
    {
        base.onDownEvent();
        if (this.actions[this.index])
        {
            this.actions[this.index].DeHighlight();
        }
        // Moves up, wrapping below zero to the last action.
        this.index--;
        if (this.index < 0)
        {
            this.index = this.actions.Length - 1;
        }
        if (this.actions[this.index])
        {
            this.actions[this.index].Highlight();
        }
        SoundEngine.Event("MenuNavigation", base.gameObject);
    }

    /// <summary>
    /// Moves the highlight to action i without a sound; FinishedTransition's handlers use it to
    /// keep the highlight on the chosen action.
    /// </summary>
    private void forceIndex(int i)
    {
        if (this.actions[this.index])
        {
            this.actions[this.index].DeHighlight();
        }
        this.index = i;
        if (this.actions[this.index])
        {
            this.actions[this.index].Highlight();
        }
    }

    protected override void UpdateCursor()
    {
        if (this.cursor)
        {
            this.cursor.Highlight(this.actions[this.index]);
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        if (Buttons.Held("Shoot"))
        {
            if (!this.button)
            {
                this.button = true;
                // Shoot cancels an open exit prompt, once per press.
                if(currentPrompt != null && currentPrompt == promptExitGame)
                {
                    ClosePrompt_ExitGame(false);
                }
            }
        }
        else
        {
            this.button = false;
        }
    }

    protected override void Update()
    {
        base.Update();
        this.controllerDebugLogging();
    }

    private void controllerDebugLogging()
    {
        if (Buttons.instance)
        {
            Buttons.instance.DebugLogging();
        }
    }

    protected override void onClickEvent()
    {
        base.onClickEvent();
        if (this.actions[this.index])
        {
            this.actions[this.index].Clicked();
        }
    }

    protected override void gainFocus()
    {
        base.gainFocus();
        // On regaining focus, the options, key-binding and save menus all lose focus, so only this
        // menu takes input.
        this.optionsPanel.LoseFocus(true);
        if (this.keybindMenu)
        {
            this.keybindMenu.LoseFocus(false);
        }
        this.optionsMenu.LoseFocus(false);
        this.saveMenu.LoseFocus(true);
    }

    public override void GotClicked(UIButton button)
    {
        base.GotClicked(button);
        Debug.Log("GotClicked: " + button.name);
        this.postTransitionButton = button;
        base.LoseFocus(true);
        // Matches index to the clicked button so the highlight follows it; any other button leaves
        // index unchanged.
        if (button == this.actions[0])
        {
            this.index = 0;
        }
        else if (button == this.actions[1])
        {
            this.index = 1;
        }
        else if (button == this.actions[2])
        {
            this.index = 2;
        }
        if (this.cursor)
        {
            this.cursor.Highlight(button);
            this.cursor.OptionSelected();
        }
        SoundEngine.Event("MenuConfirm", base.gameObject);
    }

    public override void FinishedTransition()
    {
        Debug.Log("Finished Transition");
        // Acts on the button stored in GotClicked: position 0 opens the save menu, 1 opens
        // options, and 2 quits.
        if (this.postTransitionButton == this.actions[0])
        {
            this.StartGame();
        }
        else if (this.postTransitionButton == this.actions[1])
        {
            this.OpenOptions();
        }
        else if (this.postTransitionButton == this.actions[2])
        {
            this.ExitGame();
        }
    }

    public void StartGame()
    {
        this.forceIndex(0);
        this.saveMenu.GainFocus(true);
    }

    public void OpenOptions()
    {
        this.forceIndex(1);
        this.optionsPanel.GainFocus(true);
        // Tabs are reset and key bindings lose focus so the options screen always opens on the
        // general options menu.
        this.optionsPanel.ResetTabs();
        if (this.keybindMenu)
        {
            this.keybindMenu.LoseFocus(true);
        }
        this.optionsMenu.GainFocus(true);
    }

    public void OpenPrompt_ExitGame()
    {
        this.currentPrompt = this.promptExitGame;
        this.promptExitGame.GainFocus(true);
    }

    public void ClosePrompt_ExitGame(bool value)
    {
        // Focus returns to this menu whether or not the exit prompt was current.
        if (this.currentPrompt == this.promptExitGame)
        {
            this.currentPrompt = null;
        }
        base.GainFocus(false);
        this.promptExitGame.LoseFocus(true);
        Debug.Log("CLOSE EXIT GAME PROMPT: " + value);
        // true confirms and quits the application; false only closes the prompt.
        if (value)
        {
            Debug.Log("EXIT HERE");
            Application.Quit();
        }
    }

    public void ExitGame()
    {
        SoundEngine.Event("SceneExit", base.gameObject);
        this.forceIndex(2);
        Application.Quit();
    }

    /// <summary>
    /// Callback from a prompt. Only the exit_game id is handled.
    /// </summary>
    public override void Close(string id, bool value)
    {
        if (id == "exit_game")
        {
            ClosePrompt_ExitGame(value);
        }
    }

    private void OnDisable()
    {
    }
}

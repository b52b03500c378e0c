/*
 * Arranges keybind rows in one or two columns plus a reset button, and routes navigation, clicks
 * and cancel input among them. The cursor is an (x, y) pair: a y below column1.Length picks a row
 * in column x, and a y equal to column1.Length picks the reset button. Confirming a row asks it to
 * start rebinding. Confirming reset opens the reset prompt, whose answer comes back through Close.
 * Refresh redraws every row, saves the bindings and refreshes the on-screen texts. Rows call it
 * when a rebind ends.
 */
using UnityEngine;

public class UIMenu_KeybindSubMenu : UIMenu
{
    public UIItemKeybind[] column1;
    public UIItemKeybind[] column2;
    public bool useTwoColumns;
    public UIButton resetButton;
    bool resetHighlighted;
    private UIItemKeybind selected;
    int x, y, oldX, oldY;
    UIPrompt currentPrompt;
    public UIPrompt resetPrompt;
    string ctxtBind = "ctxt_control_bind";
    string ctxtBindActive = "ui_ctx_curr_bind";
    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        // column2 is indexed with column1's indices, so with two columns it must be at least as
        // long as column1.
        if (column1.Length > 0 && column1[0] != null)
        {
            selected = column1[0];

            for (int i = 0; i < column1.Length; i++)
            {
                column1[i].DeHighlight();
                if (useTwoColumns && column2[i] != null)
                {
                    column2[i].DeHighlight();
                }
            }
            selected.Highlight();
        }
        Refresh();
    }

    public void SetContext(string str)
    {
        populateContextData(str);
    }

    /// <summary>
    /// Returns false when it only closed an open prompt, and true when the menu itself lost focus.
    /// </summary>
    public bool BackPressed()
    {
        if (currentPrompt != null)
        {
            currentPrompt.LoseFocus(true);
            currentPrompt = null;

            return false;
        }
        LoseFocus(true);
        return true;
    }
    protected override void Update()
    {
        base.Update();

        // Escape cancels a pending rebind. The selected row is refreshed so that its label returns
        // in place of the press-key text.
        if (Buttons.IsListeningForBind())
        {
            if (Buttons.Held("Esc") || Input.GetKey(KeyCode.Escape))
            {
                //Stop listening
                Debug.Log("ESC");
                Buttons.instance.StopListening();
                if (selected)
                {
                    selected.Refresh();
                }
                SoundEngine.Event("SubMenuClose", gameObject);
                populateContextData(ctxtBind);
            }
        }
    }
    
    protected override void gainFocus()
    {
        base.gainFocus();
        Refresh();
    }
    protected override void loseFocus()
    {
        base.loseFocus();
        // A reset prompt left open would keep control after the menu loses focus, so it is
        // force-closed here.
        if (resetPrompt && resetPrompt.HasControl())
        {
            resetPrompt.ForceClosed();
            currentPrompt = null;
        }
    }

    public void Refresh()
    {
        populateContextData(ctxtBind);

        for (int i = 0; i < column1.Length; i++)
        {
            column1[i].Refresh();
        }

        if (useTwoColumns)
        {
            for (int i = 0; i < column2.Length; i++)
            {
                if (column2[i] != null)
                {
                    column2[i].Refresh();
                }
            }
        }

        if (Buttons.instance) {
            Buttons.instance.SaveBindings();
        }

        if (contextData)
        {
            contextData.Refresh();
        }

        // Searches the whole scene for GameText objects so that any text showing a binding picks
        // up the new keys.
        GameText[] texts = FindObjectsOfType<GameText>();
        for (int i = 0; i < texts.Length; i++)
        {
            if (texts[i] != null)
            {
                texts[i].Refresh();
            }
        }
    }

    protected override void onDownEvent()
    {
        // Movement is ignored while a prompt is open. The old position is saved so that loopXY can
        // step back if the move lands on an empty cell.
        if (currentPrompt == null)
        {
            oldX = x;
            oldY = y;
            y++;
            updateSelected();
        }
    }

    protected override void onUpEvent()
    {
        if (currentPrompt == null)
        {
            oldX = x;
            oldY = y;
            y--;
            updateSelected();
        }
    }

    protected override void onLeftEvent()
    {
        if (currentPrompt == null)
        {
            // Horizontal movement only applies with two columns.
            if (useTwoColumns)
            {
                oldX = x;
                oldY = y;
                x--;
                updateSelected();
            }
        }
    }

    protected override void onRightEvent()
    {
        if (currentPrompt == null)
        {
            if (useTwoColumns)
            {
                oldX = x;
                oldY = y;
                x++;
                updateSelected();
            }
        }
    }
    protected override void onClickEvent()
    {
        if (currentPrompt == null)
        {
            // selected is null only while the cursor is on the reset button.
            if (selected != null)
            {
                selected.StartRebinding();
            }
            else
            {
                if (resetHighlighted && resetPrompt) {
                    resetPrompt.GainFocus(true);
                    currentPrompt = resetPrompt;
                }
            }
        }
    }
    /// <summary>
    /// Maps a clicked button to cursor coordinates, then confirms it as if it had been chosen with
    /// keys. Clicks are ignored while a rebind is pending or a prompt is open.
    /// </summary>
    public override void GotClicked(UIButton button)
    {
        if (Buttons.IsListeningForBind())
        {
            return;
        }
        if (currentPrompt == null)
        {
            Debug.Log("Click: " + button.name);
            for (int i = 0; i < column1.Length; i++)
            {
                if (column1[i] != null && column1[i] == button)
                {
                    y = i;
                    x = 0;

                    updateSelected();
                    onClickEvent();
                    return;
                }
            }

            if (useTwoColumns)
            {
                for (int i = 0; i < column2.Length; i++)
                {
                    if (column2[i] != null && column2[i] == button)
                    {
                        y = i;
                        x = 1;

                        updateSelected();
                        onClickEvent();
                        return;
                    }
                }
            }

            if (button == resetButton)
            {
                // The reset button sits one row past the last keybind row.
                y = column1.Length;
                x = 0;

                updateSelected();
                onClickEvent();
            }
        }
    }

    /// <summary>
    /// Wraps the cursor. With 4 rows, y 5 becomes 0 and y -1 becomes 4, the reset button. x wraps
    /// between 0 and 1 and is forced to 0 in single-column mode. Returns false when the cursor was
    /// moved back to avoid an empty cell.
    /// </summary>
    bool loopXY()
    {
        if (x > 1)
        {
            x = 0;
        }
        if (x < 0)
        {
            x = 1;
        }
        if (!useTwoColumns)
        {
            x = 0;
        }

        //Y loop
        if (y > column1.Length)
        {
            y = 0;
        }
        if (y < 0)
        {
            y = column1.Length; //Last button is the back button
        }

        //Ensure we do not hover on empty
        if (y < column1.Length && x == 1 && column2[y] == null)
        {
            x = oldX;
            y = oldY;
            return false;
        }

        return true;
    }

    /// <summary>
    /// Clears both the row and the reset highlight before applying the new one, so only one item is
    /// highlighted at a time.
    /// </summary>
    void updateSelected()
    {
        if (loopXY())
        {
            SoundEngine.Event("MenuNavigation", gameObject);
        }
        if (selected)
        {
            selected.DeHighlight();
        }

        if (resetHighlighted)
        {
            resetHighlighted = false;
            resetButton.DeHighlight();
        }

        if (y < column1.Length)
        {
            if (x == 0)
            {
                selected = column1[y];
            }
            else
            {
                selected = column2[y];
            }
        } else
        {
            selected = null;
            resetHighlighted = true;
            resetButton.Highlight();
        }
        if (selected)
        {
            selected.Highlight();
        }
    }

    /// <summary>
    /// A value of true means the reset prompt was confirmed: bindings are reset, the stick swap
    /// preference is cleared and the rows are redrawn. The prompt is closed in either case.
    /// </summary>
    public override void Close(string id, bool value)
    {
        base.Close(id, value);
        if (value) {
            Buttons.ResetBinds();
            Buttons.ResetBinds();
            PlayerPrefs.SetInt("SwapSticks", 0);
            Refresh();
        }
        resetPrompt.LoseFocus(true);
        currentPrompt = null;
    }
}

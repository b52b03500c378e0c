/*
 * Runs a key-binding screen whose first menu picks keyboard or gamepad, each opening its own sub
 * menu. enterSubMenu records whether a sub menu is open; while it is, navigation and clicks here
 * are ignored and the sub menu takes the input. The back input in FixedUpdate asks the open sub
 * menu whether it is done before the first menu is shown again. A separate x/y position over three
 * matching arrays of keybind items (keyboard, mouse, joypad) is kept in range and turned into a
 * scroll value from the layout's measured heights.
 */
using UnityEngine;

using UnityEngine.UI;

using TheGameWithin;

public class UIMenuKeyBindings : UIMenu
{
    /// <summary>
    /// Subtracted from the measured heights in both updateScroll and updateHeight.
    /// </summary>
    float mainHeight = 240;
    
    public GameObject firstMenu;
    public UISelectionCursor menu1Cursor; 

    public UIAction keyboardMenuOption;
    public UIMenu_KeybindSubMenu keyboardSubMenu;

    public UISelectionCursor menuKeyboardCursor; 

    public UIAction gamepadMenuOption;
    public UIMenu_KeybindSubMenu gamepadSubMenu;
    public UISelectionCursor menuGamepadCursor; 

    /// <summary>
    /// Either keyboardMenuOption or gamepadMenuOption; the first menu never selects anything else.
    /// </summary>
    UIAction selectedMenuOption;

    /// <summary>
    /// True while a sub menu owns input; OnEnable and a confirmed back from a sub menu clear it.
    /// </summary>
    bool enterSubMenu = false;

    /// <summary>
    /// getBindAt checks every row against keyboardBinds.Length, so mouseBinds and joypadBinds need
    /// at least as many entries.
    /// </summary>
    public UIItemKeybind[] keyboardBinds;
    public UIItemKeybind[] mouseBinds;
    public UIItemKeybind[] joypadBinds;

    public VerticalLayoutGroup layout;
    float totalHeight;
    float heightOfOneBox;

    public RectTransform root;

    bool button;
    bool closingMenuTitle; 

    /// <summary>
    /// x is the column (0 keyboard, 1 mouse, 2 joypad) and y the row in the arrays; oldx and oldy
    /// are restored when a position holds no bind.
    /// </summary>
    int x;
    int y;

    int oldx;
    int oldy;

    string ctxtChooseMenu = "ui_ctx_select_input"; 

    string ctxtBind = "ctxt_control_bind";
    string ctxtBindActive = "ui_ctx_curr_bind";
    string ctxtPressKey = "ctxt_control_press"; 

    /// <summary>
    /// Top row of the visible range; updateScroll moves it one row per call toward y.
    /// </summary>
    int scrollFocus; 
    int maxScrollDiff = 6; 

    // Start is called before the first frame update
    protected override void Start()
    {
        // Keyboard is selected first; the cursor snaps to it without a transition.
        selectedMenuOption = keyboardMenuOption;
        selectedMenuOption.Highlight();
        updateSelection();

        if (menu1Cursor)
        {
            menu1Cursor.ForceHighlight(selectedMenuOption); 
        }
    }

    protected override void UpdateCursor()
    {
        if (!enterSubMenu)
        {
            // The first menu's cursor only follows the selection while no sub menu is open.
            menu1Cursor.Highlight(selectedMenuOption); 
        }
    }

    void OnEnable()
    {
        // Each time the screen opens, it starts on the first menu with both sub menus unfocused.
        populateContextData(ctxtChooseMenu);

        if (keyboardSubMenu)
        {
            keyboardSubMenu.LoseFocus(true); 
        }
        if (gamepadSubMenu)
        {
            gamepadSubMenu.LoseFocus(true);
        }

        firstMenu.SetActive(true);
        enterSubMenu = false;
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        if (!closingMenuTitle)
        {
            // Shoot is always back and Esc only on the title screen; the button latch makes one
            // press act once.
            if (Buttons.Held("Shoot") || (TitleScreen.instance != null && Buttons.Held("Esc")))
            {
                if (!button)
                {
                    button = true;
                    // While a key is being captured for a binding, back is not handled here, so
                    // the pressed key goes to the binding.
                    if (!Buttons.IsListeningForBind())
                    {
                        if (firstMenu.activeSelf)
                        {// back to main menu
                            if (UIMenuPauseController.instance)
                            {
                                UIMenuPauseController.instance.UnPause();
                            }
                            if (TitleScreen.instance)
                            {
                                TitleScreen.instance.GainFocus(true);
                                SoundEngine.Event("MenuClose", this.gameObject);
                                closingMenuTitle = true; 
                            }
                        }
                        else
                        {// back to keyboard / gamepad selection
                            // Each sub menu decides through BackPressed whether back leaves it;
                            // only a sub menu that has control and agrees returns to the first
                            // menu.
                            if (keyboardSubMenu && keyboardSubMenu.HasControl() && keyboardSubMenu.BackPressed())
                            {
                                firstMenu.SetActive(true);
                                populateContextData(ctxtChooseMenu);
                                SoundEngine.Event("SubMenuClose", this.gameObject);
                                enterSubMenu = false;
                            }
                            if (gamepadSubMenu && gamepadSubMenu.HasControl() && gamepadSubMenu.BackPressed())
                            {
                                firstMenu.SetActive(true);
                                SoundEngine.Event("SubMenuClose", this.gameObject);
                                populateContextData(ctxtChooseMenu);
                                enterSubMenu = false;
                            }
                        }
                    }
                }
            }
            else
            {
                button = false; 
            }
        }
    }

    protected override void onUpEvent()
    {
        if (!enterSubMenu)
        {
            SoundEngine.Event("MenuNavigation", this.gameObject);
            // With only two options, up and down both swap between them.
            if (selectedMenuOption == keyboardMenuOption)
            {
                selectedMenuOption = gamepadMenuOption;
                keyboardMenuOption.DeHighlight();
            }
            else
            {
                selectedMenuOption = keyboardMenuOption;
                gamepadMenuOption.DeHighlight();
            }
            selectedMenuOption.Highlight();
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        closingMenuTitle = false; 
    }

    protected override void onDownEvent()
    {
        if (!enterSubMenu)
        {
            SoundEngine.Event("MenuNavigation", this.gameObject);
            if (selectedMenuOption == keyboardMenuOption)
            {
                selectedMenuOption = gamepadMenuOption;
                keyboardMenuOption.DeHighlight();
            }
            else
            {
                selectedMenuOption = keyboardMenuOption;
                gamepadMenuOption.DeHighlight();
            }
            selectedMenuOption.Highlight();
        }
    }

    protected override void onLeftEvent()
    {
    }

    protected override void onRightEvent()
    {
    }

    public override void GotClicked(UIButton button)
    {
        base.GotClicked(button);

        // A choice opens its sub menu and hides the first menu; clicks are ignored while a sub
        // menu is open.
        if (!enterSubMenu)
        {
            if (button == keyboardMenuOption)
            {
                Debug.Log("Keyboard");
                keyboardSubMenu.GainFocus(true);
                firstMenu.SetActive(false);
                enterSubMenu = true;
                SoundEngine.Event("MenuConfirm", this.gameObject);
            }else if(button == gamepadMenuOption)
            {
                Debug.Log("gamepad");
                gamepadSubMenu.GainFocus(true);
                firstMenu.SetActive(false);
                enterSubMenu = true;
                SoundEngine.Event("MenuConfirm", this.gameObject);
            }
        }
    }

    void updateSelection()
    {
        // A position with no bind falls back to the previous one, and scrolling is updated either
        // way.
        UIItemKeybind bind = getBindAt(x, y);
        if (bind != null)
        {
            clearSelections();
        }
        else
        {
            x = oldx;
            y = oldy; 
        }

        updateScroll(); 
    }

    void clearSelections()
    {
        for(int i = 0; i < 3; i++)
        {
            for(int j = 0; j < keyboardBinds.Length; j++)
            {
                UIItemKeybind bind = getBindAt(i, j);
            }
        }
    }

    UIItemKeybind getBindAt(int x, int y)
    {
        // Any row at or past keyboardBinds.Length, and any column other than 0 to 2, gives null.
        if(y < keyboardBinds.Length)
        {
            switch (x)
            {
                case 0:
                    // keyboard
                    return keyboardBinds[y];
                case 1:
                    // mouse
                    return mouseBinds[y];
                case 2:
                    // joypad
                    return joypadBinds[y];

            }
        }
        return null; 
    }

    protected override void onClickEvent()
    {
        if (!enterSubMenu)
        {
            // Keyboard click acts on the highlighted first-menu option only while no sub menu is
            // open.
            GotClicked(selectedMenuOption);
        }
    }

    public void MouseClicked(UIItemKeybind item)
    {
        // Searches all three arrays; if an item sits in more than one, the last match wins, so
        // joypad beats mouse and mouse beats keyboard.
        int i = 0; 
        for(i = 0; i < keyboardBinds.Length; i++)
        {
            if(keyboardBinds[i] == item)
            {
                y = i;
                x = 0;
            }
        }
        for (i = 0; i < mouseBinds.Length; i++)
        {
            if (mouseBinds[i] == item)
            {
                y = i;
                x = 1;
            }
        }
        for (i = 0; i < joypadBinds.Length; i++)
        {
            if (joypadBinds[i] == item)
            {
                y = i;
                x = 2;
            }
        }

        updateSelection(); 
    }

    void updateScroll()
    {
        
        // Scrolls by one row when y is more than maxScrollDiff rows below the top, or above it;
        // for example, scrollFocus 0 and y 7 give scrollFocus 1.
        if(y > scrollFocus + maxScrollDiff)
        {
            scrollFocus++; 
        }
        else if(y < scrollFocus)
        {
            scrollFocus--; 
        }

        // Height of the rows up to the bottom of the range, plus padding, minus mainHeight; for
        // example, padding 10+10, rows 30 and scrollFocus 1 give 20 + 30*8 - 240 = 20, and with
        // totalHeight 100 the scroll is 1 - 0.2 = 0.8.
        float remainder = (((layout.padding.top + layout.padding.bottom) + heightOfOneBox * (scrollFocus + 1 + maxScrollDiff)) - mainHeight);
        float totalHeight2 = totalHeight;

        // A zero or negative height becomes 1 so the division cannot be by zero.
        if (totalHeight2 <= 0)
        {
            totalHeight2 = 1; 
        }
        
        float scroll = 1f - (remainder / totalHeight2);

        // Only the upper end is clamped, so the value can drop below 0 when remainder is larger
        // than totalHeight2.
        if(scroll > 1)
        {
            scroll = 1; 
        }

        Debug.Log("Scroll: " + scroll + " scrollFocus: " + scrollFocus); 
    }

    void updateHeight()
    {
        totalHeight = layout.padding.top + layout.padding.bottom;

        int i = 0; 
        RectTransform rect;
        for(i = 0; i < keyboardBinds.Length; i++)
        {
            rect = keyboardBinds[i].GetComponent<RectTransform>(); 
            // heightOfOneBox ends up as the last keyboard row's height plus the layout spacing.
            heightOfOneBox = rect.rect.height + (layout.spacing);
            totalHeight += rect.rect.height + (layout.spacing);
        }

        // The final totalHeight is the root's height minus mainHeight, floored at 0 below.
        totalHeight = root.rect.height;
        totalHeight -= mainHeight;

        if(totalHeight < 0)
        {
            totalHeight = 0; 
        }
    }

    public void Refresh()
    {
        int i = 0; 
        // Null entries are skipped in each of the three arrays.
        for (i = 0; i < keyboardBinds.Length; i++)
        {
            if (keyboardBinds[i])
            {
                keyboardBinds[i].Refresh();
            }
        }
        for(i = 0; i < mouseBinds.Length; i++)
        {
            if (mouseBinds[i])
            {
                mouseBinds[i].Refresh();
            }
        }
        for (i = 0; i < joypadBinds.Length; i++)
        {
            if (joypadBinds[i])
            {
                joypadBinds[i].Refresh();
            }
        }
    }
}

/*
 * Runs a shop screen where the player picks a stat upgrade from a grid and pays for it with the
 * inventory currency. Opening the object fades in a background and scales the panels up along a
 * curve. It also raises the virtual camera's priority and pauses player input. Closing reverses
 * this with tweens at double speed, then deactivates the object once the camera timer runs out. Up
 * and down move the highlight by one row, and confirming opens a prompt that ends in purchase or
 * cancel. The canMove flag is false while the prompt is open or the menu is closing, and back
 * input then closes the prompt instead of the menu, or does nothing while it closes.
 */
using UnityEngine;
using InControl;
using Cinemachine;
using UnityEngine.UI;
using TMPro;

public class UIMenuStatUpgrades : UIMenu
{
    /// <summary>
    /// Cells in row-major order; up and down step by columnCount, so columnCount has to match the
    /// layout on screen.
    /// </summary>
    public UI_StatUpgrade[] grid;
    int index = 0; // Currently highlighted index

    // Row/column counts must be manually set on the editor. If misaligned, shit will happen
    public int rowCount;
    public int columnCount;

    /// <summary>
    /// Stays -1 until the first highlight, so updateIndex knows whether there is a previous cell to
    /// dehighlight.
    /// </summary>
    private int oldIndex = -1;
    private bool open = false;

    private float scaleTween;
    public AnimationCurve scaleCurve;
    public RectTransform panels;

    [Tooltip("Display the user's current collected money")]
    public UICollectableCell currentCurrency;
    public TMP_Text playerLevel;

    [Tooltip("Cost of the upgrade")]
    public UICollectableCell currencyCost;

    [Tooltip("Words that appear when your currency is invalid")]
    public TMP_Text soldOutText;

    public UIPrompt promptConfirm;
    public Image bg;

    Vector3 shakeLocalPos;
    /// <summary>
    /// Flipped every frame during a shake so the offset alternates left and right.
    /// </summary>
    private float rFlip = 1f;

    public CinemachineVirtualCamera cam;

    private Color bgColor = new Color(0, 0, 0, 0);

    public UICount soulCount;

    private bool buttonDown;

    private void OnEnable()
    {
        canMove = true;
        open = true;
        scaleTween = 0;

        SoundEngine.Event("MenuOpen", gameObject);
        UI_Control.HideUI();

        panels.gameObject.SetActive(true);

        if (cam)
        {
            // Priority 100 makes this virtual camera the live one, and depth of field is pointed
            // at what it looks at.
            cam.Priority = 100;
            if(cam.LookAt != null && PostprocessingControl.instance)
            {
                PostprocessingControl.instance.SetFocusPoint(cam.LookAt, 100);
            }
        }

        PlayerGlobal.instance.PauseInput_Cutscene();

        // Every open starts the highlight on the first cell.
        index = 0;

        if (oldIndex >= 0)
            grid[oldIndex].DeHighlight();

        grid[index].Highlight();
        oldIndex = index;

        checkCurrency();
    }

    protected override void Update()
    {
        // Hides all counters each frame and then shows only the soul count, so other counters stay
        // hidden while this menu is up.
        UICount.ForceHideAll();
        if (soulCount)
        {
            soulCount.Show(1f);
        }

        base.Update();

        if (open)
        {
            if (bg)
            {
                if (bgColor.a < 1)
                {
                    // Unscaled time keeps the fade running when timeScale is zero; alpha goes from
                    // 0 to 1 in tweenTime, which is 0.2 s.
                    bgColor.a += Time.unscaledDeltaTime / tweenTime;
                }
                bg.color = bgColor;
            }

            if(scaleTween < 1)
            {
                scaleTween += Time.unscaledDeltaTime / tweenTime;
            }

            // scaleTween can pass 1 by one frame's step; the curve turns it into the panel scale.
            panels.localScale = Vector3.one * scaleCurve.Evaluate(scaleTween);
        }
        else
        {
            if (camTimer > 0)
            {
                camTimer -= Time.unscaledDeltaTime;
                if(camTimer <= 0)
                {
                    // The focus point is cleared only if it still points at this camera's target,
                    // so a focus set elsewhere in the meantime is kept.
                    if (cam && cam.LookAt != null && PostprocessingControl.instance && PostprocessingControl.instance.GetFocusPoint() == cam.LookAt)
                    {
                        PostprocessingControl.instance.SetFocusPoint(null, 100f);
                    }
                    gameObject.SetActive(false);
                }
            }

            if (bg)
            {
                if (bgColor.a > 0)
                {
                    bgColor.a -= Time.unscaledDeltaTime / tweenTime * 2;
                }
                bg.color = bgColor;
            }
 
            // Closing shrinks at twice the opening speed and linearly, without the curve, clamped
            // at 0.
            scaleTween -= Time.unscaledDeltaTime / tweenTime *2;
            if(scaleTween <= 0)
            {
                scaleTween = 0;
            }

            panels.localScale = Vector3.one * scaleTween;
        }

        if(shakeTimer > 0)
        {
            shakeTimer -= Time.unscaledDeltaTime;
            if(shakeTimer <= 0)
            {
                shakeTimer = 0;
            }

            // The offset shrinks with the timer: with 0.25 s left it is 20 * 0.25 = 5 units, and
            // its sign alternates each frame.
            transform.localPosition = shakeLocalPos + (Vector3.right * 20 * shakeTimer * rFlip);
            rFlip *= -1;
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        // Marks the pause controller's press as handled so it is not also taken as a pause toggle;
        // buttonDown lets the back action fire once per press.
        if (Buttons.Held("Esc"))
        {
            if(UIMenuPauseController.instance)
            {
                UIMenuPauseController.instance.ForceEscPressed();
            }

            if (!buttonDown)
            {
                onBackEvent();
                buttonDown = true;
            }
        }
        else
        {
            buttonDown = false;
        }
    }

    float tweenTime = 0.2f;

    protected override void Start()
    {
        // Rest position that the shake offsets from.
        shakeLocalPos = transform.localPosition;
        base.Start();
        updateIndex();
    }

    bool canMove = true;

    protected override void onClickEvent()
    {
        // Clicks are ignored until the opening tween has reached full scale.
        if (scaleTween >= 1)
        {
            Debug.Log("PROMPT");
            base.onClickEvent();
            OpenPrompt_Confirm();
        }
    }

    protected override void onLeftEvent()
    {
        if (!canMove)
            return;
    }

    protected override void onRightEvent()
    {
        if (!canMove)
            return;
    }

    private float camTimer = 0;
    private UIPrompt currentPrompt = null;

    protected override void onUpEvent()
    {
        if (!canMove)
            return;

        // Moves up one row; from the top row the step is undone and no sound plays, e.g. with 3
        // columns index 1 becomes -2, then 1 again.
        index -= columnCount;
        if (index < 0)
        {
            index += columnCount;
        }
        else
        {
            SoundEngine.Event("MenuNavigation", gameObject);
        }
        updateIndex();
    }

    protected override void onDownEvent()
    {
        if (!canMove)
            return;

        // Moves down one row unless that passes the last cell, e.g. 5 cells in 3 columns: index 3
        // becomes 6, then 3 again.
        index += columnCount;
        if (index >= grid.Length)
        {
            index -= columnCount;
        }else
        {
            SoundEngine.Event("MenuNavigation", gameObject);
        }
        updateIndex();
    }

    protected override void onBackEvent()
    {
        // canMove is false while the confirm prompt is open, so back then cancels the purchase
        // instead of closing the menu.
        if (canMove)
        {
            base.onBackEvent();

            if (UIMenuPauseController.instance)
            {
                UIMenuPauseController.instance.SetCanPause(true);
            }

            open = false;
            PlayerGlobal.instance.UnPauseInput_Cutscene();
            Debug.Log("CLOSE UPGRADE MENU");
            SoundEngine.Event("MenuClose", gameObject);
            UI_Control.ShowUI();

            // With a camera, deactivation waits one second in Update while priority 0 hands
            // control back to other cameras.
            if (cam)
            {
                cam.Priority = 0;
                camTimer = 1f;
            }
            else
            {
                LoseFocus();
            }

            // Blocks navigation while the closing tween runs.
            canMove = false;
        }
        else if (open)
        {
            ClosePrompt_Confirm(false);
        }
    }

    void updateIndex()
    {
        if (oldIndex >= 0)
            grid[oldIndex].DeHighlight();

        grid[index].Highlight();
        oldIndex = index;

        checkCurrency();
    }

    private void checkCurrency()
    {
        // A maxed cell shows the sold-out text and returns before the level and cost are written.
        if (grid[index].IsMax())
        {
            currencyCost.gameObject.SetActive(false);
            soldOutText.gameObject.SetActive(true);
            return;
        }
        else
        {
            currencyCost.gameObject.SetActive(true);
            soldOutText.gameObject.SetActive(false);
            populateContextData("ctx_upgrades_buy");
        }

        if(playerLevel)
        {
            playerLevel.text = Inventory.GetPlayerLevel().ToString();
        }
        // The cost comes from the cell's current level, looked up through Inventory.
        currencyCost.counter.text = Inventory.GetCostPerLevel(grid[index].GetCurrentLevel()).ToString();
    }

    // When button is pressed
    public override void GotClicked(UIButton button)
    {
        // If it's YES
        if (button.name == "UI_YES")
        {
            purchase();
        }
        else if (button.name == "UI_NO")
        // If it's NO
        {
            cancel();
        }
        else
        {
            // Clicking the cell that is already highlighted acts as confirm; clicking another cell
            // only moves the highlight.
            for (int i = 0; i < grid.Length; i++)
            {
                if(grid[i] == button)
                {
                    if(index == i)
                    {
                        onClickEvent();
                        return;
                    }

                    index = i;
                    updateIndex();
                    return;
                }
            }
        }
    }

    public void OpenPrompt_Confirm()
    {
        Debug.Log("OPEN CONFIRM");

        bool maxedOutLvl = grid[index].IsMax();

        // The prompt opens only when an inventory exists, the cell is below max level and the soul
        // count covers the cost; otherwise a refusal sound plays and the menu shakes.
        if (Inventory.instance && Inventory.GetCostPerLevel(grid[index].GetCurrentLevel()) <= Inventory.instance.GetSoulCount() && !maxedOutLvl)
        {
            SoundEngine.Event("MenuSelect", gameObject);
            currentPrompt = promptConfirm;
            promptConfirm.GainFocus();
            canMove = false;
            populateContextData("ctx_upgrades_confirm");
        }
        else
        {
            SoundEngine.Event("MenuSelectNotPossible", gameObject);
            ShakeMenu();
        }
    }

    float shakeTimer = 0;

    void ShakeMenu()
    {
        shakeTimer = 0.25f;
    }

    public void ClosePrompt_Confirm(bool value)
    {
        // Called from onBackEvent while the prompt is open; true buys and false cancels.
        if (currentPrompt == promptConfirm)
        {
            currentPrompt = null;
        }

        promptConfirm.LoseFocus();

        Debug.Log("CLOSE EXIT TO TITLE PROMPT: " + value);
        canMove = true;

        if (value)
        {
            purchase();
        }
        else
        {
            cancel();
        }
    }

    // Used for UIPROMPT class
    public override void Close(string id, bool value)
    {
        // Prompts report by id; only "confirm" is handled here.
        if (id == "confirm")
        {
            promptConfirm.LoseFocus();
            if (value)
            {
                purchase();
            }
            else
            {
                cancel();
            }
        }
    }

    private void purchase()
    {
        Debug.Log("PURCHASED UPGRADE");
        canMove = true;
        promptConfirm.LoseFocus();
        populateContextData("ctx_upgrades_none");

        InventoryItem item = Inventory.instance.GetItem("currency");
        // The currency stack is checked against the level cost again, so a purchase reached from
        // the YES button still needs enough money.
        if (item)
        {
            int price = Inventory.GetCostPerLevel(grid[index].GetCurrentLevel());

            if (item.stackCount >= price)
            {
                Debug.Log("Enough money, can buy");

                grid[index].Purchase();

                // After buying, the player re-reads upgrades and the currency display is
                // refreshed.
                PlayerGlobal.instance.CheckUpgrades();

                if (currentCurrency)
                {
                    currentCurrency.UpdateValues();
                }
            }
            else
            {
                Debug.Log("Not enough money");

            }
        }
        // Refreshes the cost and sold-out state, since the cell's level may have changed.
        checkCurrency();
    }

    private void cancel()
    {
        Debug.Log("CANCEL PURCHASE");
        // Gives navigation back and restores the buy context hints.
        canMove = true;
        promptConfirm.LoseFocus();
        populateContextData("ctx_upgrades_buy");
    }
}

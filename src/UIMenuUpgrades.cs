/*
 * Runs a shop for one-time upgrades laid out in a grid, where each cell carries its own fixed
 * currency cost. Enabling the object scales the panels in along a curve. Backing out unpauses
 * player input and shrinks the panels at double speed until the object deactivates itself. All
 * four directions move the highlight, and each move refreshes the cost and context hints.
 * Confirming opens a prompt whose answer leads to purchase or cancel. canMove is false while the
 * prompt is open, and back input then cancels the prompt instead of closing the menu.
 */
using UnityEngine;
using InControl;

public class UIMenuUpgrades : UIMenu
{
    /// <summary>
    /// Cells in row-major order; up and down step by columnCount.
    /// </summary>
    public UI_UpgradeCell[] grid;
    int index = 0; //The currently highlighted index

    //Row/column counts must be manually set on the editor. If misaligned, shit will happen
    public int rowCount;
    public int columnCount;

    /// <summary>
    /// Stays -1 until the first highlight, so there is no previous cell to dehighlight.
    /// </summary>
    private int oldIndex = -1;
    private float tweenTime = 0.2f;
    private bool canMove = true;
    private bool open = false;

    private float scaleTween;
    public AnimationCurve scaleCurve;
    public RectTransform panels;

    [Tooltip("Display the user's current collected money")]
    public UICollectableCell currentCurrency;

    [Tooltip("Cost of the upgrade")]
    public UICollectableCell currencyCost;

    public UIPrompt promptConfirm;
    private UIPrompt currentPrompt;

    private void OnEnable()
    {
        canMove = true;
        open = true;
        scaleTween = 0;

        SoundEngine.Event("MenuOpen", gameObject);
    }

    protected override void Update()
    {
        base.Update();

        if (open)
        {
            if(scaleTween < 1)
            {
                scaleTween += Time.unscaledDeltaTime / tweenTime;
            }

            // The curve maps tween progress to panel scale; progress can pass 1 by one frame's
            // step.
            panels.localScale = Vector3.one * scaleCurve.Evaluate(scaleTween);
        }
        else
        {
            // Closing is linear and twice as fast; at scale 0 the object deactivates, and the next
            // OnEnable starts opening again.
            scaleTween -= Time.unscaledDeltaTime / tweenTime *2;
            panels.localScale = Vector3.one * scaleTween;

            if(scaleTween <= 0)
            {
                scaleTween = 0;
                gameObject.SetActive(false);
            }
        }
    }

    protected override void Start()
    {
        base.Start();
        updateIndex();
    }

    protected override void onClickEvent()
    {
        base.onClickEvent();

        OpenPrompt_Confirm();
    }

    protected override void onLeftEvent()
    {
        if (!canMove)
            return;

        // Left and right clamp at the ends instead of wrapping, and they cross row boundaries:
        // right from the last cell of row 0 lands on the first cell of row 1.
        index--;
        if (index < 0)
        {
            index = 0;
        }
        updateIndex();
    }

    protected override void onRightEvent()
    {
        if (!canMove)
            return;

        index++;
        if (index >= grid.Length)
        {
            index = grid.Length-1;
        }
        updateIndex();
    }

    protected override void onUpEvent()
    {
        if (!canMove)
            return;

        // Moves up one row, undone above the first row, e.g. with 4 columns index 2 becomes -2,
        // then 2 again.
        index -= columnCount;
        if (index < 0)
        {
            index += columnCount;
        }
        updateIndex();
    }

    protected override void onDownEvent()
    {
        if (!canMove)
            return;

        // Moves down one row, undone when that passes the last cell.
        index += columnCount;
        if (index >= grid.Length)
        {
            index -= columnCount;
        }
        updateIndex();
    }

    protected override void onBackEvent()
    {
        // While the prompt is open canMove is false, so back cancels the purchase instead of
        // closing.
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
        }else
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
        // Locked or owned cells hide the cost and show no-action hints; the cost text is still
        // written below.
        if (grid[index].IsLocked() || grid[index].IsPurchased())
        {
            currencyCost.gameObject.SetActive(false);
            populateContextData("ctx_upgrades_none");
        }
        else
        {
            currencyCost.gameObject.SetActive(true);
            populateContextData("ctx_upgrades_buy");
        }

        currencyCost.counter.text = grid[index].currencyCost.ToString();
    }

    //When button is pressed
    public override void GotClicked(UIButton button)
    {
        //If it's YES
        if (button.name == "UI_YES")
        {
            purchase();
        }else if (button.name == "UI_NO")
        //If it's NO
        {
            cancel();
        }
        else
        {
            // Clicking a cell only moves the highlight to it.
            for (int i = 0; i < grid.Length; i++)
            {
                if(grid[i] == button)
                {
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

        // The prompt is refused only for cells already purchased; lock state is not checked here.
        if (!grid[index].IsPurchased())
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
        }
    }

    public void ClosePrompt_Confirm(bool value)
    {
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

    //Used for UIPROMPT class
    public override void Close(string id, bool value)
    {
        // Only the prompt with id "confirm" is handled.
        if(id == "confirm")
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
        if (item)
        {
            // The price is the cell's own currencyCost, and the stack is compared against it again
            // before Purchase is called.
            int price = grid[index].currencyCost;

            if (item.stackCount >= price)
            {
                Debug.Log("Enough money, can buy");

                grid[index].Purchase();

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
        // Refreshes the cost and hints, since the cell may now be purchased.
        checkCurrency();
    }

    private void cancel()
    {
        Debug.Log("CANCEL PURCHASE");
        canMove = true;
        promptConfirm.LoseFocus();
        populateContextData("ctx_upgrades_buy");
    }
}

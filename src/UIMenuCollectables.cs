/*
 * Navigates a grid of UIButton cells, highlighting one index at a time. The context help shown
 * depends on whether the selected cell holds an item. Left and right wrap within a row through
 * hard-coded index remaps. Up and down step by columnCount and wrap over four rows. A click jumps
 * straight to the clicked cell. While the game is paused, a fresh press of Shoot unpauses it.
 */
using UnityEngine;
using UnityEngine.UI;
using InControl;

public class UIMenuCollectables : UIMenu
{
    int index = 0;
    public UIButton[] grid;
    public int rowCount;
    public int columnCount;
    int oldIndex = -1;

    protected override void Start()
    {
        base.Start();
        itemInfoTextArea.isRightToLeftText = false;
        itemNameTextArea.isRightToLeftText = false;
        // The grid is refilled from the children in hierarchy order, which the index arithmetic
        // below depends on.
        grid = GetComponentsInChildren<UIButton>();
        updateIndex();
    }

    protected override void OnEnable()
    {
        populateContextData("ctxt_trinkets");
        base.OnEnable();

        // OnEnable can run before Start has filled the grid, so an empty grid skips the highlight.
        if ((grid == null) || (grid.Length == 0)){
            return;
        }
        updateIndex();
    }

    protected override void Update()
    {
        base.Update();
        if (!HasControl()) return;
        if (Time.timeScale <= 0)
        {
            if (Buttons.Held("Shoot"))
            {
                // Unpausing happens only when the button is not already flagged as down. The flag
                // is cleared once Shoot is released.
                if (!IsButtonDown())
                {
                    UIMenuPauseController.instance.UnPause();
                }
            }
            else
            {
                SetButtonDown(false);
            }
        }
    }

    protected override void onLeftEvent()
    {
        // Moving left past the start of a row lands on its end. From 0 the index becomes -1 and is
        // remapped to 5, and from 6 it becomes 5 and is remapped to 11.
        index--;
        if (index < 0)
        {
            index = 5;
        }
        else if (index == 5)
        {
            index = 11;
        }
        else if (index == 11)
        {
            index = 17;
        }
        else if (index == 17)
        {
            index = 23;
        }

        updateIndex();
        SoundEngine.Event("MenuNavigation", this.gameObject);
    }

    protected override void onRightEvent()
    {
        // Moving right past the end of a row lands on its start. From 5 the index becomes 6 and is
        // remapped to 0, and stepping past the last cell jumps to 18.
        index++;
        if (index >= grid.Length)
        {
            index = 18;
        }else if(index == 18){
            index = 12;
        }else if(index == 12){
            index = 6;
        }else if(index == 6){
            index = 0;
        }

        updateIndex();
        SoundEngine.Event("MenuNavigation", this.gameObject);
    }

    protected override void onUpEvent()
    {
        index -= columnCount;
        if (index < 0)
        {
            // For example, with columnCount 6, moving up from index 2 gives -4, which wraps to 20.
            index += columnCount*4;
        }
        updateIndex();
        SoundEngine.Event("MenuNavigation", this.gameObject);
    }

    protected override void onDownEvent()
    {
        index += columnCount;
        if (index >= grid.Length)
        {
            index -= columnCount*4;
        }
        updateIndex();
        SoundEngine.Event("MenuNavigation", this.gameObject);
    }

    void updateIndex()
    {
        Debug.Log("updateIndex: " + index);
        // oldIndex starts at -1, so the first call has nothing to de-highlight.
        if (oldIndex >= 0){
            grid[oldIndex].DeHighlight();
        }
        grid[index].Highlight();
        oldIndex = index;

        UICollectableCell cell = grid[index].GetComponent<UICollectableCell>();
        if (cell)
        {
            if (cell.HasItem())
            {
                populateContextData("ctxt_trinkets_active");
                // Returns here so the inactive text below does not overwrite the active text.
                return;
            }
        }
        populateContextData("ctxt_trinkets");
    }

    public override void GotClicked(UIButton button)
    {
        for (int i = 0; i < grid.Length; i++){
            if (grid[i] == button)
            {
                // The navigation sound plays only when the selection actually changes. Buttons not
                // in the grid are ignored.
                if (index != i)
                {
                    SoundEngine.Event("MenuNavigation", this.gameObject);
                }
                index = i;
                updateIndex();
                return;
            }
        }
    }
}

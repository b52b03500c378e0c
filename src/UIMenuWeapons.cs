/*
 * Lets the player browse weapons while the game is paused and shows the highlighted weapon's
 * stats. The button grid is collected from child objects at Start. On enable, the highlight jumps
 * to the weapon stored in the save data. Left and right cycle through the first three cells, up
 * and down move by columnCount, and confirm calls the highlighted button's Clicked. SetWeaponStats
 * fills the stat texts from the item's weapon prefab, and holding Shoot while time is stopped
 * unpauses the game.
 */
using UnityEngine;
using InControl;
using TMPro;

public class UIMenuWeapons : UIMenu
{
    public UIButton[] grid;
    int index = 0; //The currently highlighted index

    //Row/column counts must be manually set on the editor. If misaligned, shit will happen
    public int rowCount;
    public int columnCount;

    private int oldIndex = -1;

    public TMP_Text statDamage;
    public TMP_Text statSpeed;
    public TMP_Text statRange;
    public TMP_Text statSwings;

    public GameObject statWindow;

    protected override void Start()
    {

        //Automatically figure out children
        base.Start();
        // Replaces any grid set in the editor with the child UIButtons in hierarchy order.
        grid = GetComponentsInChildren<UIButton>();
        updateIndex();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        updateIndex();
        populateContextData("ctx_weapons");
        highlightCurrentWeapon();
    }

    private void highlightCurrentWeapon()
    {
        string currentWeapon = GameSave.GetSaveData().GetWeaponId();

        // With no stored weapon the highlight stays where it was; otherwise the first cell whose
        // UIWeaponCell id matches is chosen.
        if (currentWeapon != "")
        {
            for (int i = 0; i < grid.Length; i++)
            {
                UIWeaponCell iCell = grid[i].GetComponent<UIWeaponCell>();
                if(iCell != null)
                {
                    if(iCell.itemId == currentWeapon)
                    {
                        index = i;
                        updateIndex();
                        return;
                    }
                }
            }
        }
    }

    protected override void Update()
    {
        base.Update();
        if(Time.timeScale <= 0)
        {
            if(Buttons.Held("Shoot"))
            {
                UIMenuPauseController.instance.UnPause();
            }
        }
    }

    protected override void onLeftEvent()
    {
        // Left cycles 2, 1, 0, 2 and jumps from 3 to 0, e.g. index 0 becomes -1, then 2.
        if(index == 3)
        {
            index = 0;
        }else
        {
            index--;
        }

        if (index < 0)
        {
            index = 2;
        }
        updateIndex();
        SoundEngine.Event("MenuNavigation", gameObject);
    }

    protected override void onRightEvent()
    {
        // Right cycles 0, 1, 2, 0; past the last cell the index goes to 2.
        index++;
        if (index == 3)
        {
            index = 0;
        }


        if (index >= grid.Length)
        {
            index = 2;
        }
        updateIndex();

        SoundEngine.Event("MenuNavigation", gameObject);
    }

    protected override void onUpEvent()
    {
        index -= columnCount;
        if (index < 0)
        {
            index += columnCount;
        }
        updateIndex();

        SoundEngine.Event("MenuNavigation", gameObject);
    }

    protected override void onDownEvent()
    {
        // Down clamps to the last cell, while up undoes the step instead.
        index += columnCount;
        if (index >= grid.Length)
        {
            index = grid.Length-1;
        }
        updateIndex();

        SoundEngine.Event("MenuNavigation", gameObject);
    }

    protected override void onClickEvent()
    {
        grid[index].Clicked();
    }

    void updateIndex()
    {
        if (oldIndex >= 0)
            grid[oldIndex].DeHighlight();

        grid[index].Highlight();
        oldIndex = index;
    }

    //When button is pressed
    public override void GotClicked(UIButton button)
    {
        for (int i = 0; i < grid.Length; i++)
        {
            if (grid[i] == button)
            {
                // The sound plays only when the highlight actually changes.
                if (index != i)
                {
                    SoundEngine.Event("MenuNavigation", gameObject);
                }

                index = i;
                updateIndex();
            }
        }
    }

    public override void ClearLockSelection(UIButton button)
    {
        // Releases the lock on every button except the one passed in.
        for(int i=0; i<grid.Length; i++)
        {
            if(grid[i] != button)
            {
                grid[i].DisengageLock();
            }
        }
    }

    public void SetWeaponStats(InventoryItem item)
    {
        if (item)
        {
            _Weapon prefab = item.prefab.GetComponent<_Weapon>();
            if(prefab)
            {
                statWindow.SetActive(true);
                Debug.Log("STATS: GOT PREFAB DATA");
                statDamage.text = prefab.baseDamage.ToString();
                // Swings are how many times stamina fits into 3, truncated: stamina 0.75 gives 4,
                // and 0.8 gives 3.75, shown as 3.
                statSwings.text = ((int)(3 / prefab.stamina)).ToString();
                statSpeed.text = prefab.slashTime.ToString();
                statRange.text = prefab.slashRadius.ToString();
            }else
            {
                Debug.Log("STATS: CANT GET PREFAB DATA");
            }
        }
        else
        {
            // A null item hides the window; a prefab without _Weapon leaves the window as it was.
            statWindow.SetActive(false);
            Debug.Log("stats: Item is void");
        }
    }
}

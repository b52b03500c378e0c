/*
 * Shows one of several menu pages at a time, with optional tabs. menuIndex picks the page, and
 * selectMenu takes focus from every page, gives it to the chosen one and highlights the matching
 * tab if one exists. Menu-left and menu-right step menuIndex with wraparound, and tab clicks go
 * through SetTab. Gaining focus also pauses the player's input.
 */
using UnityEngine;
using TheGameWithin;

public class UIMenuController : UIObject
{
    protected int minMenus = 1;

    public UIObject[] menus;
    public Transform root;
    public bool stopPlayerInput;
    /// <summary>
    /// Index into menus for the page that currently has focus.
    /// </summary>
    protected int menuIndex;
    public TitleScreen titleScreenMenu;
    public GameObject tabsObject; 

    public string menuChangePageSound = "MenuChangePage";

    UITransition_Mover uiTransMover;
    public UIObject consoleOptionsMenu;
    public UITab[] tabs;

    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
        // Focus comes first so player input is paused before the first page is shown.
        gainFocus();

        selectMenu(0);
    }

    /// <summary>
    /// Cuts the pages down to the single console options menu, keeping the second off-screen
    /// position as its only one, then destroys both tabs and the tab bar; this needs at least two
    /// menus, tabs and off-screen positions.
    /// </summary>
    void setTitlescreenConsoleMode()
    {// swap pause options for console version of options menu
        uiTransMover = GetComponent<UITransition_Mover>();

        Destroy(menus[1].gameObject);

        menus = new UIObject[1];
        menus[0] = consoleOptionsMenu;

        if (uiTransMover)
        {
            uiTransMover.objectToMove = new RectTransform[1];
            uiTransMover.objectToMove[0] = consoleOptionsMenu.GetComponent<RectTransform>();

            RectTransform temp = uiTransMover.offScreenPos[1];
            uiTransMover.offScreenPos = new RectTransform[1];
            uiTransMover.offScreenPos[0] = temp;

            // The mover's arrays were just replaced, so it is told to rebuild from them.
            uiTransMover.ForceReInit(); 
        }

        // tabs
        Destroy(tabs[0].gameObject);
        Destroy(tabs[1].gameObject);
        tabs = new UITab[0];
        Destroy(tabsObject);
        if (titleScreenMenu)
        {
            // The title screen's options link is pointed at the console menu, because the old
            // second page was destroyed.
            titleScreenMenu.optionsMenu = consoleOptionsMenu.GetComponent<UIMenuOptions>(); 
        }
    }

    protected override void onMenuLeftEvent()
    {
        Debug.Log("MENU LEFT"); 
        // An empty page list would make the wraparound below produce -1, so the event is dropped.
        if(menus.Length == 0)
        {
            return; 
        }

        base.onMenuLeftEvent();

        // Wraps to the last page; for example, with 3 pages, 0 becomes -1 and then 2.
        menuIndex--; 
        if(menuIndex < 0)
        {
            menuIndex = menus.Length - 1; 
        }

        selectMenu(menuIndex);
        SoundEngine.Event(menuChangePageSound, this.gameObject);
    }

    protected override void onMenuRightEvent()
    {
        Debug.Log("MENU RIGHT"); 
        if (menus.Length == 0)
        {
            return;
        }

        base.onMenuRightEvent();

        menuIndex++;
        // Wraps to the first page; for example, with 3 pages, 2 becomes 3 and then 0.
        if (menuIndex >= menus.Length)
        {
            menuIndex = 0;
        }

        selectMenu(menuIndex);
        SoundEngine.Event(menuChangePageSound, this.gameObject);
    }

    /// <summary>
    /// index must be valid for menus; a tab is highlighted only when one exists at that index, so
    /// with no tabs none is highlighted.
    /// </summary>
    protected virtual void selectMenu(int index)
    {
        int i = 0;
        for (i = 0; i < menus.Length; i++)
        {
            menus[i].LoseFocus(true);
        }

        menus[index].GainFocus(true);

        for (int j = 0; j < tabs.Length; j++)
        {
            tabs[j].DeHighlight();
        }
        if (index < tabs.Length)
        {
            tabs[index].Highlight();
        }

        Debug.Log("SELECT MENU: " + index); 
    }



    public void ClickedTab(UITab tab)
    {
    }

    protected override void onBackEvent()
    {
    }

    void OnDisable()
    {
        Debug.Log("Menu disabled"); 
    }

    protected override void gainFocus()
    {
        base.gainFocus();

        if (PlayerGlobal.instance)
        {
            // Opening this menu stops player input through PlayerGlobal when it exists.
            PlayerGlobal.instance.PauseInput(); 
        }
    }

    /// <summary>
    /// The first tab's highlightSound is read before selectMenu and written back after it, so
    /// anything selectMenu's Highlight call does to that field is undone.
    /// </summary>
    public void ResetTabs()
    {
        menuIndex = 0;
        string param = ""; 
        if(tabs != null && tabs.Length > 0 && tabs[0] != null)
        {
            param = tabs[0].highlightSound;
        }
        selectMenu(0);
        if (tabs != null && tabs.Length > 0 && tabs[0] != null)
        {
            tabs[0].highlightSound = param;
        }
    }

    public virtual void UpdateVisuals()
    {
        // extend
    }

    /// <summary>
    /// The page-change sound plays before the search, so it plays even when the tab is not in tabs.
    /// </summary>
    public void SetTab(UITab tabClicked)
    {
        SoundEngine.Event(menuChangePageSound, this.gameObject);
        for(int i = 0; i < tabs.Length; i++)
        {
            if(tabs[i] == tabClicked)
            {
                menuIndex = i;
                selectMenu(menuIndex);
                return; 
            }
        }
    }
}

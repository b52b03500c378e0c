/*
 * Runs an options page as a grid of buttons plus three yes/no prompts: exit to title, quit the
 * game and confirm a resolution change. Up and down move an index through the grid, and
 * updateIndex turns that index into highlight and context-text changes; left, right and click are
 * passed on to the selected button. Graphics toggles are cached in a dictionary that init fills
 * once from GameConfig, and Toggle and GetToggleState call init themselves so they work even
 * before Start runs. Opening a prompt sets currentPrompt and clears canMove, which blocks grid
 * input until the matching ClosePrompt method runs. FixedUpdate handles the back input and, after
 * a confirmed exit to title, waits for the fade to finish before loading the title scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TheGameWithin
{
    public class UIMenuOptions : UIMenu
    {
        /// <summary>
        /// Buttons laid out row by row with columnCount per row, since up and down step the index
        /// by columnCount; ctxt needs an entry for every position in this array.
        /// </summary>
        public UIButton[] grid;
        /// <summary>
        /// Context-text keys, one per grid position, passed to populateContextData when that
        /// position is selected.
        /// </summary>
        public string[] ctxt;
        int index;
        /// <summary>
        /// -1 means nothing has been highlighted yet, so the first updateIndex skips the
        /// DeHighlight call.
        /// </summary>
        int oldIndex = -1;

        public int rowCount;
        public int columnCount;

        bool isOnConsole = false;

        bool didInit = false;

        /// <summary>
        /// Edge latch for the back input, so a held button acts once and can act again only after
        /// it is released.
        /// </summary>
        bool button;

        Dictionary<string, bool> toggleStates = new Dictionary<string, bool>();

        /// <summary>
        /// False while a prompt is open, and also after a confirmed exit to title so the grid stays
        /// locked during the fade.
        /// </summary>
        bool canMove = true; 

        /// <summary>
        /// The prompt now open, or null when none is; every ClosePrompt method does nothing unless
        /// its own prompt is the current one.
        /// </summary>
        UIPrompt currentPrompt;

        public UIPrompt promptExitToMenu;
        /// <summary>
        /// Set once exit to title is confirmed; FixedUpdate loads the title scene once the fade has
        /// finished.
        /// </summary>
        bool returnToTitleFlag;

        public UIPrompt promptExitGame;

        public UIPrompt promptResolution;
        /// <summary>
        /// Resolution and refresh rate from before the last SetResolution, restored if the
        /// resolution prompt is declined.
        /// </summary>
        int oldResX;
        int oldResY;
        int oldRefresh; 

        /// <summary>
        /// Set after back has handed focus to the title screen, so later back presses are ignored
        /// until OnDisable clears it.
        /// </summary>
        bool closingMenuTitle; 

        /// <summary>
        /// Seeds the toggles first, then snaps the cursor onto the first grid entry with no
        /// transition.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            init();

            if(cursor && grid[0] != null)
            {
                cursor.ForceHighlight(grid[0]);
            }
        }

        /// <summary>
        /// Calls updateIndex before seeding, which highlights grid[index] (0 on first use) and
        /// shows its context text.
        /// </summary>
        void init()
        {
            if (!didInit)
            {
                updateIndex();

                // Dictionary.Add throws on a key that is already present, so the didInit guard is
                // what keeps this seeding to one pass even though Toggle and GetToggleState also
                // call init.
                didInit = true;
                toggleStates.Add("aa", GameConfig.GetBool("aa"));
                toggleStates.Add("ao", GameConfig.GetBool("ao"));
                toggleStates.Add("dof", GameConfig.GetBool("dof"));
                toggleStates.Add("reflections", GameConfig.GetBool("reflections"));

                toggleStates.Add("fullscreen", GameConfig.GetBool("fullscreen"));
                toggleStates.Add("vsync", GameConfig.GetBool("vsync"));

                // enable / disable
                if(PostprocessingControl.instance)
                {
                    // Only applied when PostprocessingControl exists, and fullscreen sits inside
                    // the same check; vsync and reflections are stored here but not applied.
                    PostprocessingControl.instance.SetAAState(toggleStates["aa"]);
                    PostprocessingControl.instance.SetAOState(toggleStates["ao"]);
                    PostprocessingControl.instance.SetDofState(toggleStates["dof"]);
                    Screen.fullScreen = toggleStates["fullscreen"]; 
                }
            }
        }

        void OnEnable()
        {
            // index is kept between openings, so the context text matches the entry that was
            // selected last time.
            populateContextData(ctxt[index]);

        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Any prompt still open is closed as declined, so a pending resolution change reverts;
            // clearing closingMenuTitle lets back work again the next time the menu opens.
            leaveMenuClosePrompts();
            closingMenuTitle = false;
        }

        protected override void UpdateCursor()
        {

            if (cursor)
            {
                // Moves the shared cursor to whichever grid entry index points at.
                cursor.Highlight(grid[index]);
            }

        }

        protected override void FixedUpdate()
        {
            // While an exit is pending, all other handling is skipped; the scene changes on the
            // first tick after UIFader reports that it is not fading, and if no UIFader exists the
            // wait goes on.
            if (returnToTitleFlag)
            {// wait till fading finished to scene load...
                if (UIFader.instance)
                {
                    if (!UIFader.instance.IsFading())
                    {
                        GameSceneManager.ReturnToTitle();
                        returnToTitleFlag = false;
                    }
                }
                return;
            }

            base.FixedUpdate();

            if (!closingMenuTitle)
            {
                // Back only acts while the game is paused (timeScale at or below zero) or while
                // the title screen exists.
                if (Time.timeScale <= 0 || TitleScreen.instance)
                {
                    // Shoot always counts as back here; Esc counts only on the title screen.
                    if (Buttons.Held("Shoot") || (TitleScreen.instance != null && Buttons.Held("Esc")))
                    {
                        if (!button)
                        {
                            button = true;
                            // With no prompt open, back leaves the menu: in game it unpauses, and
                            // on the title screen it gives focus back to the title and sets
                            // closingMenuTitle.
                            if (currentPrompt == null)
                            {// no menus open...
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
                                Debug.Log("BACK TO MAIN MENU");
                            }
                            else
                            {// close, but stay open...
                                // With a prompt open, back only cancels that prompt and the
                                // options menu stays open.
                                leaveMenuClosePrompts();
                            }

                        }
                    }
                    else
                    {
                        button = false;
                    }
                }
            }
        }

        void leaveMenuClosePrompts()
        {
            // Each branch first runs the normal close with false, which reverts the resolution and
            // clears currentPrompt, and then calls ForceClosed; because currentPrompt is cleared,
            // at most one prompt closes per call.
            if (currentPrompt == promptResolution)
            {
                ClosePrompt_Resolution(false); // forceclose
                promptResolution.ForceClosed();
            }else if (currentPrompt == promptExitToMenu)
            {
                ClosePrompt_ExitToMenu(false); // forceclose
                promptExitToMenu.ForceClosed();
            }

            if (currentPrompt == promptExitGame)
            {
                ClosePrompt_ExitGame(false); // forceclose
                promptExitGame.ForceClosed();
            }
        }

        protected override void onLeftEvent()
        {
            // Left and right change the selected entry's value rather than the selection; null
            // grid slots are skipped.
            if (canMove)
            {
                // ADJUST VALUES:             
                if (grid[index])
                {
                    grid[index].Left();
                }
            }
        }

        protected override void onRightEvent()
        {
            if (canMove)
            {
                // ADJUST VALUES:
                if (grid[index])
                {
                    grid[index].Right();
                }
            }
        }

        protected override void onUpEvent()
        {
            if (canMove)
            {// Moving UP...
                // Moving up from the top row jumps to the last entry; for example, with 6 entries
                // and columnCount 2, index 1 becomes -1 and then 5.
                index -= columnCount;
                if (index < 0)
                {
                    index = grid.Length - 1;
                }
                updateIndex();
                SoundEngine.Event("MenuNavigation", this.gameObject);
            }
        }

        protected override void onDownEvent()
        {
            if (canMove)
            {
                // MOVING DOWN...

                Debug.Log("menuop DOWN: " + index);
                // Going past the end jumps to 0; for example, with 6 entries and columnCount 2,
                // index 4 becomes 6, which is not below 6, so it becomes 0.
                index += columnCount;
                if (index >= grid.Length)
                {
                    index = 0;
                }

                Debug.Log("menuop DOWN2: " + index);

                updateIndex();
                SoundEngine.Event("MenuNavigation", this.gameObject);
            }
        }

        protected override void onClickEvent()
        {
            if (canMove)
            {
                base.onClickEvent();

                // SELECT ITEM:
                if (grid[index])
                {
                    grid[index].Action();
                }
            }
        }

        /// <summary>
        /// index must already be within grid and ctxt; this is the single place where the
        /// highlight, oldIndex and the context text are brought in line with it.
        /// </summary>
        void updateIndex()
        {
            Debug.Log("index: " + index);

            // select correct one, deselect others
            if (oldIndex >= 0)
            {
                grid[oldIndex].DeHighlight();
            }
            grid[index].Highlight();

            oldIndex = index;

            populateContextData(ctxt[index]);
        }

        public override void GotClicked(UIButton button)
        {
            // Handles clicks on both grid buttons and prompt buttons: the button's own action runs
            // first, then any prompt whose yes or no button it is gets closed with that answer.
            if (canMove)
            {
                if (button.canClickAction)
                {
                    button.Action();
                }

                if (button == promptExitToMenu.buttonYes)
                {
                    ClosePrompt_ExitToMenu(true);
                }else if (button == promptExitToMenu.buttonNo)
                {
                    ClosePrompt_ExitToMenu(false);
                }
                else if (button == promptExitGame.buttonYes)
                {
                    ClosePrompt_ExitGame(true);
                }
                else if (button == promptExitGame.buttonNo)
                {
                    ClosePrompt_ExitGame(false);
                }
                else if (button == promptResolution.buttonYes)
                {
                    ClosePrompt_Resolution(true);
                }
                else if (button == promptResolution.buttonNo)
                {
                    ClosePrompt_Resolution(false);
                }
                

                // ok now find pressed...
                for (int i = 0; i < grid.Length; i++)
                {
                    if (grid[i] == button)
                    {
                        index = i;
                        updateIndex();
                        return;
                    }
                }
            }
        }

        public void Toggle(string id)
        {
            // id must be one of the six keys seeded in init, because the log line reads the
            // dictionary before any branch runs; other ids fall through every branch.
            init();

            Debug.Log("Toggle Option: " + id + " from toggleStates: " + toggleStates[id]); 

            if (id == "aa")
            {
                // The stored state flips even when PostprocessingControl is missing, so the menu's
                // state and the effect can differ until init or a later toggle applies it.
                toggleStates["aa"] = !toggleStates["aa"];
                if (PostprocessingControl.instance)
                {
                    PostprocessingControl.instance.SetAAState(toggleStates["aa"]); 
                }
            }else if(id == "ao")
            {
                toggleStates["ao"] = !toggleStates["ao"];
                if (PostprocessingControl.instance)
                {
                    PostprocessingControl.instance.SetAOState(toggleStates["ao"]);
                }
            }else if(id == "dof")
            {
                toggleStates["dof"] = !toggleStates["dof"];
                if (PostprocessingControl.instance)
                {
                    PostprocessingControl.instance.SetDofState(toggleStates["dof"]);
                }
            }
            else if (id == "reflections")
            {
                toggleStates["reflections"] = !toggleStates["reflections"];
                PlanarRealtimeReflection.SetGameConfigReflections(toggleStates["reflections"]);
            }
            else if (id == "vsync")
            {
                toggleStates["vsync"] = !toggleStates["vsync"];
                // On maps to one vertical sync per frame and off to 0, which turns vertical sync
                // off.
                if (toggleStates["vsync"])
                {
                    QualitySettings.vSyncCount = 1;
                }
                else
                {
                    QualitySettings.vSyncCount = 0;
                }
            }
            else if (id == "fullscreen")
            {
                toggleStates["fullscreen"] = !toggleStates["fullscreen"];
                Screen.fullScreen = toggleStates["fullscreen"];
            }

            Debug.Log("Toggle Option : " + id + " now set to toggleStates: " + toggleStates[id]);
        }

        /// <summary>
        /// Ids that were never seeded report true.
        /// </summary>
        public bool GetToggleState(string id)
        {
            init();
            if (toggleStates.ContainsKey(id))
            {
                return toggleStates[id];
            }
            return true;
        }

        public void ExitSession()
        {
            // Only opens the confirmation prompt; leaving happens in ClosePrompt_ExitToMenu.
            Debug.Log("Back to title");

            OpenPrompt_ExitToMenu();
        }

        public void ExitGame()
        {
            Debug.Log("Exit Game");
            OpenPrompt_ExitGame();
        }

        /// <summary>
        /// Each OpenPrompt method follows the same pattern: record the prompt, give it focus, and
        /// lock grid input.
        /// </summary>
        public void OpenPrompt_ExitToMenu()
        {          
            currentPrompt = promptExitToMenu;
            promptExitToMenu.GainFocus(true);
            canMove = false; 
        }

        public void ClosePrompt_ExitToMenu(bool value)
        {
            if (currentPrompt == promptExitToMenu)
            {
                currentPrompt = null; 
                promptExitToMenu.LoseFocus(true);
                Debug.Log("CLOSE EXIT TO TITLE PROMPT: " + value);
                // canMove is set back to true here but cleared again below when the exit is
                // confirmed.
                canMove = true; 

                // A confirmed exit starts a 0.5 second fade and sets the flag; the scene itself is
                // loaded later in FixedUpdate.
                if (value)
                {
                    SoundEngine.Event("SceneExit", this.gameObject);
                    returnToTitleFlag = true; 

                    UIFader.instance.FadeOut(0.5f, true, null); 
                    
                    canMove = false; 
                }             
            }
        }

        public void OpenPrompt_ExitGame()
        {          
            currentPrompt = promptExitGame;
            promptExitGame.GainFocus(true); 
            canMove = false; 
        }

        public void ClosePrompt_ExitGame(bool value)
        {
            if (currentPrompt == promptExitGame)
            {
                currentPrompt = null;
                canMove = true; 
                promptExitGame.LoseFocus(true);
                Debug.Log("CLOSE EXIT GAME PROMPT: " + value);
                // The game state is saved before Application.Quit is called.
                if (value)
                {
                    SoundEngine.Event("SceneExit", this.gameObject);
                    GameSave.SaveGameState();
                    Application.Quit();
                }
            }
        }

        /// <summary>
        /// Answering no to this prompt restores the values that SetResolution saved before it.
        /// </summary>
        public void OpenPrompt_Resolution()
        {
            currentPrompt = promptResolution;
            promptResolution.GainFocus(true);
            canMove = false;
        }


        /// <summary>
        /// Closes the menu. If value is false, revert to previous resolution.
        /// </summary>
        /// <param name="value"></param>
        public void ClosePrompt_Resolution(bool value)
        {
            if (currentPrompt == promptResolution)
            {
                currentPrompt = null;
                canMove = true;
                promptResolution.LoseFocus(true);
                Debug.Log("CLOSE RESOLUTION PROMPT: " + value);

                if (!value)
                {// set to previous..
                    doSetResolution(oldResX, oldResY, oldRefresh);
                }
            }
        }

        /// <summary>
        /// The new mode is applied at once and the given previous values are kept for a revert; for
        /// example, SetResolution(1920, 1080, 1280, 720, 60, 60) switches to 1920x1080 and
        /// remembers 1280x720 at 60.
        /// </summary>
        public void SetResolution(int x, int y, int xOld, int yOld, int newRefreshRate, int prevRefreshRate )
        {
            Debug.Log("SET RESOLUTION: " + x + " x " + y + " newRefreshRate: " + newRefreshRate);

            doSetResolution(x, y, newRefreshRate); 
            //save oldies...
            oldResX = xOld;
            oldResY = yOld;
            oldRefresh = prevRefreshRate; 
        }

        void doSetResolution(int x, int y, int refresh)
        {
            Debug.Log("TODO SET RES CODE: " + x + "  x  " + y);
            // Each of width, height and refresh rate must be above 1, so a revert before any
            // SetResolution (all zero) only logs; the current fullscreen mode is kept, and the
            // mode is saved to GameConfig.
            if (x > 1 && y > 1 && refresh > 1)
            {
                Screen.SetResolution(x, y, Screen.fullScreen, refresh);
                GameConfig.SetResolution(new Resolution() { width = x, height = y, refreshRate = refresh }); 
            }
            else
            {
                Debug.Log("TRIED TO SET 0 RESOLUTION"); 
            }
        }

        /// <summary>
        /// Routes a prompt's string id to its close method; unknown ids are ignored.
        /// </summary>
        public override void Close(string id, bool value)
        {
            if (id == "exit_to_title")
            {
                ClosePrompt_ExitToMenu(value);
            }else if(id == "exit_game")
            {
                ClosePrompt_ExitGame(value);
            }else if(id == "resolution")
            {
                ClosePrompt_Resolution(value);
            }
        }
    }
}

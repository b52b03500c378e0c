/*
 * Runs the pause screen. A held Pause button toggles between paused and running, setting the game
 * time scale to 0 or 1 and pausing player input through PlayerGlobal. While paused, the background
 * bars fade in, the blur material's _Size rises and the panels scale in along curves. Unpausing
 * reverses both with unscaled time until the content and canvas switch off. The static instance
 * lets other menus block pausing with SetCanPause or mark a press as handled with ForceEscPressed.
 * Base menu setup runs from Pause, not at scene start.
 */
using UnityEngine;
using UnityEngine.UI;
using InControl;

public class UIMenuPauseController : UIMenuController
{
    /// <summary>
    /// Set in Awake; OnDestroy clears it only while it still points here, so destroying an older
    /// instance does not wipe a newer one.
    /// </summary>
    public static UIMenuPauseController instance = null;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Whether the in-game UI was already hidden before pausing, so unpausing does not show UI that
    /// was hidden.
    /// </summary>
    private bool inGameUiHiddenState = false;

    public Image bgImage;
    public float alpha = 0.6f;
    private Color bgColor;
    private float bgAlpha;
    public float bgAlphaTime = 0.25f;

    public RectTransform panels;
    public AnimationCurve scaleCurve;
    public AnimationCurve fadeCurve;
    private float scaleTween;
    public float tweenTime;

    public GameObject content;

    private bool paused = false;
    public Image bgBlur;
    public Image bgBars;
    public float maxBlur = 1f;
    private Color bgBarColor = Color.white;

    private bool canPause = true;

    public Canvas pauseCanvas;

    public MagnifierUi3D mag;

    private void init()
    {
        if (!initPause)
        {
            initPause = true;
            base.Start();
        }
    }

    private bool initPause = false;

    /// <summary>
    /// Base setup runs from Pause instead of here.
    /// </summary>
    protected override void Start()
    {
    }

    private void updateBG()
    {
        if (paused)
        {
            // Uses unscaled time because timeScale is 0 while paused; alpha goes from 0 to 1 in
            // bgAlphaTime, and blur size follows alpha times maxBlur.
            if (bgAlpha < 1)
            {
                bgBars.gameObject.SetActive(true);
                if (bgBlur)
                {
                    bgBlur.gameObject.SetActive(true);
                }
                bgAlpha += Time.unscaledDeltaTime / bgAlphaTime;
                if (bgAlpha >= 1)
                {
                    bgAlpha = 1;
                }
                bgBarColor.a = bgAlpha;
                bgBars.color = bgBarColor;
                if (bgBlur)
                {
                    bgBlur.material.SetFloat("_Size", bgAlpha * maxBlur);
                }
            }
        }
        else
        {
            // Bars and blur are disabled only once alpha reaches 0, so they stay visible through
            // the fade out.
            if (bgAlpha > 0)
            {
                bgAlpha -= Time.unscaledDeltaTime / bgAlphaTime;
                if (bgAlpha <= 0)
                {
                    bgAlpha = 0;
                    bgBars.gameObject.SetActive(false);
                    if (bgBlur)
                    {
                        bgBlur.gameObject.SetActive(false);
                    }
                }
                bgBarColor.a = bgAlpha;
                bgBars.color = bgBarColor;
                if (bgBlur)
                {
                    bgBlur.material.SetFloat("_Size", bgAlpha * maxBlur);
                }
            }
        }
    }

    protected override void FixedUpdate()
    {
        // Base menu input runs only while paused.
        if (paused)
        {
            base.FixedUpdate();
            UICount.Show("SOULS", 1);
            UICount.Show("SEEDS", 1);
            UICount.Show("SEEDS", 1);
        }

        // buttonDown2 makes one press toggle only once; it resets when the button is released or
        // pausing is not allowed.
        if (Buttons.Held("Pause") && checkCanPause())
        {
            if (!buttonDown2)
            {
                buttonDown2 = true;
                if (!paused)
                {
                    Pause();
                }
                else
                {
                    UnPause();
                }
            }
        }
        else
        {
            buttonDown2 = false;
        }
    }

    private bool buttonDown2;

    /// <summary>
    /// Marks the current press as handled so FixedUpdate does not toggle pause from it.
    /// </summary>
    public void ForceEscPressed()
    {
        buttonDown2 = true;
    }

    private bool checkCanPause()
    {
        bool isLoading = false;
        if (GameSceneManager.instance != null)
        {
            if (GameSceneManager.instance.IsLoading())
            {
                isLoading = true;
            }
        }

        Debug.Log("CanPause: " + canPause.ToString() + " CutscenePause: " + PlayerGlobal.instance.IsInputPausedCutscene().ToString() + " TalkPause: " + PlayerGlobal.instance.IsInputPausedTalk().ToString() + " isLoading: " + isLoading.ToString() + " PlayerInputPaused?: " + PlayerGlobal.instance.InputPaused().ToString());

        // Pausing is blocked by SetCanPause(false), cutscene or talk input pauses, or scene
        // loading.
        return canPause && !PlayerGlobal.instance.IsInputPausedCutscene() && !PlayerGlobal.instance.IsInputPausedTalk() && !isLoading;
    }

    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            SoundEngine.Event("Resume", gameObject);
        }
        else
        {
            SoundEngine.Event("Pause", gameObject);
        }
    }

    public void SetCanPause(bool value)
    {
        canPause = value;
    }

    protected override void Update()
    {
        base.Update();
        updateBG();

        // FixedUpdate does not run while timeScale is 0, so the unpause press is also polled here,
        // sharing buttonDown2.
        if (Time.timeScale <= 0)
        {
            if (Buttons.Held("Pause"))
            {
                if (!buttonDown2)
                {
                    buttonDown2 = true;
                    if (paused)
                    {
                        UnPause();
                    }
                }
            }
            else
            {
                buttonDown2 = false;
            }
        }

        if (paused)
        {
            if (scaleTween < 1)
            {
                scaleTween += Time.unscaledDeltaTime / tweenTime;
            }

            // Background alpha follows the fade curve scaled by alpha; the return skips the
            // closing branch below.
            bgColor.a = fadeCurve.Evaluate(scaleTween) * alpha;
            panels.localScale = Vector3.one * scaleCurve.Evaluate(scaleTween);
            return;
        }

        // Closing is linear at double speed; at 0 the content and the canvas are switched off.
        scaleTween -= Time.unscaledDeltaTime / tweenTime *2;
        bgColor.a = (scaleTween) * alpha;
        panels.localScale = Vector3.one * scaleTween;

        if (scaleTween <= 0)
        {
            scaleTween = 0;
            content.SetActive(false);

            if(pauseCanvas)
            {
                if(pauseCanvas.enabled)
                {
                    pauseCanvas.enabled = false;
                }
            }
        }
    }

    public void Pause()
    {
        // Refuses to pause when player input is already paused for any reason, or when
        // checkCanPause fails.
        if(PlayerGlobal.instance.InputPaused())
        {
            return;
        }

        if (!checkCanPause())
            return;

        if (PlayerGlobal.instance != null)
        {
            if (PlayerGlobal.instance.InputPaused())
            {
                return;
            }
        }

        if(pauseCanvas)
        {
            pauseCanvas.enabled = true;
        }

        Debug.Log("-PAUSE GAME-");

        if (AreaName.lastShown != null)
        {
            AreaName.lastShown.ForceStop(0.5f);
        }

        Cursor.visible = true;
        SoundEngine.Event("MenuOpen", gameObject);
        // Records the hidden state before hiding the UI so UnPause can restore it.
        inGameUiHiddenState = UI_Control.IsHidden();
        UI_Control.HideUI();

        Debug.Log("Time.timeScale");
        GameTools.SetGameTimeScale(0);
        paused = true;
        content.SetActive(true);

        // Reruns base menu setup on every pause, then selects menuIndex.
        base.Start();
        ScreenShake.StopShake();
        selectMenu(menuIndex);

        if(PlayerGlobal.instance)
        {
            PlayerGlobal.instance.PauseInput_PauseMenu();
        }
    }

    public bool IsPaused()
    {
        return paused;
    }

    public void UnPause()
    {
        // Does nothing while Buttons reports it was listening for a bind.
        if (Buttons.WasListeningForBind())
            return;

        Cursor.visible = false;
        SoundEngine.Event("MenuClose", gameObject);
        GameTools.SetGameTimeScale(1);
        if (mag)
        {
            mag.ForceClosed();
        }

        if (!inGameUiHiddenState)
        {
            UI_Control.ShowUI();
        }

        paused = false;

        if (PlayerGlobal.instance)
        {
            PlayerGlobal.instance.UnPauseInput_PauseMenu();
        }

        // Config is saved on every unpause.
        GameConfig.Save();
    }

    /// <summary>
    /// Left empty, so back input does not leave the pause screen from here.
    /// </summary>
    protected override void onBackEvent()
    {
    }

}

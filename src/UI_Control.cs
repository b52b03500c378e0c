/*
 * Slides the top-left HUD panel out of view and back. The static hide flag is set by HideUI,
 * ShowUI or ToggleShow and outlives any one instance. Each fixed step, the instance copies that
 * flag, or the debug toggle, into its own hidden state, and Update eases the panel toward that
 * state.
 */
using UnityEngine;

public class UI_Control : MonoBehaviour
{
    public static UI_Control instance;
    /// <summary>
    /// Static so that a hide request made while no instance exists still takes effect once the next
    /// instance runs.
    /// </summary>
    private static bool uiHidden;
    public RectTransform topLeftUI;

    private GameObject[] objList;
    private bool hidden;

    Vector3 temp;
    Vector3 startPos;

    bool hideDebug;

    float tween;

    public void HideUI_Debug()
    {
        hideDebug = !hideDebug;
    }

    public bool IsHiddenDebug()
    {
        return hideDebug;
    }

    public static void HideUI()
    {
        uiHidden = true;

        if(instance)
        {
            instance.hide();
        }

    }

    public static void ShowUI()
    {
        uiHidden = false;

        if(instance)
        {
            instance.unhide();
        }       
    }

    public static void ToggleShow()
    {
        if(uiHidden)
        {
            ShowUI();
        }
        else
        {
            HideUI();
        }
    }

    public static bool IsHidden()
    {
        return uiHidden;
    }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if(instance==this)
        {
            instance = null;
        }
    }

    void Start()
    {
        startPos = topLeftUI.anchoredPosition;
    }

    void FixedUpdate()
    {
        if(((uiHidden && !hidden)) || hideDebug)
        {
            hide();
        }

        if(!uiHidden && hidden && !hideDebug)
        {
            unhide();
        }
    }

    void Update()
    {
        if(topLeftUI)
        {
            if(hidden)
            {
                if(tween < 1)
                {
                    // Unscaled time keeps the slide moving while the game is paused; a full slide
                    // takes 0.4 seconds.
                    tween+=Time.unscaledDeltaTime/0.4f;
                }
                if(tween > 1)
                {
                    tween = 1;
                }
            } else
            {
                if(tween > 0)
                {
                    tween-=Time.unscaledDeltaTime/0.4f;
                }
                if(tween < 0)
                {
                    tween = 0;
                }
            }

            temp = startPos;
            // Only the vertical position moves: tween 0 places the panel at -50 and tween 1 at
            // 100, e.g. 0.5 gives 25.
            temp.y = Mathf.Lerp(-50,100,tween);

            topLeftUI.anchoredPosition = temp;
        }
    }

    void hide()
    {
        hidden = true;
    }

    void unhide()
    {
        hidden = false;
    }
}

/*
 * Slide-up counters for inventory values. Instances without notGlobal join the static countList
 * and register with Inventory under id. UpdateCount then sets the value, slides the counter in and
 * shows the accumulated change in addText. Update animates the position, fades the change text and
 * rolls the shown number toward the real one, all in unscaled time. notGlobal instances stay off
 * the list and poll the soul count themselves. Counters shown at the same time step left by 125
 * units each.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UICount : MonoBehaviour
{
    public bool notGlobal;
    public string id;
    public TMP_Text counter;
    public RectTransform moveable;
    public TMP_Text addText;
    float alphaTimer;

    bool init;

    Vector3 onScreenPos;
    Vector3 offScreenPos;
    Color addTextColor;

    float showTimer;

    int addCount;

    protected float count;
    protected int realCount;

    float maxOffsetX = -125;

    /// <summary>
    /// Shared by every instance; an entry leaves only in OnDestroy.
    /// </summary>
    private static List<UICount> countList = new List<UICount>();


    float udpateTimer;
    const float lerpSpeed = 6f;

    int lastCount;

    float xOffset;

    void Awake()
    {
        if (!notGlobal)
        {
            countList.Add(this);
        }
    }

    void OnDestroy()
    {
        if (!notGlobal)
        {
            countList.Remove(this);
        }
    }

    public static void ShowAll(float t)
    {
        if (UI_Control.instance && UI_Control.instance.IsHiddenDebug())
        {
            return;
        }
        for (int i = 0; i < countList.Count; i++)
        {
            countList[i].showIcon(t);
        }
    }

    public static void ForceHideAll()
    {
        for (int i = 0; i < countList.Count; i++)
        {
            countList[i].forceHide();
        }
    }

    public static void Show(string name, float t = 1f)
    {
        if (UI_Control.instance && UI_Control.instance.IsHiddenDebug())
        {
            return;
        }
        for (int i = 0; i < countList.Count; i++)
        {
            // Matches the GameObject's name, not id.
            if (countList[i].name == name)
            {
                countList[i].Show(t);
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        if (!notGlobal)
            Inventory.instance.SetUiCounter(id, this);

        // On screen sits at y 0 and off screen 100 units below; Update rewrites x from xOffset
        // every frame.
        onScreenPos.y = 0;
        offScreenPos.y = -100;

        moveable.localPosition = offScreenPos;

        addTextColor = Color.white;
    }

    public int GetValue()
    {
        return realCount;
    }

    public void UpdateCount(int newCount, float timeToShow = 3f)
    {
        int oldCount = realCount;
        realCount = newCount;

        // A timeToShow of 0 or less changes the value without sliding the counter in.
        if (timeToShow > 0)
            showIcon(timeToShow);

        // The first call only sets init, so the initial value never shows as a gain.
        if (addText && init)
        {
            alphaTimer = timeToShow * 0.5f;
            int changeCount = realCount - oldCount;
            // The change adds up while addText is visible. Example: from 10, UpdateCount(13) shows
            // "+3", and UpdateCount(11) before the fade shows "+1". A negative total shows its own
            // minus sign.
            addCount += changeCount;
            if (addCount > 0)
            {
                addText.text = "+" + addCount;
            }
            else
            {
                addText.text = addCount.ToString();
            }
        }

        init = true;
    }

    void forceHide()
    {
        moveable.localPosition = offScreenPos;
        showTimer = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (notGlobal)
        {
            if (Inventory.instance)
            {
                int currentSouls = Inventory.instance.GetSoulCount();
                if (lastCount != currentSouls)
                {
                    // Passing 0 updates the number without sliding the counter in.
                    UpdateCount(currentSouls, 0f);

                    lastCount = currentSouls;
                }
            }
        }

        onScreenPos.x = xOffset;
        offScreenPos.x = xOffset;

        if (showTimer > 0)
        {
            showTimer -= Time.unscaledDeltaTime;
            // A lerp factor of 5 × frame time eases toward the target, closing most of the gap in
            // under a second.
            moveable.localPosition = Vector2.Lerp(moveable.localPosition, onScreenPos, Time.unscaledDeltaTime * 5f);
        }
        else
        {
            moveable.localPosition = Vector2.Lerp(moveable.localPosition, offScreenPos, Time.unscaledDeltaTime * 5f);
        }

        if (addText)
        {
            if (alphaTimer > 0)
            {
                alphaTimer -= Time.unscaledDeltaTime;
                addTextColor.a = Mathf.Lerp(addText.color.a, 1, Time.unscaledDeltaTime * 5);
                addText.color = addTextColor;
            }
            else
            {
                if (addTextColor.a > 0)
                {
                    // Fades out at one alpha unit per second. addCount resets once the text is
                    // invisible, so the next change starts a new total.
                    addTextColor.a -= Time.unscaledDeltaTime;
                }

                addText.color = addTextColor;
                if (addTextColor.a <= 0)
                {
                    addCount = 0;
                }
            }
        }

        if ((int)count != realCount)
        {
            // Aiming 0.25 above the target lets the truncated value actually reach it. Example:
            // rolling from 0 toward 5.25 shows 5 once count passes 5, and the next frame snaps
            // count to 5.
            count = Mathf.Lerp(count, realCount + 0.25f, Time.unscaledDeltaTime * 6);
            if (counter)
            {
                counter.text = ((int)count).ToString();
            }
        }
        else
        {
            count = realCount;
        }
    }

    void showIcon(float t)
    {
        if (UI_Canvas.debugHide)
            return;

        if (UI_Control.instance && UI_Control.instance.IsHiddenDebug())
        {
            return;
        }

        // Showing counters keep their columns and this one takes the first free one; their timers
        // are refreshed so they stay up together. Example: one such counter at 0 puts this one at -125.
        xOffset = 0;
        for (int i = 0; i < countList.Count; i++)
        {
            if (countList[i] != this && countList[i].IsShowing())
            {
                countList[i].ResetShowTimer(t);
                if (countList[i].xOffset == xOffset)
                {
                    // Column taken: step left and check every counter again.
                    xOffset += maxOffsetX;
                    i = -1;
                }
            }
        }

        offScreenPos.x = xOffset;
        // An already visible counter keeps its place and glides to the new x. A hidden one jumps
        // below its new column, so it rises straight up.
        if (showTimer <= 0)
        {
            moveable.localPosition = offScreenPos;
        }
        showTimer = t;
    }

    public bool IsOffset()
    {
        // A tolerance of ±1 treats a near-zero offset as the base position.
        return xOffset < -1 || xOffset > 1;
    }

    public void Show(float t)
    {
        if (IsShowing())
        {
            ResetShowTimer(t);
        }
        else
        {
            showIcon(t);
        }
    }

    public void ResetShowTimer(float t)
    {
        showTimer = t;
    }

    public bool IsShowing()
    {
        return showTimer > 0;
    }
}

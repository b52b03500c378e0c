/*
 * Option button that reports clicks to its master menu. master is used first and masterBasic only
 * without it, and masterPrompt is also told when set. The click plays a child UIFlash unless
 * flashing was switched off through SetCanFlash. An overrideWidth above 0 replaces the measured
 * width.
 */
using TheGameWithin;
using UnityEngine;

public class UIOption : UIButton
{
    public UIMenuOptions master;
    public UIMenu masterBasic;
    public UIPrompt masterPrompt;
    public float overrideWidth;

    public override void Clicked()
    {
        if (master)
        {
            master.GotClicked(this);
        }
        else if (masterBasic)
        {
            masterBasic.GotClicked(this);
        }
        else
        {
            Debug.Log("No master: " + gameObject.name);
        }

        if (masterPrompt)
        {
            masterPrompt.GotClicked(this);
        }

        if (canFlash)
        {
            UIFlash flash = GetComponentInChildren<UIFlash>();
            if (flash != null)
            {
                flash.Flash();
            }
        }
    }

    public override float GetWidth()
    {
        if (overrideWidth > 0)
        {
            return overrideWidth;
        }
        return base.GetWidth();
    }

}

/*
 * Keeps the scene's arrow energy bar reachable through a static instance.
 */
using UnityEngine;

public class UIArrowEnergyBar : UIEnergyBar
{
    public static UIArrowEnergyBar instance;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}

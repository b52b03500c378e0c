/*
 * The energy bar used for health, reachable through a static instance that only its own owner
 * clears.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHealthEnergyBar : UIEnergyBar
{
    public static UIHealthEnergyBar instance;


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
}

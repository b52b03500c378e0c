/*
 * Lets the directional pad choose among four weapon slots, highlights the chosen icon, and equips
 * its weapon through PlayerEquipment. Unlock and upgrade flags are stored as keys in the save
 * data. checkUnlocks copies them into fields and updateUnlocks pushes them onto the icons, so
 * every unlock or upgrade call writes its key first and then re-runs that pair. Each fixed step
 * also compares the equipped left-hand weapon with the last known id, so a weapon changed
 * elsewhere moves the highlight too. Slot 0 (up) is always available; slots 1 (right), 2 (down)
 * and 3 (left) need bombs, hookshot and fire unlocked.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponSwitcher : MonoBehaviour
{
    public static WeaponSwitcher instance;
    public float showTime;
    float timer;
    float onScreenTween;
    public DpadSelectionIcon[] dpadIcons;
    bool unlocked_bombs;
    bool unlocked_fire;
    bool unlocked_hookshot;

    bool upgraded_fire;
    bool upgraded_bombs;
    bool upgraded_hookshot;
    bool upgraded_arrows;
    Vector3 onScreenPos;
    Vector3 offScreenPos;
    RectTransform rTransform;
    /// <summary>
    /// Id of the last weapon equipped or seen; checkMenuWeaponSwitch compares against it to detect
    /// changes made outside this class.
    /// </summary>
    string currentWeaponId;
    public GameObject dPadCentre;
    /// <summary>
    /// Index into dpadIcons, 0 to 3, of the highlighted slot.
    /// </summary>
    int selected;

    void OnDestroy()
    {
        if(instance == this)
        {
            instance = null;
        }
    }

    void Start()
    {
        instance = this;
        rTransform = GetComponent<RectTransform>();
        onScreenPos = new Vector2(-85,85);
        offScreenPos = new Vector2(85,85);

        selected = 0;
        updateIconVisuals(0);

        for(int i=0;i<dpadIcons.Length;i++)
        {
            dpadIcons[i].SetHighlighted(false);
            dpadIcons[i].ForceOff();
        }

        // Every icon has been cleared and forced off above, so only slot 0 ends up highlighted.
        dpadIcons[selected].SetHighlighted(true);

        checkUnlocks();
    }

    void checkUnlocks()
    {

        // Flags are only ever set to true here, so a key cleared in the save data does not relock
        // a slot in this instance.
        if(GameSave.GetSaveData()!=null)
        {
            if(GameSave.GetSaveData().IsKeyUnlocked("unlocked_bombs"))
            {
                unlocked_bombs = true;
            }

            if(GameSave.GetSaveData().IsKeyUnlocked("unlocked_fire"))
            {
                unlocked_fire = true;
            }

            if(GameSave.GetSaveData().IsKeyUnlocked("unlocked_hookshot"))
            {
                unlocked_hookshot = true;
            }


            if(GameSave.GetSaveData().IsKeyUnlocked("upgraded_arrows"))
            {
                upgraded_arrows = true;
            }

            if(GameSave.GetSaveData().IsKeyUnlocked("upgraded_bombs"))
            {
                upgraded_bombs = true;
            }

            if(GameSave.GetSaveData().IsKeyUnlocked("upgraded_fire"))
            {
                upgraded_fire = true;
            }

            if(GameSave.GetSaveData().IsKeyUnlocked("upgraded_hookshot"))
            {
                upgraded_hookshot = true;
            }
        }

        updateUnlocks();
    }

    /// <summary>
    /// Bombs, hookshot and fire map to icons 1, 2 and 3; upgrades also reach icon 0 for arrows,
    /// which has no lock.
    /// </summary>
    void updateUnlocks()
    {
        if(unlocked_bombs)
        {
            dpadIcons[1].SetUnlocked(true);
        }
        else
        {
             dpadIcons[1].SetUnlocked(false);
        }

        if(unlocked_hookshot)
        {
            dpadIcons[2].SetUnlocked(true);
        }
        else
        {
            dpadIcons[2].SetUnlocked(false);
        }

        if(unlocked_fire)
        {
            dpadIcons[3].SetUnlocked(true);
        }
        else
        {
            dpadIcons[3].SetUnlocked(false);
        }

        if(upgraded_bombs)
        {
            dpadIcons[1].SetUpgraded();
        }

        if(upgraded_hookshot)
        {
            dpadIcons[2].SetUpgraded();
        }

        if(upgraded_fire)
        {
            dpadIcons[3].SetUpgraded();
        }

        if(upgraded_arrows)
        {
            dpadIcons[0].SetUpgraded();
        }
    }

    public void UnlockFire()
    {
        GameSave.GetSaveData().SetKeyState("unlocked_fire",true);
        checkUnlocks();
    }

    public void UnlockBombs()
    {
        GameSave.GetSaveData().SetKeyState("unlocked_bombs",true);
        checkUnlocks();
    }

    public void UnlockHooskhot()
    {
        GameSave.GetSaveData().SetKeyState("unlocked_hookshot",true);
        checkUnlocks();
    }

    void _unlockAll()
    {
        GameSave.GetSaveData().SetKeyState("unlocked_bombs",true);
        GameSave.GetSaveData().SetKeyState("unlocked_fire",true);
        GameSave.GetSaveData().SetKeyState("unlocked_hookshot",true);
        checkUnlocks();
    }

    /// <summary>
    /// Accepts "bombs", "fire", "hookshot" or "arrows". A match stores the upgrade key, then
    /// selects and equips that slot; any other string only refreshes the unlock flags.
    /// </summary>
    public void Upgrade(string str)
    {
        bool found = false;
        
        if(str=="bombs")
        {
            selected = 1;
            found=true;
            GameSave.GetSaveData().SetKeyState("upgraded_bombs",true);
        }

        if(str=="fire")
        {
            selected = 3;
            found=true;
            GameSave.GetSaveData().SetKeyState("upgraded_fire",true);            
        }

         if(str=="hookshot")
        {
            selected = 2;
            found=true;
            GameSave.GetSaveData().SetKeyState("upgraded_hookshot",true);
        }

        if(str=="arrows")
        {
            selected = 0;
            found=true;
            GameSave.GetSaveData().SetKeyState("upgraded_arrows",true);
        }

        if(found)
        {
            dpadIcons[selected].SetUpgraded();
            switchWeapon(dpadIcons[selected].weaponId);
            updateIconVisuals(selected);
        }

        // Re-reading the save data updates the cached upgrade flags that IsUpgraded returns.
        checkUnlocks();
    }

    public bool IsUpgraded(string id)
    {
        switch(id)
        {
            case "bombs":
                return upgraded_bombs;
            case "arrows":
                return upgraded_arrows;
            case "hookshot":
                return upgraded_hookshot;
            case "fire":
                return upgraded_fire;
            default:
                return false;
       }
    }

    void FixedUpdate()
    {
        // While player input is paused, no slot changes and the equipped-weapon check is skipped
        // as well.
        if(PlayerGlobal.instance.InputPaused())
        {
            return;
        }


        // Only one tap is handled per step, in the order up, right, down, left. Taps on a locked
        // slot or on the current slot are ignored.
        if(Buttons.Tapped("D_Up"))
        {
            if(selected != 0)
            {
                selected = 0;

                switchWeapon(dpadIcons[0].weaponId);
                updateIconVisuals(selected);
            }
        }
        else if(Buttons.Tapped("D_Right") && unlocked_bombs)
        {
            if(selected != 1)
            {
                selected = 1;
                switchWeapon(dpadIcons[1].weaponId);
                updateIconVisuals(selected);
            }
        }
        else if(Buttons.Tapped("D_Down") && unlocked_hookshot)
        {
            if(selected != 2)
            {
                selected = 2;

                switchWeapon(dpadIcons[2].weaponId);
                updateIconVisuals(selected);
            }
        }
        else if(Buttons.Tapped("D_Left") && unlocked_fire)
        {
            if(selected != 3)
            {
                selected = 3;

                switchWeapon(dpadIcons[3].weaponId);
                updateIconVisuals(selected);
            }
        }

        checkMenuWeaponSwitch();
    }

    /// <summary>
    /// Re-equips the highlighted slot's weapon and brings the highlight back in line.
    /// </summary>
    public void Refresh()
    {
        switchWeapon(dpadIcons[selected].weaponId);
        updateIconVisuals(selected);      
        checkMenuWeaponSwitch();  
    }

    void checkMenuWeaponSwitch()
    {
        // When the left-hand weapon differs from currentWeaponId, the new id is recorded and the
        // first icon with that weapon becomes selected. An id with no matching icon is recorded
        // but leaves the selection as it was.
        InventoryItem inv = PlayerEquipment.instance.GetLeftHandWeapon();

        if(inv)
        {
            if(inv.id!=currentWeaponId)
            {
                currentWeaponId = inv.id;

                for(int i=0;i<dpadIcons.Length;i++)
                {
                    if(dpadIcons[i].weaponId == currentWeaponId)
                    {
                        selected = i;
                        updateIconVisuals(selected);
                        return;
                    }
                }
            }
        }
    }

    void updateIconVisuals(int id)
    {
        Debug.Log("Set DPAD icon: "+id);

        for(int i=0;i<dpadIcons.Length;i++)
        {
            dpadIcons[i].SetHighlighted(false);
        }

        dpadIcons[id].SetHighlighted(true);
    }

    void switchWeapon(string a)
    {
        // An icon with an empty weapon id is skipped: no sound, no timer reset and no equip.
        if(a!="")
        {
            SoundEngine.Event("MagicSwitch");
            currentWeaponId = a;

            timer = showTime;

            PlayerEquipment.instance.SetLeftHandWeapon(a,false,true);
        }
    }

    void updateShow()
    {
    }
}

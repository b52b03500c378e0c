/*
 * Tracks which item sits in each equipment slot and passes weapon items to the WeaponControl
 * (right hand) and WeaponOffhandControl (left hand) on the same GameObject. Setters that take a
 * string id look the item up in ItemDatabase and can write its id back into the save data. Start
 * equips "sword" and "arrow" without saving when the components report no current weapon.
 * LoadWeaponChoices reads the saved ids, falls back to those same defaults, and applies them.
 * Enchant requests are handed on to EnchantController.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerEquipment : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy only while it still points at this object, so
    /// destroying an older copy never clears a newer one.
    /// </summary>
    public static PlayerEquipment instance;
    public enum PlayerEquipSlot
    {
        None,
        LeftHand,
        LeftHandAlt,
        RightHand,
        RightHandAlt,
        Enchant1,
        Enchant2,
        Enchant3,
        Enchant4
    }
    /// <summary>
    /// Slot to item. It is written only by SetWeapon and the item overload of SetLeftHandWeapon. A
    /// slot with no key reads as null through GetItemInSlot.
    /// </summary>
    Dictionary<PlayerEquipSlot, InventoryItem> equipmentList = new Dictionary<PlayerEquipSlot, InventoryItem>();

    WeaponControl rightHand;
    WeaponOffhandControl leftHand;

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

    private void Start()
    {
        // The setters fetch these again when they are still null, so a call that arrives before
        // Start still reaches the components.
        rightHand = GetComponent<WeaponControl>();
        leftHand = GetComponent<WeaponOffhandControl>();

        // Defaults go in with save false, so the fallback never overwrites the ids stored in the
        // save.
        if (!GetRightHandWeapon())
        {
            SetRightHandWeapon("sword", false);
        }
        if (!GetLeftHandWeapon())
        {
            SetLeftHandWeapon("arrow", false, false);
        }
    }

    public void LoadWeaponChoices()
    {
        string weaponId = GameSave.GetSaveData().GetWeaponId();
        Debug.Log("GAMESAVE Load weapon choices: " + weaponId);
        // An empty saved id means no choice is stored. Loading passes save true, so the id that
        // ends up equipped, including the "sword" fallback, is written back to the save.
        if (weaponId != "")
        {
            SetRightHandWeapon(weaponId, true);
        }
        else
        {
            SetRightHandWeapon("sword", true);
        }
        string arrowId = GameSave.GetSaveData().GetArrowId();
        if (arrowId != "")
        {
            SetLeftHandWeapon(arrowId, false, true);
        }
        else
        {
            SetLeftHandWeapon("arrow", false, true);
        }
    }

    public void SetRightHandWeapon(string weaponId, bool save = true)
    {
        // For an unknown id GetItem gives null; the method then only logs, and nothing is equipped
        // or saved.
        InventoryItem weaponItem = ItemDatabase.instance.GetItem(weaponId);
        if (weaponItem != null)
        {
            SetWeapon(PlayerEquipSlot.RightHand, weaponItem);
            Debug.Log("SetWeapon ID: " + weaponId);
            if (save && weaponItem)
            {
                // The save stores the item's own id, not the string that was passed in.
                GameSave.GetSaveData().weaponId = weaponItem.id;
            }
        }
        else
        {
            Debug.Log("SetWeapon NULL: " + weaponId);
        }
    }

    private void FixedUpdate()
    {

    }

    public void SetEnchant(PlayerEquipSlot slot, InventoryItem enchantItem)
    {

        Debug.Log("LEGACY");
    }

    public void SetEnchant(int slotId, InventoryItem enchantItem)
    {
        // For a non-null item, unequipOldSlot first checks the four enchant slots in equipmentList
        // for it. The actual assignment is made by EnchantController.
        if (enchantItem != null)
        {
            unequipOldSlot(enchantItem);
        }
        Debug.Log("SET ENCHANT: " + enchantItem);

        EnchantController.instance.SetEnchant(slotId, enchantItem);
    }

    /// <summary>
    /// Each slot holding the item is passed to the slot-based SetEnchant overload with null, and
    /// that overload only writes a log line.
    /// </summary>
    void unequipOldSlot(InventoryItem i)
    {
        if (enchantEquippedInSlot(i, PlayerEquipSlot.Enchant1))
        {
            SetEnchant(PlayerEquipSlot.Enchant1, null);
        }

        if (enchantEquippedInSlot(i, PlayerEquipSlot.Enchant2))
        {
            SetEnchant(PlayerEquipSlot.Enchant2, null);
        }
        if (enchantEquippedInSlot(i, PlayerEquipSlot.Enchant3))
        {
            SetEnchant(PlayerEquipSlot.Enchant3, null);
        }
        if (enchantEquippedInSlot(i, PlayerEquipSlot.Enchant4))
        {
            SetEnchant(PlayerEquipSlot.Enchant4, null);
        }
    }

    bool enchantEquipped(InventoryItem i)
    {
        if (enchantEquippedInSlot(i, PlayerEquipSlot.Enchant1) || enchantEquippedInSlot(i, PlayerEquipSlot.Enchant2) || enchantEquippedInSlot(i, PlayerEquipSlot.Enchant3) || enchantEquippedInSlot(i, PlayerEquipSlot.Enchant4))
        {
            return true;
        }

        return false;
    }

    bool enchantEquippedInSlot(InventoryItem i, PlayerEquipSlot slot)
    {
        // ContainsKey is checked first because the Dictionary indexer throws on a missing key.
        return equipmentList.ContainsKey(slot) && equipmentList[slot] == i;
    }

    public void SetLeftHandWeapon(string weaponId, bool secondary = false, bool save = true)
    {
        InventoryItem weaponItem = ItemDatabase.instance.GetItem(weaponId);
        if (weaponItem != null)
        {
            Debug.Log("SetArrow ID: " + weaponId);
            // The secondary argument of this overload is not passed on; false is always forwarded.
            SetLeftHandWeapon(weaponItem, false);

            if (save && weaponItem)
            {
                GameSave.GetSaveData().arrowId = weaponItem.id;
            }
        }
        else
        {
            Debug.Log("SetArrow NULL ID: " + weaponId);
        }
    }
    public void SetLeftHandWeapon(InventoryItem weaponItem, bool secondary = false)
    {
        // The caller must pass a non-null item, because its id is read before anything else.
        Debug.Log("SET LEFT/OFFHAND HAND WEAPON: " + weaponItem.id);
        if (leftHand == null)
            leftHand = GetComponent<WeaponOffhandControl>();
        leftHand.SetWeapon(weaponItem);
        // The offhand item is always recorded under LeftHand; LeftHandAlt is never written here.
        if (equipmentList.ContainsKey(PlayerEquipSlot.LeftHand))
        {
            equipmentList[PlayerEquipSlot.LeftHand] = weaponItem;
        }
        else
        {
            equipmentList.Add(PlayerEquipSlot.LeftHand, weaponItem);
        }
    }

    /// <summary>
    /// The item is recorded under the slot before routing, so even item types that match no case
    /// still appear in GetItemInSlot. The item must be non-null, because itemType is read after the
    /// record is made.
    /// </summary>
    public void SetWeapon(PlayerEquipSlot slot, InventoryItem item)
    {
        if (equipmentList.ContainsKey(slot))
        {
            equipmentList[slot] = item;
        }
        else
        {
            equipmentList.Add(slot, item);
        }

        switch (item.itemType)
        {
            case InventoryItem.Type.EquipRightHand:
                if (rightHand == null)
                    rightHand = GetComponent<WeaponControl>();

                // The right hand receives the slot as well, so it can tell RightHand from
                // RightHandAlt.
                rightHand.SetWeapon(slot, item);
                break;
            case InventoryItem.Type.EquipLeftHand:
                if (leftHand == null)
                    leftHand = GetComponent<WeaponOffhandControl>();
                leftHand.SetWeapon(item);
                break;
        }
    }

    public InventoryItem GetRightHandWeapon()
    {
        // The result comes from the component's current weapon, not from equipmentList. It is null
        // when WeaponControl is absent or not yet fetched.
        if (rightHand)
        {
            return rightHand.GetCurrentWeaponitem();
        }
        else
        {
            return null;
        }
    }

    public InventoryItem GetLeftHandWeapon()
    {
        if (leftHand)
        {
            return leftHand.GetCurrentWeaponitem();
        }
        else
        {
            return null;
        }
    }

    public InventoryItem GetItemInSlot(PlayerEquipSlot type)
    {
        Debug.Log("GetItemInSlot: " + type);
        if (equipmentList.ContainsKey(type))
        {
            return equipmentList[type];
        }
        else
        {
            return null;
        }
    }

    public Color GetArrowColor()
    {
        // Reads straight from the offhand component, so leftHand must already be set by Start or
        // by a left-hand setter.
        return leftHand.GetCurrentWeaponColor();
    }
}

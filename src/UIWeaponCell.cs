/*
 * A weapon cell in the weapons menu. Highlighting it shows the weapon's stats, and clicking it
 * equips the weapon in the right hand if the player owns at least one. A locked-in highlighter
 * object marks the equipped weapon. checkItem turns it on for the weapon currently held, and on
 * equip the master menu is asked to clear the locks on other cells.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWeaponCell : UICollectableCell
{
    public GameObject lockedInHighlighter;

    protected override void updateText()
    {
        base.updateText();
        // Forces left-to-right layout on both text areas after the base class updates the text.
        itemInfoTextArea.isRightToLeftText = false;
        itemNameTextArea.isRightToLeftText = false;
    }
    public override void Highlight()
    {
        // masterMenu is cast to UIMenuWeapons, so this cell needs that menu type as its master.
        base.Highlight();
        ((UIMenuWeapons)masterMenu).SetWeaponStats(itemData);
        updateText();
    }

    protected override void checkItem()
    {
        base.checkItem();
        if (PlayerEquipment.instance)
        {
            InventoryItem currWeapon = PlayerEquipment.instance.GetRightHandWeapon();
            if (currWeapon && currWeapon.id == itemId)
            {
                EngageLock();
            }
        }
    }

    public override void Clicked()
    {
        // checkItem runs first so that the lock state matches the held weapon before the base
        // click handling.
        checkItem();

        base.Clicked();

        if (itemData && itemData.stackCount > 0)
        {
            //You have this item, equip it
            Debug.Log("HAS ITEM");
            if (PlayerEquipment.instance) {
                InventoryItem oldWeapon = PlayerEquipment.instance.GetRightHandWeapon();
                PlayerEquipment.instance.SetRightHandWeapon(itemData.id, true);
                EngageLock();
                masterMenu.ClearLockSelection(this);

                // The equip sound only plays when the new weapon differs from the one held before.
                if (oldWeapon != itemData)
                {
                    SoundEngine.Event("WeaponEquip", gameObject);
                }
            }
        } else
        {
            Debug.Log("DOESNT HAVE THIS ITEM: ");
        }
    }

    public override void DisengageLock()
    {
        if (lockedInHighlighter) {
            lockedInHighlighter.SetActive(false);
        }
    }
    public void EngageLock()
    {
        if (lockedInHighlighter)
        {
            lockedInHighlighter.SetActive(true);

            // The umbrella's highlight is tinted while the save's slash_counter_non_umb count is
            // zero or below, and white otherwise.
            if (itemId == "umbrella")
            {
                Image highlight = lockedInHighlighter.GetComponent<Image>();
                if (highlight)
                {
                    if (GameSave.GetSaveData().GetCountKey("slash_counter_non_umb") <= 0)
                    {
                        highlight.color = new Color(1f, 0.47f, 0.64f);
                    } else
                    {
                        highlight.color = Color.white;
                    }
                }
            }
        }
    }
}

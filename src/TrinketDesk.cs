/*
 * Shows desk objects that match one save's progress. It loads the save named by saveId, or the
 * current save data when saveId is empty. It then shows each item whose key count is above zero,
 * and the weapon whose reqKeyId equals the save's weaponId. Without a loaded save, or when no
 * weapon matches, the first weapon is shown; with no loaded save, every item is hidden. Start
 * loads once, and SaveSlot.EraseSave calls Load again after wiping a save.
 */
using System;
using UnityEngine;

public class TrinketDesk : MonoBehaviour
{
    [Serializable]
    public struct DeskItem
    {
        public GameObject objRef;

        /// <summary>
        /// For items, a count key in the save; for weapons, the value compared with the save's
        /// weaponId.
        /// </summary>
        public string reqKeyId;
    }

    private GameSave saveFile;

    /// <summary>
    /// Names the save to read; an empty string switches to the current save data.
    /// </summary>
    public string saveId = "slot1";

    public DeskItem[] itemList;

    public DeskItem[] weaponList;

    public void Load()
    {
        this.loadSave();
    }

    private void loadSave()
    {
        if(saveId != "")
        {
            this.saveFile = new GameSave(this.saveId);
            this.saveFile.Load(false);
        }
        else
        {
            this.saveFile = GameSave.GetSaveData();
        }
        if (this.saveFile.IsLoaded())
        {
            Debug.Log("Trinket desk Loaded: " + this.saveId);
            this.initTrinkets();
            this.initWeapons();
        }
        else
        {
            Debug.Log("Trinket desk no save at: " + this.saveId);
            loadDefaults();
        }
    }

    private void Start()
    {
        loadSave();
    }

    private void initTrinkets()
    {
        for (int i = 0; i < this.itemList.Length; i++)
        {
            // An item is shown once its key count is at least one.
            if (this.saveFile.GetCountKey(this.itemList[i].reqKeyId) > 0)
            {
                this.itemList[i].objRef.SetActive(true);
            }
            else
            {
                this.itemList[i].objRef.SetActive(false);
            }
        }
    }

    private void loadDefaults()
    {
        for (int i = 0; i < this.weaponList.Length; i++)
        {
            this.weaponList[i].objRef.SetActive(false);
        }
        // Falls back to the first weapon only if the list has one and its object is set.
        if (weaponList.Length > 0 && this.weaponList[0].objRef != null)
        {
            this.weaponList[0].objRef.SetActive(true);
        }
        for (int i = 0; i < this.itemList.Length; i++)
        {
            this.itemList[i].objRef.SetActive(false);
        }
    }

    private void initWeapons()
    {
        bool weaponLoaded = false;
        for (int i = 0; i < this.weaponList.Length; i++)
        {
            // Every weapon whose reqKeyId matches weaponId is shown; the others are hidden.
            if (this.saveFile.weaponId == this.weaponList[i].reqKeyId)
            {
                this.weaponList[i].objRef.SetActive(true);
                weaponLoaded = true;
            }
            else
            {
                this.weaponList[i].objRef.SetActive(false);
            }
        }
        // No weapon matched, so the first weapon is shown as a default.
        if(!weaponLoaded && weaponList.Length > 0 && this.weaponList[0].objRef != null)
        {
            this.weaponList[0].objRef.SetActive(true);
        }
    }
}

/*
 * Holds the player's owned items as a list of InventoryItem components taken from ItemDatabase, so
 * counts live on those shared components. Every count change but the new-game defaults is also
 * mirrored into the save's count keys. LoadDefaultValues builds a new-game inventory, and Load
 * rebuilds the list from saved counts. The currency item, shown as souls, and seeds are read by id
 * and pushed to the registered UICount displays, which FixedUpdate refreshes when a shown value
 * differs. Static helpers turn stat item levels into multipliers, a player level and an upgrade
 * price.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using static InventoryItem;

public class Inventory : MonoBehaviour {

    /// <summary>
    /// Set in Awake and cleared on destroy only while it still points at this object.
    /// </summary>
    public static Inventory instance;

	public int playerCurrencyCount;
	/// <summary>
	/// Being in this list is what "owned" means. GetItem returns null for anything not listed, and
	/// the UI cells treat that null as not owned.
	/// </summary>
	List<InventoryItem> itemList = new List<InventoryItem>();

	UICount uiSeedCount;
	UICount uiSoulCount;

	void Awake(){
		instance = this;
	}

	void OnDestroy(){
		if (instance == this)
		{
			instance = null;
		}
	}

	void Start () {
		// Start always resets the inventory to the defaults. Restoring saved counts is done by
		// Load.
		LoadDefaultValues();
	}

	public void LoadDefaultValues(){
		itemList.Clear();
		// Everything except the sword starts at 0 but is still listed, so GetItem finds it. For
		// example, currency is present with a count of 0.
		AddItem("sword", 1, false);
		AddItem("upgrade_sword", 0, false);
		AddItem("upgrade_roll", 0, false);
		AddItem("upgrade_arrow", 0, false);
		AddItem("upgrade_bomb", 0, false);
		AddItem("upgrade_fire", 0, false);
		AddItem("upgrade_hook", 0, false);
		AddItem("currency", 0, false);
		AddItem("truth_keys", 0, false);
		AddItem("heart_shard", 0, false);
		AddItem("arrow_shard", 0, false);
		AddItem("stat_melee", 0, false);
		AddItem("stat_dexterity", 0, false);
		AddItem("stat_haste", 0, false);
		AddItem("stat_magic", 0, false);

        if (uiSeedCount){
            int c = GetSeedCount();
            uiSeedCount.UpdateCount(c);
        }

        if (uiSoulCount)
        {
            int c = GetSoulCount();
            uiSoulCount.UpdateCount(c);
        }
	}

	public void Load(){
        Debug.Log("Inventory Load");
        GameSave dataForSave = GameSave.GetSaveData();
        itemList.Clear();
		for (int i = 0; i < ItemDatabase.instance.data.Length; i++){
			int c = dataForSave.GetCountKey(ItemDatabase.instance.data[i].id);
            // Saved counts are written straight onto the database components, including zero
            // counts for items left out of the list.
            ItemDatabase.instance.data[i].stackCount = c;
            // Items with a zero count are not added, so after Load, GetItem returns null for them;
            // currency stays listed at zero, as in LoadDefaultValues, so souls can be gained.
            if (c > 0 || ItemDatabase.instance.data[i].id == "currency")
			{
				itemList.Add(ItemDatabase.instance.data[i]);
			}
		}

        if (uiSeedCount){
            int c = GetSeedCount();
            uiSeedCount.UpdateCount(c);
        }

        if (uiSoulCount)
        {
            int c = GetSoulCount();
            uiSoulCount.UpdateCount(c);
        }
	}

    public void ConsumeSeeds(int count){
        instance.ConsumeItem("seed", count);
    }

    public void ConsumeSouls(int count)
    {
        // Passes a negative change to changeCurrencyCount. There is no lower bound.
        changeCurrencyCount(-count);
    }

    public static void GainSoul(int count=1)
    {
        // Does nothing when no Inventory instance exists.
        if (instance)
        {
            changeCurrencyCount(count);
        }
    }

    void updateCounters()
    {
        if (uiSeedCount){
            int seeds = GetSeedCount();
            // Pushes a value to the display only when it differs, so each physics step skips
            // redundant UpdateCount calls.
            if (uiSeedCount.GetValue() != seeds)
            {
                uiSeedCount.UpdateCount(seeds);
            }
        }

        if (uiSoulCount)
        {
            int souls = GetSoulCount();
            if (uiSoulCount.GetValue() != souls)
            {
                uiSoulCount.UpdateCount(souls);
            }
        }
    }

    public void SetUiCounter(string id, UICount uiItem){
        // Only the ids "seeds" and "souls" register a display. Any other id is ignored.
        if (id == "seeds"){
            uiSeedCount = uiItem;
        }
        else if (id == "souls")
        {
            uiSoulCount = uiItem;
        }
    }

    void FixedUpdate()
    {
        updateCounters();
    }

    static void changeCurrencyCount(int changeValue){
        if (instance)
        {
            InventoryItem currency = instance.GetItem("currency");
            if (currency)
            {
                currency.stackCount += changeValue;
                // Only the count key is set here. No save call follows.
                GameSave.GetSaveData().SetCountKey(currency.id, currency.stackCount);
            }
        }
    }

    public void AddItem(InventoryItem i, int quantity = 1, bool save = true)
    {
        // An item already listed is incremented. An unlisted item has its count overwritten, so
        // adding 3 of an unlisted item leaves 3 whatever stackCount held before.
        if (itemList.Contains(i))
        {
            i.stackCount += quantity;
        }
        else
        {
            i.stackCount = quantity;
            itemList.Add(i);
        }
        Debug.Log("ADD ITEM TO INVENTORY: " + i.id + " stackCount: " + i.stackCount);
        i.unlocked = true;
        updateInventory();
        if (save)
            GameSave.GetSaveData().SetCountKey(i.id, i.stackCount);
    }

    public void RemoveItem(InventoryItem i)
    {
        // The item's stackCount is left as it is and written to the save key.
        itemList.Remove(i);
        updateInventory();
        GameSave.GetSaveData().SetCountKey(i.id, i.stackCount);
    }

    public int GetSeedCount(){
        int c = 0;
        InventoryItem seeds = GetItem("seed");
        if (seeds)
        {
            c = seeds.stackCount;
        }
        return c;
    }

    public int GetSoulCount()
    {
        int c = 0;
        InventoryItem currency = GetItem("currency");
        if (currency)
        {
            c = currency.stackCount;
        }
        return c;
    }

    public InventoryItem GetItem(string id){
        for (int i = 0; i < itemList.Count; i++)
        {
            // Linear search that returns the first item with a matching id.
            if (itemList[i].id == id)
            {
                return itemList[i];
            }
        }
        return null;
    }

    public int GetItemCount(string id){
        for (int i = 0; i < itemList.Count; i++)
        {
            if (itemList[i].id == id)
            {
                return itemList[i].stackCount;
            }
        }
        Debug.Log("Cant find item: " + id);
        return 0;
    }

    public void ConsumeItem(InventoryItem i, int count=1, bool canRemove=true){
        // The count is subtracted even past zero. With canRemove false the item stays listed at
        // zero or below.
        i.stackCount -= count;
        if (canRemove && (i.stackCount <= 0))
        {
            RemoveItem(i);
        }
        // The key is written after any removal too, so the save records the final count.
        // SaveGameState then persists it.
        GameSave.GetSaveData().SetCountKey(i.id, i.stackCount);
        GameSave.SaveGameState();
    }

    public void ConsumeItem(string id, int count = 1, bool canRemove = true)
    {
        InventoryItem item = GetItem(id);
        if (item)
        {
            ConsumeItem(item, count, canRemove);
        }
    }

    void updateInventory(){
    }

    public List<InventoryItem> GetItemsOfType(InventoryItem.Type t){
        List<InventoryItem> list = new List<InventoryItem>();
        for (int i = 0; i < itemList.Count; i++)
        {
            if (itemList[i].itemType == t)
            {
                list.Add(itemList[i]);
            }
        }
        return list;
    }

	public void AddItem(string id, int quantity = 1, bool save = true)
	{
		// Items are taken from the database by id. An unknown id is only logged.
		InventoryItem itemToAdd = ItemDatabase.instance.GetItem(id);
		if (itemToAdd != null)
		{
            AddItem(itemToAdd, quantity, save);
            return;
		}
        Debug.Log("ERROR: ITEM [" + id + "] NOT FOUND");
	}

    public void SetItemCount(string id, int quantity = 1)
    {
        InventoryItem itemToAdd = ItemDatabase.instance.GetItem(id);
        // Sets the count outright rather than adding to it, and does not write the save count key,
        // unlike AddItem.
        if (itemList.Contains(itemToAdd))
        {
            itemToAdd.stackCount = quantity;
        }
        else
        {
            itemToAdd.stackCount = quantity;
            itemList.Add(itemToAdd);
        }
        Debug.Log("ADD ITEM TO INVENTORY: " + itemToAdd.id);
        itemToAdd.unlocked = true;
        updateInventory();
    }

    public static float GetMeleeDamageModifier()
    {
        InventoryItem item = instance.GetItem("stat_melee");
        if (item)
        {
            // Each level adds its per-upgrade share. For example, 3 melee levels at 0.1 give 1.3.
            return 1.0f + (item.stackCount * Globals.instance.meleeDamagePerUpgrade);
        }
        return 1.0f;
    }

    public static float GetMeleeRangeModifier()
    {
        InventoryItem item = instance.GetItem("stat_melee");
        if (item)
        {
            return 1.0f + (item.stackCount * Globals.instance.meleeRangePerUpgrade);
        }
        return 1.0f;
    }

    public static float GetMagicDamageModifier()
    {
        InventoryItem item = instance.GetItem("stat_magic");
        if (item)
        {
            return 1.0f + (item.stackCount * Globals.instance.rangedDamagePerUpgrade);
        }
        return 1.0f;
    }

    public static float GetSpeedModifier()
    {
        InventoryItem item = instance.GetItem("stat_haste");
        if (item)
        {
            return 1.0f + (item.stackCount * Globals.instance.speedPerUpgrade);
        }
        return 1.0f;
    }

    public static float GetRollSpeedModifier()
    {
        InventoryItem item = instance.GetItem("stat_haste");
        if (item)
        {
            return 1.0f + (item.stackCount * Globals.instance.rollSpeedPerUpgrade);
        }
        return 1.0f;
    }

    public static float GetDexterityModifier()
    {
        InventoryItem item = instance.GetItem("stat_dexterity");
        if (item)
        {
            // This multiplier shrinks as the level rises. For example, 2 levels at 0.05 give 0.9.
            return 1.0f - (item.stackCount * Globals.instance.hastePerUpgrade);
        }
        return 1.0f;
    }

    public static float GetDexterityLevel()
    {
        InventoryItem item = instance.GetItem("stat_dexterity");
        if (item)
        {
            return (item.stackCount);
        }
        return 0;
    }

    public static int GetPlayerLevel(){
        // The level starts at 1 and adds the four stat levels. For example, haste 2 and melee 1
        // give level 4.
        int lvl = 1;
        InventoryItem item =  instance.GetItem("stat_haste");
        if(item){
            lvl += item.stackCount;
        }
        item =  instance.GetItem("stat_melee");
        if(item){
            lvl += item.stackCount;
        }
        item =  instance.GetItem("stat_magic");
        if(item){
            lvl += item.stackCount;
        }
        item =  instance.GetItem("stat_dexterity");
        if(item){
            lvl += item.stackCount;
        }
        return lvl;
    }

    public static int GetCostPerLevel(int lvl){
        // The linear formula is computed first. A cost table entry replaces it when the level is
        // inside the table. Past the end of the table, the last entry is reused, so with a table
        // of {10, 20, 30}, level 5 costs 30. An empty table keeps the linear result.
        int cost = Globals.instance.baseUpgradeCost + (Globals.instance.upgradeIncreasePerLevel * lvl);
        if (Globals.instance && (Globals.instance.upgradeCostPerLevel.Length > lvl))
        {
            Debug.Log(lvl + " - Cost: " + Globals.instance.upgradeCostPerLevel[lvl]);
            cost = Globals.instance.upgradeCostPerLevel[lvl];
        }else if(Globals.instance){
            // reuse final level repeatedly
            lvl = Globals.instance.upgradeCostPerLevel.Length - 1;
            if(lvl >= 0){
                Debug.Log(lvl + " - Cost (repeat last): " + Globals.instance.upgradeCostPerLevel[lvl]);
                cost = Globals.instance.upgradeCostPerLevel[lvl];
            }
        }
        return cost;
    }
}

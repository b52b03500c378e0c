/*
 * Collects every InventoryItem component under this object into an array at Awake and serves them
 * by id or by type. Inventory lists and changes these same components.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemDatabase : MonoBehaviour
{
    public static ItemDatabase instance;

    public InventoryItem[] data;
	void Awake () {
		instance = this;
		data = GetComponentsInChildren<InventoryItem>();
        Debug.Log("Inventory database populated, contains: " + data.Length);
	}

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public InventoryItem GetItem(string id)
    {
        for (int i = 0; i < data.Length; i++)
        {
            if (data[i].id == id)
            {
                return data[i];
            }
        }
        return null;
    }

    public List<InventoryItem> GetItemsOfType(InventoryItem.Type t, bool unlocked = true)
    {
        List<InventoryItem> list = new List<InventoryItem>();
        for (int i = 0; i < data.Length; i++)
        {
            // Both the type and the unlocked flag must match, so passing false returns only items
            // that are still locked.
            if (data[i].itemType == t && data[i].unlocked == unlocked)
            {
                list.Add(data[i]);
            }
        }
        return list;
    }
}

/*
 * Collectable cell that shows a collected count out of 4 from save data instead of the stack
 * count. It can also show the item from the item database when the item is not in the inventory.
 */
using UnityEngine;
using TMPro;

public class UICollectableCellLimited : UICollectableCell
{
	public bool showRegardlessOfCounter;

	protected override void checkItem()
	{
		int collected = GameSave.GetSaveData().GetCountKey(itemId + "_complete");

		// The counter is hidden once the _complete key reaches 2. The shown count comes from the
		// plain itemId key, so 3 displays 3/4.
		if (collected >= 2)
		{
			counter.gameObject.SetActive(false);
		}

		collected = GameSave.GetSaveData().GetCountKey(itemId);

		if (Inventory.instance == null)
		{
			return;
		}

		if (showRegardlessOfCounter)
		{
			itemData = ItemDatabase.instance.GetItem(itemId);
		}
		else
		{
			itemData = Inventory.instance.GetItem(itemId);
		}
		

		Debug.Log(name + "[" + itemId + "] GOT ITEM " + itemData);

		if (itemData != null)
		{
			Debug.Log("StackCount: " + itemData.stackCount.ToString());
			setIconVisible(true);
			if (counter)
			{
				counter.text = collected.ToString() + "/4";
			}
		}
		else
		{
			setIconVisible(false);
		}

		if (!dontUpdateTextOnActivation)
		{
			updateText();
		}
	}
}

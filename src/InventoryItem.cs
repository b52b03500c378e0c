/*
 * Describes one item as a component: its id, category, count and shop data. The name and
 * description are returned as text keys built from the id, so the id "sword" gives "sword_name".
 */
using UnityEngine;


public class InventoryItem : MonoBehaviour
{

    public enum Type { Collectable, Consumable, EquipRightHand, EquipLeftHand, Enchant }
	public string id;
    public Type itemType;
    public int stackCount;
    public Sprite uiImage;
    public int currencyCost;
    public int maxStack = 99;
    public bool unlocked = true;
    public string specialItemRequirement;
    public GameObject prefab;
    public string description;

    public string GetItemName(){
        return (id + "_name");
    }

    public string GetItemDescription(){
        return (id + "_desc");
    }

    public virtual void Use()
    {

    }

    public bool IsUnique(){
        return maxStack == 1;
    }
}

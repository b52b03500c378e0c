/*
 * Opens the shop menu under the UI canvas when triggered. If the menu object is destroyed while
 * still triggered, FixedUpdate calls Reset so the shop can be triggered again.
 */
using UnityEngine;

public class Shopkeeper : ButtonTarget
{
    public GameObject shopMenuPrefab;

    GameObject shopMenuInstance;

    public override void Trigger()
    {
        base.Trigger();
        shopMenuInstance = Instantiate(shopMenuPrefab, UI_Canvas.instance.transform);
    }

    void FixedUpdate()
    {
        if(shopMenuInstance == null && IsTriggered())
        {
            Debug.Log("NO SHOP INSTANCE");
            Reset();
        }
    }
}

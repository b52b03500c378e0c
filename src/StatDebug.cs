/*
 * Lights the first N child images white and greys out the rest, where N is the inventory count for
 * id; for example, count 3 with five images gives three white and two grey.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatDebug : MonoBehaviour
{
    public string id;
    Image[] img;

    private void Start()
    {
        img = GetComponentsInChildren<Image>();
    }

    void setTotal(int value)
    {
        for (int i = 0; i < img.Length; i++)
        {
            img[i].color = i < value ? Color.white : Color.grey;
        }
    }

    private void Update()
    {
        setTotal(Inventory.instance.GetItemCount(id));
    }
}

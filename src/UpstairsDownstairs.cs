/*
 * Whenever the player enters this trigger, the target object is set active or inactive according
 * to the on flag.
 */
using UnityEngine;

public class UpstairsDownstairs : MonoBehaviour
{
    public bool on;
    public GameObject theObject;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            theObject.SetActive(on);
        }
    }
}

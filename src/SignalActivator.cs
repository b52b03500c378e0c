/*
 * Switches the assigned object on when ActivateObject is called; nothing here turns it off.
 */
using UnityEngine;

public class SignalActivator : MonoBehaviour {

    public GameObject obj;

    public void ActivateObject()
    {
        obj.SetActive(true);
    }
}

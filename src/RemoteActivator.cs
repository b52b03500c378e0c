/*
 * Exposes TurnOn and TurnOff methods that activate or deactivate the single target GameObject.
 */
using Cinemachine;
using UnityEngine;

public class RemoteActivator : MonoBehaviour
{
    public GameObject target;

    public void TurnOn()
    {
        target.SetActive(true);
    }
    public void TurnOff()
    {
        target.SetActive(false);
    }
}

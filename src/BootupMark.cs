/*
 * Calls GameConfig.Load each time this Unity component becomes enabled.
 */
using UnityEngine;

public class BootupMark : MonoBehaviour
{
    void OnEnable()
    {
        GameConfig.Load();
    }
}

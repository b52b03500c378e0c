/*
 * Once the save has unlockKeyId, shows the wet or dry object when its key unlocks and then
 * disables itself to stop polling; if both keys unlock in the same step, both objects appear.
 */
using UnityEngine;

public class WetDryTester : MonoBehaviour {

    public string unlockKeyId;
    public BaseKey wetKey;
    public BaseKey dryKey;
    public GameObject wetObject;
    public GameObject dryObject;

    void FixedUpdate()
    {
        if(GameSave.currentSave != null && GameSave.currentSave.IsKeyUnlocked(unlockKeyId))
        {
            if(wetKey.IsUnlocked())
            {
                wetObject.SetActive(true);
                enabled = false;
            }
            if(dryKey.IsUnlocked())
            {
                dryObject.SetActive(true);
                enabled = false;
            }
        }
    }
}

/*
 * Lights one child icon per smash counted under this key's uniqueId and unlocks once the count
 * reaches the number of icons.
 */
using UnityEngine;

public class PotSmashCounterKey : BaseKey
{
    private int requiredCount = 0;
    PotCounterIcon[] iconList;

    private void Start()
    {
        iconList = GetComponentsInChildren<PotCounterIcon>();
        requiredCount = iconList.Length;
        // Forced so that icons already earned show full glow without a sound.
        updateIcons(true);
    }

    private void FixedUpdate()
    {
        if (IsLocked())
        {
			updateIcons (false);
            if (PotKey.GetSmashCount(uniqueId) >= requiredCount)
            {
                SoundEngine.Event("PotDoorComplete", gameObject);
                Unlock();
            }
        }
    }

	void updateIcons(bool force = false)
	{
		// With 3 icons and a count of 2, the first two light up. Reaching 3 marks the group done
		// with 100, which still passes the unlock check.
		int count = PotKey.GetSmashCount(uniqueId);
        
		for (int i = 0; i < iconList.Length; i++) {
			if (i >= count) {
				iconList [i].Lock ();
			} else {
				iconList [i].Unlock (force);
			}
		}

		if (count >= iconList.Length) {
			PotKey.SmashedAll (uniqueId);
		}
	}
}

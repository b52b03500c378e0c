/*
 * Tracks plant collection through the save data. Once a second, FixedUpdate reads the trackId
 * count and compares it with maxPlants. When none remain it sets finishedId and disables itself;
 * with one left it sets finalId once. The remaining count is always sent to the speech bubble.
 * SpeechComplete finds the first area whose id list still holds a locked key, sets "pothead_pots_"
 * plus that area as lastLocationLine's first speech id, and triggers that line half a second
 * later. The debug helpers unlock one area list per call in the same order.
 */
using UnityEngine;

public class PotCounter : MonoBehaviour
{
    public NPCSpeechBubble speechBubble;
    public NPCCharacter lastLocationLine;
    public string trackId = "plant_count";
    public int maxPlants;
    public string finishedId = "allplants";
    public string finalId = "";
    public string[] ids_forest;
    public string[] ids_dungeon;
    public string[] ids_swamp;
    public string[] ids_connect_caves;
    public string[] ids_fortress;
    public string[] ids_fortress_outside;
    public string[] ids_mountaintops;
    public string[] ids_graveyard;
    public string[] ids_crypt;
    public string[] ids_gardens;
    public string[] ids_mansion;
    public string[] ids_basement_lab;
    /// <summary>
    /// False at Start when "pothead_nightgarden1" is still locked, which skips the location hint
    /// after the first speech.
    /// </summary>
    bool canShowLastLine = true;
    
    int plant_count;
    float checkTimer;
    bool done;

    bool setLast;

    /// <summary>
    /// Counts down to triggering lastLocationLine; set to 0.5 by SpeechComplete.
    /// </summary>
    float repeatDelay;

    bool debug_buttondown;

	void Start ()
    {
        // A completed count disables the component, which stops FixedUpdate, but public methods
        // such as SpeechComplete can still be called.
        done = GameSave.GetSaveData().IsKeyUnlocked(finishedId);
        plant_count = GameSave.GetSaveData().GetCountKey(trackId);
        if (done)
        {
            enabled = false;
        }
        if (!GameSave.GetSaveData().IsKeyUnlocked("pothead_nightgarden1"))
        {
            canShowLastLine = false;
        }
    }
	
	void FixedUpdate ()
    {
        if (checkTimer < 1f)
        {
            checkTimer += Time.fixedDeltaTime;
            // checkTimer goes back to 0 after each check, so the save data is read once a second.
            // Example with maxPlants 20: a count of 19 leaves 1 and calls lastOne, and a count of
            // 20 or more calls finish.
            if (checkTimer >= 1f)
            {
                plant_count = GameSave.GetSaveData().GetCountKey(trackId);
                if (maxPlants - plant_count <= 0)
                {
                    finish();
                }
                else if (maxPlants - plant_count == 1)
                {
                    lastOne();
                }

                if (speechBubble)
                {
                    // The same remaining count is sent to the bubble on every check.
                    speechBubble.SetIntegerInjectionValue(maxPlants - plant_count);
                }
                checkTimer = 0f;
            }
        }

        if (repeatDelay > 0)
        {
            repeatDelay -= Time.fixedDeltaTime;
            if (repeatDelay <= 0)
            {
                repeatDelay = 0;
                lastLocationLine.Trigger();
            }
        }
	}

    void finish()
    {
        GameSave.GetSaveData().SetKeyState(finishedId, true, false);
        enabled = false;
        done = true;
    }

    void lastOne()
    {
        // setLast is not saved, so the finalId key is set at most once per instance.
        if (!setLast)
        {
            setLast = true;
            // With an empty finalId, the last-plant step sets no key.
            if (finalId != "")
            {
                GameSave.GetSaveData().SetKeyState(finalId, true, false);
            }
        }
    }

    /// <summary>
    /// Checks the areas in a fixed order: forest, dungeon, swamp, fortress, fortress_outside,
    /// mountaintops, graveyard, crypt, gardens, mansion, basement_lab, and connect_caves last.
    /// Returns an empty string when every list is fully unlocked.
    /// </summary>
    string checkLists()
    {
        string str = "";

        GameSave sd = GameSave.GetSaveData();
        if (checkArray(sd, ref ids_forest))
        {
            str = "forest";
        }
        else if (checkArray(sd, ref ids_dungeon))
        {
            str = "dungeon";
        }
        else if (checkArray(sd, ref ids_swamp))
        {
            str = "swamp";
        }
        else if (checkArray(sd, ref ids_fortress))
        {
            str = "fortress";
        }
        else if (checkArray(sd, ref ids_fortress_outside))
        {
            str = "fortress_outside";
        }
        else if (checkArray(sd, ref ids_mountaintops))
        {
            str = "mountaintops";
        }
        else if (checkArray(sd, ref ids_graveyard))
        {
            str = "graveyard";
        }
        else if (checkArray(sd, ref ids_crypt))
        {
            str = "crypt";
        }
        else if (checkArray(sd, ref ids_gardens))
        {
            str = "gardens";
        }
        else if (checkArray(sd, ref ids_mansion))
        {
            str = "mansion";
        }
        else if (checkArray(sd, ref ids_basement_lab))
        {
            str = "basement_lab";
        }
        else if (checkArray(sd, ref ids_connect_caves))
        {
            str = "connect_caves";
        }

        return str;
    }

    bool checkArray(GameSave save, ref string[] arr)
    {
        for (int i = 0; i < arr.Length; i++)
        {
            // Stops at the first locked id, so an empty list counts as complete.
            if (!save.IsKeyUnlocked(arr[i]))
            {
                Debug.Log("POT_ID checking: " + arr[i] + " key still not unlocked");
                return true;
            }
        }
        return false;
    }

    public void SpeechComplete()
    {
        if (canShowLastLine)
        {
            string str = checkLists();
            if (str != "")
            {
                repeatDelay = 0.5f;
                // Example: with all forest ids unlocked and one dungeon id locked, the id becomes
                // "pothead_pots_dungeon". Only the first speech entry is changed.
                lastLocationLine.speech_id[0].id = "pothead_pots_" + str;
            }
        }
        else
        {
            // The first skipped speech only re-arms the flag, so hints appear from the next
            // completed speech on.
            canShowLastLine = true;
        }
    }

    int debugCount;

    /// <summary>
    /// Each call unlocks the next area list in checkLists order; from the thirteenth call on, only
    /// the counter moves.
    /// </summary>
    void debug()
    {
        GameSave s = GameSave.GetSaveData();
        if (debugCount == 0)
        {
            debug_unlock(s, ref ids_forest);
        }
        else if (debugCount == 1)
        {
            debug_unlock(s, ref ids_dungeon);
        }
        else if (debugCount == 2)
        {
            debug_unlock(s, ref ids_swamp);
        }
        else if (debugCount == 3)
        {
            debug_unlock(s, ref ids_fortress);
        }
        else if (debugCount == 4)
        {
            debug_unlock(s, ref ids_fortress_outside);
        }
        else if (debugCount == 5)
        {
            debug_unlock(s, ref ids_mountaintops);
        }
        else if (debugCount == 6)
        {
            debug_unlock(s, ref ids_graveyard);
        }
        else if (debugCount == 7)
        {
            debug_unlock(s, ref ids_crypt);
        }
        else if (debugCount == 8)
        {
            debug_unlock(s, ref ids_gardens);
        }
        else if (debugCount == 9)
        {
            debug_unlock(s, ref ids_mansion);
        }
        else if (debugCount == 10)
        {
            debug_unlock(s, ref ids_basement_lab);
        }
        else if (debugCount == 11)
        {
            debug_unlock(s, ref ids_connect_caves);
        }
        debugCount++;
    }

    void debug_unlock(GameSave saveData, ref string[] ids)
    {
        for (int i = 0; i < ids.Length; i++)
        {
            saveData.SetKeyState(ids[i], true, false);
            // Adds one to the "plant_count" count key for every id in the list, so FixedUpdate
            // sees the new total on its next check.
            saveData.IncreaseCountKey("plant_count", 1);
            Debug.Log("POT_ID Unlocking: " + ids[i]+ " count: " + saveData.GetCountKey("plant_count"));
        }
    }
}

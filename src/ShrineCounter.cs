/*
 * Counts shrines from a save count key and reacts to how many are left. Once a second it reads the
 * count and sends the remaining number to the speech bubble. It saves finishedId when none remain
 * and finalId once when one remains. Start disables the component if finishedId is already
 * unlocked.
 */
using UnityEngine;

public class ShrineCounter : MonoBehaviour
{
    public NPCSpeechBubble speechBubble;
    public string trackId = "shrine_count";
    public int maxShrines;
    public string finishedId = "allplants";
    public string finalId = "";

    public string overrideFirstIfThisKeyOpen;

    int shrine_count;
    float checkTimer;
    bool done;


    bool setLast;
    // Start is called before the first frame update
    void Start()
    {
        var save = GameSave.GetSaveData();

        done = save.IsKeyUnlocked(finishedId);
        shrine_count = save.GetCountKey(trackId);

        // When the given key is unlocked, a fixed story key is also set on load.
        if (overrideFirstIfThisKeyOpen != "" && save.IsKeyUnlocked(overrideFirstIfThisKeyOpen))
        {

            save.SetKeyState("stl_bigcrow_1", true, false);
        }

        if (done)
        {
            enabled = false;
        }
    }

    void FixedUpdate()
    {
        // checkTimer climbs to 1 and is reset to 0 after each check, so the save is read once per
        // second.
        if (checkTimer < 1f)
        {
            checkTimer += Time.fixedDeltaTime;
            if (checkTimer >= 1f)
            {
                shrine_count = GameSave.GetSaveData().GetCountKey(trackId);
                // With maxShrines 5, a count of 4 calls lastOne, and a count of 5 or more calls
                // finish.
                if (maxShrines - shrine_count <= 0)
                {
                    finish();
                }else if(maxShrines - shrine_count == 1)
                {
                    lastOne();
                }

                if (speechBubble)
                {
                    // Remaining can go negative if the count passes maxShrines; for example, 6 of
                    // 5 sends -1.
                    speechBubble.SetIntegerInjectionValue(maxShrines - shrine_count);
                }

                checkTimer = 0;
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
        // setLast is per instance and not saved, so a reloaded scene can set finalId again.
        if (!setLast)
        {
            setLast = true;
            if(finalId != "")
            GameSave.GetSaveData().SetKeyState(finalId, true, false);

        }

    }
}

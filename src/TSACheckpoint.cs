/*
 * Shows a cross when the player walks through and a tick when an object tagged FSpirit does, each
 * with a sound. Both are hidden after one second of physics time. The tick also unlocks an
 * achievement.
 */
using UnityEngine;

public class TSACheckpoint : MonoBehaviour
{
    public GameObject cross;
    public GameObject tick;

    float timer;

    TSAValue value;
    enum TSAValue { None, Cross, Tick}

    void Start()
    {
        showNone();
    }

    private void FixedUpdate()
    {
        if(timer > 0)
        {
            timer -= Time.fixedDeltaTime;
            if(timer <= 0)
            {
                showNone();
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            showCross();
        }
        else if (other.tag == "FSpirit")
        {
            showTick();
        }
    }

    void showCross()
    {
        // A repeat entry of the same kind within the second is ignored. An entry of the other kind
        // restarts the timer and switches the symbol at once.
        if (timer <= 0 || value != TSAValue.Cross)
        {
            value = TSAValue.Cross;
            timer = 1f;
            tick.SetActive(false);
            cross.SetActive(true);
            SoundEngine.Event("TSA_Negative", gameObject);
        }
    }

    void showTick()
    {
        if (timer <= 0 || value != TSAValue.Tick)
        {
            value = TSAValue.Tick;
            timer = 1f;
            cross.SetActive(false);
            tick.SetActive(true);
            SoundEngine.Event("TSA_Positive", gameObject);
            AchievementControl.UnlockAchievement("ach_tsa");
        }
    }

    void showNone()
    {
        value = TSAValue.None;
        cross.SetActive(false);
        tick.SetActive(false); 
    }
}

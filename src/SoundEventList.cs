/*
 * Plays the events in eventList one per PlayNextEvent call, in order, and does nothing after the
 * last one. PlayFirstSound plays firstSoundSpecialId only when it is set.
 */
using UnityEngine;

public class SoundEventList : MonoBehaviour
{
    public string[] eventList;
    public string firstSoundSpecialId;
    /// <summary>
    /// Never reset, so each event in the list plays at most once per instance.
    /// </summary>
    int index;
    
    public void PlayNextEvent()
    {
        Debug.Log("Sound Speech Event: " + index);
        if (index < eventList.Length)
        {
            SoundEngine.Event(eventList[index]);
            index++;
        }
    }

    public void PlayFirstSound()
    {
        if (firstSoundSpecialId != null && firstSoundSpecialId != "")
        {
            SoundEngine.Event(firstSoundSpecialId);
        }
    }
}

/*
 * Starts the boss music once and waits for a music-synchronised user cue to trigger the frog
 * spawn. The two start methods post the same event with MusicCallback registered and differ only
 * in the initial phase state. initialisedSound lets only whichever of them runs first post the
 * event.
 */
using UnityEngine;

public class FrogMusic : MonoBehaviour
{
    public FatSpawner fatSpawn;

    private bool initialisedSound;
    private bool phase1;
    private bool musicCalled;

    public void StartMusicFromCutscene()
    {
        if (!initialisedSound)
        {
            Debug.Log("FROG MUSIC: wait for cue (cutscene)");

            initialisedSound = true;
            AkSoundEngine.PostEvent("SwampKingBossStart", this.gameObject, (uint)AkCallbackType.AK_MusicSyncUserCue, MusicCallback, this);
            SoundEngine.SetState("SwampKingPhase", "Intro", false);

        }

    }
    public void PlayFromFrog()
    {
        if (!initialisedSound)
        {
            Debug.Log("FROG MUSIC: wait for cue");

            initialisedSound = true;
            AkSoundEngine.PostEvent("SwampKingBossStart", this.gameObject, (uint)AkCallbackType.AK_MusicSyncUserCue, MusicCallback, this);
            SoundEngine.SetState("SwampKingPhase", "Phase1", false);
        }
    }

    public void SetPhase1()
    {
        SoundEngine.SetState("SwampKingPhase", "Phase1", false);
       
    }

    /// <summary>
    /// Runs on each user cue of the posted music. The first cue that arrives after fatSpawn reports
    /// DidSendSignal sets musicCalled, so later cues are ignored. The spawn is triggered only if
    /// that cue is named Jump.
    /// </summary>
    private void MusicCallback(object in_cookie, AkCallbackType in_type, object in_callbackInfo)
    {
        Debug.Log("FROG MUSIC - CUE CALLED: " + (fatSpawn != null ? fatSpawn.DidSendSignal().ToString() : " NULL"));
        if (!musicCalled && fatSpawn != null && fatSpawn.DidSendSignal())
        {
            musicCalled = true;
            Debug.Log(" - FROG MUSIC CUE CALLED!");

            if ((in_callbackInfo as AkMusicSyncCallbackInfo).userCueName == "Jump")
            {
                if (fatSpawn)
                {
                    fatSpawn.MusicTriggerFrogSpawn();
                }
                else
                    Debug.Log("FAT FUCKUP");
            }
        }
    }
}

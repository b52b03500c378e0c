/*
 * Picks one line per scene load from speechPerSceneReload using a saved counter, then builds a
 * two-entry speech list. The first entry is the chosen line, which unlocks a per-character lock
 * key; the second is a "_re" line that requires that key and shares the first line's responses and
 * next script. Trigger advances the counter once per instance, and the lock key is cleared at
 * Start and on destroy.
 */
using UnityEngine;

public class NPCJefferson : NPCCharacter {
    public string speechCounterId;
    public SpeechKey[] speechPerSceneReload;

    string lockId;
    bool playedOnce;
    bool didLock;


    protected override void Start()
    {
        base.Start();
        lockId = speechCounterId + "_lock";
        GameSave.GetSaveData().SetKeyState(lockId, false, false);
        didLock = true;

        speech_id = new SpeechKey[2];

        int playCount = GameSave.GetSaveData().GetCountKey(speechCounterId);
        // A counter past the last line wraps to the first.
        if (playCount >= speechPerSceneReload.Length)
            playCount = 0;
        Debug.Log("JEFF: " + playCount);
        speech_id[0] = speechPerSceneReload[playCount];
        speech_id[0].unlocks = lockId;

        speech_id[1] = new SpeechKey();
        speech_id[1].id = speechPerSceneReload[playCount].id + "_re";
        speech_id[1].requiredKey = lockId;
        speech_id[1].responseList = speech_id[0].responseList;
        speech_id[1].nextScript = speech_id[0].nextScript;
    }

    public override void Trigger()
    {
        base.Trigger();
        if (!playedOnce)
        {
            playedOnce = true;
            int playCount = GameSave.GetSaveData().GetCountKey(speechCounterId);
            GameSave.GetSaveData().SetCountKey(speechCounterId, playCount + 1);
        }
    }

    void OnDestroy()
    {
        if (didLock && GameSave.GetSaveData() != null && lockId != null)
            GameSave.GetSaveData().SetKeyState(lockId, false, false);

    }

    protected override void unfocusCamera()
    {
    }
}

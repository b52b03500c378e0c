/*
 * Chooses which shrine hint this character gives. decideSecret walks secretIds, skipping shrines
 * already unlocked or not yet reachable with the player's items. It also passes over a saved
 * rotation count, 0 to 2, of reachable shrines, so consecutive conversations can name different
 * ones. It writes "secret_" plus the chosen id into the first speech entry and advances the
 * rotation in the save. With threeSecrets the choice is made three times at Start and
 * TryTellSecret plays the results in turn; otherwise each Trigger decides afresh.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class NPCSecrets : NPCCharacter
{
    public string[] secretIds;

    public bool threeSecrets;

    string secretsId = "secrets_number";
    int secretRotation;
    int secretDisplayCount;

    bool dontShowOutro;

    List<string> decidedSecrets = new List<string>();

    protected override void Start()
    {
        base.Start();
        if(threeSecrets)
        {
            decidedSecrets.Clear();
            // Each decideSecret call advances the saved rotation by one modulo 3, so three calls
            // leave it where it started. Repeated ids are dropped, so the list may hold fewer than
            // three.
            for (int s = 0; s < 3; s++)
            {
                decideSecret();
                if (!decidedSecrets.Contains(speech_id[0].id))
                    decidedSecrets.Add(speech_id[0].id);
            }
            for (int i = 0; i < decidedSecrets.Count; i++)
            {
                Debug.Log("J-DOG: " + decidedSecrets[i]);
            }
        }
    }

    static string lastSecretId = "";

    public override void Trigger()
    {
        if(!threeSecrets)
            decideSecret();
        base.Trigger();
    }

    public void TryTellSecret()
    {
        if(threeSecrets)
        {
            Debug.Log("J-DOG check count: " + secretDisplayCount + " --- " + decidedSecrets.Count);
            if (secretDisplayCount < decidedSecrets.Count)
            {
                speech_id[0].id = decidedSecrets[secretDisplayCount];
                Debug.Log("J-DOG: speech_id[0]" + speech_id[0].id);
                // A bare "secret_" means decideSecret ended with an empty id, so nothing plays for
                // that slot.
                if (speech_id[0].id != "secret_")
                {
                    Trigger();
                    cutscene.PauseTimeline();
                }
            }
            // The index advances and wraps at 3 even when the slot was empty or beyond the list.
            secretDisplayCount++;
            if(secretDisplayCount >= 3)
                secretDisplayCount = 0;
        }
        else
        {
            Trigger();
        }
    }

    void decideSecret()
    {

        secretRotation = GameSave.GetSaveData().GetCountKey(secretsId);
        if (secretRotation >= 3)
            secretRotation = 0;
        dontShowOutro = false;

        string firstId = "";


        // we will either get the secret after secretRotation times or after entire loop
        bool gotId = false;
        int tryId = 0;
        int tryRotation = secretRotation;
        int num_available_options = 0;
        // num_available_options counts every not-yet-unlocked id on every pass, reachable or not.
        // Example: with rotation 1 and reachable shrines A then B, A is passed over (tryRotation
        // goes from 1 to 0) and B is taken.
        while(!gotId)
        {
            if(tryId >= secretIds.Length)
            {
                if(tryRotation > 0)
                {
                    tryRotation--;
                    tryId = 0;
                    continue;
                }
                else
                {
                    // Reached when the list ran out while undiscovered shrines remain but too few
                    // were reachable to satisfy the rotation. A dedicated line is used, the outro
                    // is suppressed, and the rotation still advances.
                    if(!gotId && num_available_options > 0)
                    {
                        firstId = "jeff_secret_none_available";
                        dontShowOutro = true;
                        speech_id[0].id = firstId;
                        Debug.Log("NPC SECRET Rotation: " + secretRotation);
                        secretRotation++;
                        if (secretRotation >= 3)
                            secretRotation = 0;
                        GameSave.GetSaveData().SetCountKey(secretsId, secretRotation);

                        return;
                    }
                    gotId = true;
                    // No undiscovered shrine is left, so the line becomes "secret_done" and the
                    // outro is suppressed.
                    if(num_available_options <= 0)
                    {
                        dontShowOutro = true;
                        firstId = "done";
                    }
                    else
                    {
                        firstId = "";
                    }
                }
            }
            else
            {
                firstId = secretIds[tryId];
                if (!alreadyGotThisSecret(firstId))
                    num_available_options++;
                if (secretAttainable(firstId))
                {
                    Debug.Log("NPC SECRET CanGetSecret: " + firstId + " rot: " + tryRotation);
                    if (tryRotation > 0)
                        tryRotation--;
                    else
                        gotId = true;
                }
            }
            tryId++;
        }

        // For example "secret_shrine_basement"; the rotation then steps 0, 1, 2 and back to 0.
        speech_id[0].id = "secret_" + firstId;
        Debug.Log("NPC SECRET Rotation: " + secretRotation);
        secretRotation++;
        if (secretRotation >= 3)
            secretRotation = 0;
        GameSave.GetSaveData().SetCountKey(secretsId, secretRotation);
        
    }

    bool alreadyGotThisSecret(string id)
    {
        if (GameSave.GetSaveData().IsKeyUnlocked(id))
            return true;
        return false;
    }

    public void TryPlayOutro()
    {
        // dontShowOutro reflects the most recent decideSecret call.
        if (outroSpeech != null && !dontShowOutro)
        {
            outroSpeech.Trigger();
            cutscene.PauseTimeline();
        }
    }

    public NPCCharacter outroSpeech;

    /// <summary>
    /// Already-unlocked ids are never attainable. Of the rest, some shrines are always reachable,
    /// others need the fire, bomb or hookshot unlock key, and any id not named below returns false.
    /// </summary>
    bool secretAttainable(string id)
    {

        GameSave def = GameSave.GetSaveData();
        Debug.Log("NPC SECRET CheckSecret: " + id + " is unlocked?: " + def.IsKeyUnlocked(id));
        if (def.IsKeyUnlocked(id))
            return false;

        if (id == "shrine_graveyardbomb")
        {
            if (def.IsKeyUnlocked("unlocked_bombs"))
                return true;
        }
        else if (id == "shrine_graveyardturncam")
        {
            return true;
        }


        if(id == "shrine_graveyardturncam")
            return true;
        if(id == "shrine_gardendrop" && def.IsKeyUnlocked("unlocked_fire"))
            return true;
        if(id == "shrine_gardenturncam")
            return true;
        if(id == "shrine_mansionreflection")
            return true;
        if(id == "shrine_basement")
            return true;
        if(id == "shrine_forestsewer")
            return true;
        if(id == "shrine_forestturncam" && def.IsKeyUnlocked("unlocked_fire"))
            return true;
        if (id == "shrine_dungeonbomb" || id == "shrine_swamp" || id == "shrine_sailorturncam")
        {
            if (def.IsKeyUnlocked("unlocked_bombs"))
                return true;
        }

        if (id == "shrine_sailorhookshot" || id == "shrine_fortress" || id == "shrine_foresthookshot" || id == "shrine_icechallenge" || id == "shrine_graveyardhookshot")
        {
            if (def.IsKeyUnlocked("unlocked_hookshot"))
                return true;
        }

        return false;
    }

}

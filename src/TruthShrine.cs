/*
 * Reads from the save which tablets have been collected and shows one eye per collected tablet.
 * When the player comes within 18 units, those eyes light up one after another. Each eye's
 * emission is its colour times a fade value times a pulse from sineCurve, and each eye gets its
 * own phase offset so the pulses ripple across them. Trigger marks the shrine open, and updateDoor
 * then moves and scales the door through each endDoorTransform in turn. Start runs owlBackupCheck
 * before it reads any keys, so repaired save values are counted.
 */
using System.Collections.Generic;
using UnityEngine;

public class TruthShrine : ButtonTarget
{
    public GameObject[] eyes;
    public float glowPower;

    public float glowDelay = 0.1f;
    public float sineDelay = 0.1f;
    public float sineSpeed = 2f;
    public float maxSine = 5f;

    public Transform movingDoor;
    public Transform[] endDoorTransform;
    /// <summary>
    /// Index of the waypoint the door is moving toward; each leg takes the matching doorOpenMaxTime
    /// entry as its duration.
    /// </summary>
    int doorPosIndex;
    public bool open;
    public AnimationCurve doorOpenCurve;
    public float[] doorOpenMaxTime;
    float doorOpenTween;
    Vector3 startDoorPos;

    public Color[] colorList;
    /// <summary>
    /// Entries are save keys without the "drop_" prefix. Eye i reads keylist entry i and colorList
    /// entry i, so both need at least as many entries as eyes.
    /// </summary>
    public string[] keylist;

    float glowTween;
    int glowIndex;
    bool doGlow;

    public AnimationCurve sineCurve;

    bool[] unlocked;

    List<MeshRenderer>[] eyeRenderers;
    float[] glowValue;
    float[] sineGlowValue;

    public ButtonPromptArea promptArea;

    int unlockedCounter;

    Vector3 startScale;

    public AnimationCurve rumblePower;

    private void Start()
    {
        owlBackupCheck();
        startDoorPos = movingDoor.position;
        startScale = movingDoor.localScale;
        eyeRenderers = new List<MeshRenderer>[eyes.Length];
        glowValue = new float[eyes.Length];
        sineGlowValue = new float[eyes.Length];
        for (int i = 0; i < sineGlowValue.Length; i++)
        {
            // Offsets each eye's pulse phase by sineDelay; for example, sineDelay 0.1 starts eye 3
            // at 0.3 into its cycle.
            sineGlowValue[i] = i * sineDelay;
        }

        unlocked = new bool[keylist.Length];
        int count = 0;
        for (int i = 0; i < keylist.Length; i++)
        {
            if (GameSave.GetSaveData().IsKeyUnlocked("drop_" + keylist[i]))
            {
                unlocked[i] = true;
                count++;
            }
        }

        // The prompt appears only when every key in keylist is unlocked.
        if(count >= unlocked.Length)
        {
            promptArea.gameObject.SetActive(true);
        }
        else
        {
            promptArea.gameObject.SetActive(false);
        }

        MeshRenderer[] temp;
        for (int i = 0; i < eyeRenderers.Length; i++)
        {
            eyeRenderers[i] = new List<MeshRenderer>();
            temp = eyes[i].GetComponentsInChildren<MeshRenderer>();
            for (int j = 0; j < temp.Length; j++)
            {
                // Renderers on objects named EyeStone1 are left out of the glow.
                if (!temp[j].gameObject.name.Equals("EyeStone1"))
                {
                    eyeRenderers[i].Add(temp[j]);
                }
            }
            // Eyes for tablets not yet collected are hidden completely.
            if (!unlocked[i])
            {
                eyes[i].gameObject.SetActive(false);
            }
        }

        unlockedCounter = count;
        Debug.Log("Unlocked Count: " + unlockedCounter);
    }

    public override void Trigger()
    {
        base.Trigger();
        if (!open)
        {
            SoundEngine.Event("TruthShrineOpen", gameObject);
            open = true;
            // Opening raises the saved tablet count to at least 7 and saves it.
            int tabletCount = GameSave.GetSaveData().GetCountKey("truth_tablet_count");
            if (tabletCount < 7)
            {
                Debug.Log("Backup truth tablet set count to 7, was: " + tabletCount);
                GameSave.GetSaveData().SetCountKey("truth_tablet_count", 7);
                GameSave.GetSaveData().Save();
            }
        }
    }

    private void Update()
    {
        updateDoor();

        if (PlayerGlobal.instance == null)
            return;

        // startDoorPos is reset at the start of each door leg, so this range check is measured
        // from the door's most recently reached waypoint. Glow needs at least one collected
        // tablet, and once it starts it never turns off.
        if (Vector3.Distance(startDoorPos, PlayerGlobal.instance.transform.position) < 18 && unlockedCounter > 0)
        {
            if (!doGlow)
            {
                doGlow = true;
                SoundEngine.Event("TruthTabletsGlimmer", gameObject);
            }
        }
        if (doGlow)
        {
            // glowIndex goes up by one every glowDelay seconds until it passes the last eye, and
            // eye i can light only after glowIndex is greater than i. Example: with glowDelay 0.1,
            // eye 0 lights after 0.1 s and eye 2 after 0.3 s.
            if (glowIndex < eyes.Length && glowTween < 1)
            {
                glowTween += Time.deltaTime / glowDelay;
                if (glowTween >= 1)
                {
                    glowTween = 0;
                    glowIndex++;
                }
            }
        }

        for (int i = 0; i < eyes.Length; i++)
        {
            // The phase wraps at maxSine and is divided by it below, so sineCurve is always read
            // between 0 and 1.
            sineGlowValue[i] += Time.deltaTime * sineSpeed;
            if (sineGlowValue[i] >= maxSine)
            {
                sineGlowValue[i] -= maxSine;
            }

            if (i < glowIndex && unlocked[i])
            {
                if (glowValue[i] < 1)
                {
                    // Fades in or out over 0.2 seconds; the clamp below keeps the value between 0
                    // and 1.
                    glowValue[i] += Time.deltaTime / 0.2f;
                }
            }
            else
            {
                if (glowValue[i] > 0)
                {
                    glowValue[i] -= Time.deltaTime / 0.2f;
                }
            }
            glowValue[i] = Mathf.Clamp(glowValue[i], 0f, 1f);

            float sineValue = 0;
            for (int j = 0; j < eyeRenderers[i].Count; j++)
            {
                sineValue = sineCurve.Evaluate(sineGlowValue[i] / maxSine);
                // Emission is glowValue × colour × (glowPower + half the curve value). Reading
                // .material gives each renderer its own material instance.
                eyeRenderers[i][j].material.SetColor("_EmissionColor", glowValue[i] * colorList[i] * (glowPower + (sineValue * 0.5f)));
            }
        }
    }

    /// <summary>
    /// If all three shard drops are recorded but the shard count is below 3, this grants tablet 7,
    /// sets the count and the stat to 3, unlocks the achievement and saves.
    /// </summary>
    void owlBackupCheck()
    {
        if (GameSave.GetSaveData().GetCountKey("truth_shard") < 3 && 
            GameSave.GetSaveData().IsKeyUnlocked("drop_truthshard_1") && 
            GameSave.GetSaveData().IsKeyUnlocked("drop_truthshard_2") && 
            GameSave.GetSaveData().IsKeyUnlocked("drop_truthshard_3")
            )
        {
            GameSave.GetSaveData().SetKeyState("drop_truthtablet_7", true, false);
            GameSave.GetSaveData().SetCountKey("truth_shard", 3);
            AchievementControl.SetStatValue("stat_owls", 3);
            AchievementControl.UnlockAchievement("ach_owls");
            GameSave.GetSaveData().Save();
        }
    }
    void updateDoor()
    {
        if (open)
        {
            if (doorOpenTween < 1)
            {
                // Each leg lerps position and scale from the leg's start pose to its waypoint
                // along doorOpenCurve, with screen shake driven by rumblePower at the same
                // fraction.
                doorOpenTween += Time.deltaTime / doorOpenMaxTime[doorPosIndex];
                movingDoor.position = Vector3.Lerp(startDoorPos, endDoorTransform[doorPosIndex].position, doorOpenCurve.Evaluate(doorOpenTween));
                movingDoor.localScale = Vector3.Lerp(startScale, endDoorTransform[doorPosIndex].localScale, doorOpenCurve.Evaluate(doorOpenTween));
                ScreenShake.Shake(rumblePower.Evaluate(doorOpenTween) * 1, 10);
                
                // When a leg ends, the door's current pose becomes the start of the next leg and
                // the tween restarts. After the last waypoint the tween stays at 1, so the door
                // stops and one last shake plays.
                if(doorOpenTween >= 1)
                {
                    doorPosIndex++;
                    if(doorPosIndex >= endDoorTransform.Length)
                    {
                        doorOpenTween = 1f;
                        ScreenShake.ShakeXY(2, 8, 24);
                    }
                    else
                    {
                        startDoorPos = movingDoor.position;
                        startScale = movingDoor.localScale;
                        doorOpenTween = 0;
                    }
                }
            }
        }
    }
}

/*
 * Records achievements and stats in the current save and mirrors them to Steam. UnlockAchievement
 * and SetStatValue write to GameSave.currentSave when one exists, then pass to the Steam wrappers,
 * which act only when SteamManager.Initialized is true and otherwise just log. A static session
 * list sends each achievement id to Steam at most once per run, so CheckAchievementsInSaveFile can
 * replay every unlocked key from a loaded save without repeat calls. Unlocks are followed by
 * StoreStats to push pending changes, while SetStatValue does not call it.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

public class AchievementControl
{
    /// <summary>
    /// Ids that CheckAchievementsInSaveFile looks up in a save's key states; an id missing here is
    /// never replayed from a save, though UnlockAchievement accepts any id.
    /// </summary>
    static string[] achievementList = {  "ach_game",
                                         "ach_umbrella",
                                         "ach_king",
                                         "ach_hotpot",
                                         "ach_fire",
                                         "ach_bomb",
                                         "ach_hook",
                                         "ach_arrow",
                                         "ach_tune",
                                         "ach_clever",
                                         "ach_specialist",
                                         "ach_spend", "ach_shiny",
                                         "ach_weapons",
                                         "ach_shrines",

                                         "ach_jeff",
                                         "ach_plants",

                                         "ach_conga",
                                         "ach_pothead",
                                         "ach_chore",
                                         "ach_soup",
                                         "ach_tsa",
                                         "ach_crows",
			                             "ach_owls", "ach_truth" };
    /// <summary>
    /// Ids already handed to Steam this session; it is static, so it survives save changes until
    /// the program restarts, and ids are added even when Steam is not initialised, so they are not
    /// retried later in the session.
    /// </summary>
    static List<string> unlockedAchievements = new List<string>();

    public static void UnlockAchievement(string id)
    {
        Debug.Log("Achievement Unlock: " + id);

        GameSave gs = GameSave.currentSave;
        if (gs != null)
        {
            // The achievement id doubles as a save key, which is what lets
            // CheckAchievementsInSaveFile find it after a load.
            gs.SetKeyState(id, true, false);
        }

        // Passes through the session list, so a repeat unlock of the same id skips Steam but still
        // reaches the store call below.
        doUnlockAchievement(id);

        syncAchievements();
    }

    public static void SetStatValue(string id, int value)
    {
        GameSave gs = GameSave.currentSave;
        if (gs != null)
        {
            gs.SetCountKey(id, value);
        }

        doSetStat(id, value);
    }

    /// <summary>
    /// Replays unlocks recorded in a save, checking only ids in achievementList, then stores once
    /// after the loop; a null save does nothing.
    /// </summary>
    public static void CheckAchievementsInSaveFile(GameSave saveData)
    {
        if (saveData != null)
        {
            for (int i = 0; i < achievementList.Length; i++)
            {
                if (saveData.IsKeyUnlocked(achievementList[i]))
                {
                    doUnlockAchievement(achievementList[i]);
                }
            }

            syncAchievements();
        }
    }

    static void doUnlockAchievement(string id)
    {
        // If not already added
        if (!unlockedAchievements.Contains(id))
        {
            unlockedAchievements.Add(id);
            unlockAchievement_Steam(id);
        }
    }

    static void doSetStat(string id, int value)
    {
        setStatValue_Steam(id, value);
    }

    /// <summary>
    /// StoreStats sends the stats and achievements set since the last store to Steam.
    /// </summary>
    static void syncAchievements()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.StoreStats();
        }
    }

    /// <summary>
    /// Passing true clears achievements as well as stats; the session list is not cleared, so ids
    /// already in it are not sent to Steam again this run.
    /// </summary>
    public static void ResetStats()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.ResetAllStats(true);
        }
    }

    static void unlockAchievement_Steam(string id)
    {
        if (SteamManager.Initialized)
        {
            // The persona name only feeds the log line below.
            string sName = SteamFriends.GetPersonaName();
            Debug.Log("Steam: " + sName);

            SteamUserStats.SetAchievement(id);
        }
        else
        {
            Debug.Log("Achievement Unlock: Steamworks is not initialised");
        }
    }

    static void setStatValue_Steam(string id, int value)
    {
        if (SteamManager.Initialized)
        {
            string sName = SteamFriends.GetPersonaName();
            Debug.Log("Steam: " + sName + " set stat: " + id + " to value:" + value);
            SteamUserStats.SetStat(id, value);
        }
        else
        {
            Debug.Log("Achievement Unlock: Steamworks is not initialised");
        }
    }

    /// <summary>
    /// Empty; unlockAchievement_Steam is the only platform path that doUnlockAchievement calls.
    /// </summary>
    static void unlockAchievement_Xbox(string id)
    {
    }

    static void unlockAchievement_Playstation(string id)
    {
    }

    static void unlockAchievement_Nintendo(string id)
    {
    }
}

/*
 * Tracks which enemies are currently engaged and switches the Wwise "BattleState" to battle music
 * when the first one joins and back when the last one leaves. Enemies register through EnterCombat
 * and LeaveCombat, reached through the static instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombatControl : MonoBehaviour {
    public static CombatControl instance;

    List<CombatEngager> aiList = new List<CombatEngager>();

    void Awake() {
        instance = this;
    }

    void OnDestroy() {
        if(instance == this) {
            instance = null;
        }
    }

    public void EnterCombat(CombatEngager enemy) {
        // Adding the same enemy twice is ignored, so one LeaveCombat is enough to remove it.
        if(aiList.Contains(enemy) == false) {
            // If we were not in battle before then go into battlestate
            if(aiList.Count <= 0) {
                AkSoundEngine.SetState("BattleState", "Battle");
            }
            aiList.Add(enemy);
        }
    }

    public void LeaveCombat(CombatEngager enemy) {
        // The empty check runs even if this enemy was never listed, so calling this with no one in
        // combat still sets NoBattle and fires BattleEnd.
        aiList.Remove(enemy);
        if(aiList.Count <= 0) {
            SoundEngine.SetState("BattleState", "NoBattle");
            SoundEngine.Trigger("BattleEnd", gameObject);
        }
        
    }
}

/*
 * Starts the jumper's fight once the stilt grunt's health is at or below half, checked every
 * physics step.
 */
using UnityEngine;

public class FrogDuels : MonoBehaviour
{
    public AI_JumperBig jumper;
    public AI_StiltGruntBig stiltGrunt;
    private Damageable stiltDamageable, jumperDamageable;
    /// <summary>
    /// Makes StartFight run only once, even while health stays below half.
    /// </summary>
    private bool jumperStarted;

    void Start(){
        stiltDamageable = stiltGrunt.GetComponent<Damageable>();
        jumperDamageable = jumper.GetComponent<Damageable>();
    }

    void FixedUpdate(){
        checkState();
    }

    void checkState(){
        if(!jumperStarted){
            if(stiltDamageable.GetCurrentHealthPercent()<=0.5f){
                startjumperPhase();
            }
        }
    }

    void startjumperPhase(){
        jumperStarted = true;
        jumper.StartFight();
    }
}

/*
 * Toggles its own locked state in time with the music by polling SoundBeatTracker's beat count on
 * each physics step, once startKey is open or when there is none. Each observed change in the
 * count advances through the actions pattern, and a Move entry flips the key and plays the piston
 * sound.
 */
using UnityEngine;

public class SoundToggleKey : BaseKey {
    public BaseKey startKey;

    public enum PistonAction {
        Wait,
        Move
    };

    public PistonAction[] actions;
    int trackedBeat = -1;

    int oldBeat = -1;
    
    bool firstDone;
    int index;
    public bool playSound = true;
    
    void FixedUpdate() {
        // If no start key or start key is unlocked
        if(startKey == null || startKey.IsUnlocked()) {
            checkBeat();
        }
    }

    public override void Unlock() {
        base.Unlock();
    }

    

    void checkBeat() {
        if(SoundBeatTracker.instance) {
            // The first poll only records the current beat, so a change is seen from the second
            // poll on.
            if(oldBeat == -1) {
                oldBeat = SoundBeatTracker.instance.GetBeat();
            }
            else {
                if(SoundBeatTracker.instance.GetBeat() != oldBeat) {
                    incBeat();
                    
                }
                // Only whether the count changed is noticed, so several beats between two polls
                // count as one step, and a reset to zero counts as a step too.
                oldBeat = SoundBeatTracker.instance.GetBeat();
            }
        }
    }

    void incBeat() {
        // DO the first beat stuff this should fix flip flop
        if(!firstDone) {
            firstDone = true;
            // If the first change is seen on an odd beat it is skipped, so the pattern always
            // begins on an even beat.
            if((SoundBeatTracker.instance.GetBeat() % 2) > 0) return;
        }
        
        
        if(actions.Length == 0) return;
        // For example, with actions [Wait, Move] the key flips on every second beat; [Move] flips
        // it on every beat.
        if(actions[index] == PistonAction.Move) {
            flip();
        }
        index++;
        if(index >= actions.Length) {
            index = 0;
        }
    }

    void flip() {
        if(playSound) {
            SoundEngine.Event("PistonMove", this.gameObject);
        }
        // Flipping alternates between locked and unlocked, so the key's starting state decides
        // which phase each Move produces.
        if(IsLocked()) {
            Unlock();
        }
        else{
            Lock();
        }
    }
    
}

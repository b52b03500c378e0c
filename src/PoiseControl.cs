/*
 * Tracks how much poise damage the object absorbs before it staggers. Each positive hit lowers
 * poise and restarts a recovery delay, after which poise refills to maxPoise. Reaching zero sends
 * a Stagger message and opens a window in which poise damage is ignored.
 */
using UnityEngine;

public class PoiseControl : MonoBehaviour {

    public float maxPoise;
    public float recoveryDelayTime;
    public float maxInvulTime;

    float currentPoise;
    float timer;

    float invulTimer;


    void Start() {
        recover();
    }

    void Update() {
        // invul timer
        if(invulTimer > 0f) {
            invulTimer -= Time.deltaTime;
        }
        // recover
        if(timer > 0f) {
            timer-=Time.deltaTime;
            if(timer <= 0f) {
                recover();
            }
        }
    }

    void recover() {
        currentPoise = maxPoise;
        timer = 0f;
    }

    // -------- tools ----------
    public void ReceivePoiseDamage(float pDamage) {
        // Example: with maxPoise 10 and two hits of 6, the first leaves 4 and the second reaches
        // -2. That is set to 0 and the object staggers.
        if(pDamage > 0f && invulTimer <= 0f) {
            Debug.Log("Receive poise damage: " + pDamage + " currentPoiseTotal: " + currentPoise);
            currentPoise -= pDamage;
            timer = recoveryDelayTime;
            if(currentPoise <= 0f) {
                stagger();
            }
        }
    }

    void stagger() {
        // enter invulnerable period
        currentPoise = 0f;
        invulTimer = maxInvulTime;
        gameObject.SendMessage("Stagger");
    }


}

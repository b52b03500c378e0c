/*
 * Kills or resets whatever falls into this trigger. The player gets a timed sequence: on contact,
 * collisions and input are paused and the screen fades to black over fadeOutTime. When that timer
 * runs out, Damage applies one point of Hole damage, returns the player to a safe position and
 * resets linked platforms and spawners. After pauseTime more, the screen fades back in over
 * fadeInTime.
 */
using UnityEngine;

public class DamagePlane : MonoBehaviour
{
    public float fadeOutTime;
    public float pauseTime;
    float timer;
    bool fadeOut;

    public float fadeInTime;

    public FallingPlatform[] fallingPlatformList;
    public BullknockerSpawn[] bullSpawnerList;

    /// <summary>
    /// Static, so it is shared by every instance; it is true from contact until Damage finishes the
    /// reset.
    /// </summary>
    public static bool killPlaneActive;

    public Damageable.DamageType enemyDamageType = Damageable.DamageType.Drown;

    // Update is called once per frame
    void Update()
    {
        if(timer > 0f)
        {
            timer -= Time.deltaTime;
            if(timer <= 0f)
            {
                if(fadeOut)
                {
                    fadeOut = false;
                    Damage();
                    // Example: fadeOutTime 0.5 and pauseTime 0.3 give damage at 0.5 s and the
                    // fade-in starting at 0.8 s.
                    timer = pauseTime;
                }
                else
                {
                    ScreenFade.instance.SetColor(Color.black, false);
                    ScreenFade.instance.FadeIn(fadeInTime, true, null);
                }
            }
        }
    }

    void OnTriggerStay(Collider col)
    {
        if(col.CompareTag("Player"))
        {
            // timer stays above zero for the whole sequence, so a player still touching the plane
            // cannot restart it.
            if(!PlayerGlobal.instance.IsOnMovingPlatform() && PlayerGlobal.instance.CanCollide() && timer <= 0f)
            {   
                PlayerGlobal.instance.SetCanCollide(false);
                killPlaneActive = true;
                PlayerGlobal.instance.PauseInput(1f);

                timer = fadeOutTime;

                killPlaneActive = true;

                fadeOut = true;

                ScreenFade.instance.SetColor(Color.black, false);
                ScreenFade.instance.FadeOut(fadeOutTime, true, null);
            }
        }
        else if(col.tag != "MovingPlatform")
        {
            // Any other Damageable, except moving platforms, takes 1000 damage of enemyDamageType
            // on every physics step it stays inside.
            Damageable dmg = col.GetComponent<Damageable>();
            if(dmg)
            {
                dmg.ReceiveDamage(1000f, 0f, col.transform.position, col.transform.position, enemyDamageType, 1f);
            }
        }
    }

    void Damage()
    {
        Damageable plyr = PlayerGlobal.instance.GetComponent<Damageable>();
        if(plyr)
        {
            plyr.ReceiveDamage(1f, 0f, PlayerGlobal.instance.transform.position, PlayerGlobal.instance.transform.position, Damageable.DamageType.Hole, 1f);
        }

        PlayerGlobal.instance.ResetToSafePosition();
        SplineMoveLock.ResetAll();

        killPlaneActive = false;

        resetPlatforms();
    }

    void resetPlatforms()
    {
        if(fallingPlatformList != null)
        {
            int i; for(i=0;i<fallingPlatformList.Length;i++)
            {
                if(fallingPlatformList[i])
                {
                    fallingPlatformList[i].ForceReset();
                }
            }
        }

        if(bullSpawnerList != null)
        {
            int i; for(i=0;i<bullSpawnerList.Length;i++)
            {
                if(bullSpawnerList[i])
                {
                    bullSpawnerList[i].DeathPlaneTriggered();
                }
            }
        }
    }
}

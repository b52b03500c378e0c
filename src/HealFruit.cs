/*
 * Consumes a grown heal plant when triggered. While the player is alive and the HealPlant on this
 * object is fully grown, it flashes the screen, plays a sound, heals the player to full, tells the
 * plant it was consumed and hides the interactable.
 */
using UnityEngine;

public class HealFruit : ButtonTarget
{
    public Color flashColor;
    public GameObject interactable;

    HealPlant plant;

    void Start()
    {
        plant = GetComponent<HealPlant>();
    }

    public override void Trigger()
    {
        if (PlayerGlobal.instance.IsAlive())
        {
            base.Trigger();

            Debug.Log("CONSUME");

            if (plant.IsFullyGrown())
            {
                ScreenFade.instance.SetColor(flashColor, false);
                ScreenFade.instance.FadeIn(0.3f, true);

                SoundEngine.Event("HealthPlantUse", gameObject);

                //Heal the player.
                Damageable player = PlayerGlobal.instance.GetComponent<Damageable>();

                if (player)
                {
                    player.HealToFull();
                }

                plant.Consume();

                if (interactable)
                    interactable.SetActive(false);
            }
        }
    }
}

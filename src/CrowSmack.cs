/*
 * Crow-strike hooks: one snaps the screen to black almost at once; the other shows the impact,
 * smacks the player from there and plays a sound.
 */
using UnityEngine;

public class CrowSmack : MonoBehaviour {
    public GameObject impact;
    public void Smacked() {
        ScreenFade.instance.SetColor(Color.black, false);
        ScreenFade.instance.FadeOut(0.01f, true);
    }

    public void SmackImpact() {
        impact.SetActive(true);
        PlayerGlobal.instance.GetComponent<DamageablePlayer>().GetSmacked(impact.transform.position);
        SoundEngine.Event("TutorialCutscene_StrikePlayer", gameObject);
    }
}

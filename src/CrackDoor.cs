/*
 * Plays a crack-opening effect after Trigger. Each frame a tween advances by deltaTime/maxTime,
 * and openCurve turns it into the child material's "_Cutoff". At 0.97 a one-time burst flashes the
 * screen white, plays a sound and enables the activated object and the light. After that the
 * cutoff keeps wobbling between minValue and maxValue and is mirrored to the optional cookie
 * generator. PlaceSpirits is a separate entry point.
 */
using UnityEngine;

public class CrackDoor : MonoBehaviour {
    private MeshRenderer mRend;
    /// <summary>
    /// Starts at 0 and grows by deltaTime/maxTime, so it reaches 1 after maxTime seconds; with
    /// maxTime 2 it is 0.5 after one second.
    /// </summary>
    private float tween;
    
    public AnimationCurve openCurve;
    private bool open;
    public float maxTime;
    public GameObject activateObj;
    public GameObject spirits;
    public GameObject endDoor;
    private Light theLight;
    public CookieGenerator cookieGen;
    public Transform rotateTrans;

    void Start () {
        mRend = GetComponentInChildren<MeshRenderer>();
        // The cutoff is held at 1 until Update starts driving it after Trigger.
        mRend.material.SetFloat("_Cutoff", 1f);
        theLight = GetComponentInChildren<Light>();
        // The light stays off until burst turns it on.
        theLight.enabled = false;
    }

    public void Trigger() {
        open = true;
    }
	
	void Update () {
        if (!open) {
            return;
        }
        // If maxTime is 0, the float division gives infinity and the burst fires on the first open
        // frame.
        tween += Time.deltaTime / maxTime;
        if (!didBurst) {
            mRend.material.SetFloat("_Cutoff", openCurve.Evaluate(tween));
            // The burst fires at 97% of maxTime, not at 1. From the next frame on, the wobble
            // replaces the curve.
            if (tween >= 0.97f) {
                burst();
            }
        }
        else {
            crackWobble();
        }
	}

    private void burst() {
        // Because of this guard, the flash, sound and activations happen only once.
        if (!didBurst) {
            didBurst = true;
            ScreenFade.instance.SetColor(Color.white, false);
            ScreenFade.instance.FadeIn(1f, true);
            SoundEngine.Event("TutorialCutscene_OldCrowAppear", gameObject);
            if (activateObj) {
                activateObj.SetActive(true);
            }
            if (theLight) {
                theLight.enabled = true;
            }
        }
    }

    public void PlaceSpirits() {
        // Needs spirits assigned and a live player instance, because neither is null-checked.
        spirits.transform.position = PlayerGlobal.instance.transform.position;
        spirits.SetActive(true);
        if (endDoor) {
            endDoor.SetActive(true);
        }
        if (rotateTrans) {
            PlayerGlobal.instance.SetRotation(rotateTrans.rotation);
        }
    }

    /// <summary>
    /// Once set, Update stops evaluating openCurve and only wobbles.
    /// </summary>
    private bool didBurst;

    private void crackWobble() {
        if (mRend) {
            crackShakeTimer -= Time.deltaTime;
            // With wobbleFreq at 0 or below there are no random phase jumps, so the cutoff follows
            // a plain sine over time.
            if (wobbleFreq > 0f) {
                if (crackShakeTimer <= 0f) {
                    crackShakeTimer = UnityEngine.Random.Range(0f, wobbleFreq);
                    sineValue += UnityEngine.Random.Range(0f, Mathf.PI * 2f);
                }
            }

            sineValue += Time.deltaTime;
            // The sine is mapped from -1..1 to 0..1 before lerping. With the defaults, sin 0 gives
            // 0.5, which gives 0.045.
            crackShakeValue = Mathf.Lerp(minValue, maxValue, (1f + Mathf.Sin(sineValue)) * 0.5f);

            mRend.material.SetFloat("_Cutoff", crackShakeValue);
            if (cookieGen) {
                cookieGen.cutoff = crackShakeValue;
            }
        }
    }
    private float crackShakeTimer;
    private float crackShakeValue = 0.05f;
    private float sineValue;
    public float wobbleFreq;
    public float minValue = 0.01f;
    public float maxValue = 0.08f;
}

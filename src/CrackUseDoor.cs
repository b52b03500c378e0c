/*
 * Handles a crack the player walks through. In Start, a player within 5 units or a save spawn id
 * equal to doorId means the player is arriving here. The player is placed at the door with input
 * paused and a white fade-in, and for one second is steered to walkOut before the solid collider
 * returns. Trigger does the entry side: it pauses input, opens the door trigger, drops the
 * collider and steers the player to walkIn every frame. The cutoff wobble runs every frame,
 * smoothed.
 */
using UnityEngine;

public class CrackUseDoor : ButtonTarget {
    public string doorId;
    public BoxCollider solid;
    public DoorTrigger doorTrigger;
    public Transform walkIn;
    public Transform walkOut;
    private bool entering;
    private float walkTimer;

    private MeshRenderer mRend;

    void Start () {
        // The door trigger starts hidden, and only Trigger enables it.
        doorTrigger.gameObject.SetActive(false);
        if (Vector3.Distance(transform.position, PlayerGlobal.instance.transform.position) < 5f || doorId == GameSave.currentSave.GetSpawnID()) {
            solid.gameObject.SetActive(false);
            doorTrigger.gameObject.SetActive(false);
            // The door's own pose becomes the spawn point, so a respawn puts the player back here.
            PlayerGlobal.SetSpawnPos(transform.position, transform.rotation);
            PlayerGlobal.instance.SetPosition(transform.position, false, false);
            PlayerGlobal.instance.PauseInput_Cutscene();
            // This static flag is shared with DoorTrigger and records that this spawn came through
            // a door.
            DoorTrigger.spawnedAtDoor = true;
            // This starts the one-second walk-out handled in Update.
            walkTimer = 1f;
            ScreenFade.instance.SetColor(Color.white, false);
            ScreenFade.instance.FadeIn(1f, true);
        }
        mRend = GetComponentInChildren<MeshRenderer>();
    }

    public override void Trigger() {
        base.Trigger();
        // This class never clears entering, so every frame after Trigger steers the player toward
        // walkIn.
        entering = true;
        PlayerGlobal.instance.PauseInput_Cutscene();
        doorTrigger.gameObject.SetActive(true);
        doorTrigger.ClearSpawnTimer();
        solid.gameObject.SetActive(false);
    }
	
	void Update () {
        if (entering) {
            PlayerGlobal.instance.Cutscene_MoveTo(walkIn.position, walkIn.position, 0.5f);
        }
        if (walkTimer > 0f) {
            walkTimer -= Time.deltaTime;
            // The same target is passed twice with speed 0.3, slower than the 0.5 used for walking
            // in.
            PlayerGlobal.instance.Cutscene_MoveTo(walkOut.position, walkOut.position, 0.3f);
            // This block runs only on the frame the timer crosses zero. Input resumes and the door
            // becomes solid again.
            if (walkTimer <= 0f) {
                PlayerGlobal.instance.UnPauseInput_Cutscene();
                doorTrigger.gameObject.SetActive(false);
                solid.gameObject.SetActive(true);
            }
        }
        if (mRend) {
            crackShakeTimer -= Time.deltaTime;
            if (wobbleFreq > 0f) {
                if (crackShakeTimer <= 0f) {
                    crackShakeTimer = UnityEngine.Random.Range(0f, wobbleFreq);
                    sineValue += UnityEngine.Random.Range(0f, Mathf.PI * 2f);
                }
            }

            sineValue += Time.deltaTime;
            crackShakeValue = Mathf.Lerp(minValue, maxValue, (1f + Mathf.Sin(sineValue)) * 0.5f);
            // The cutoff eases toward the wobble target by 5×deltaTime of the gap per frame, about
            // 8% at 60 fps. crackLerp starts at 0, so the first frames ramp up from 0.
            crackLerp = Mathf.Lerp(crackLerp, crackShakeValue, Time.deltaTime * 5f);
            mRend.material.SetFloat("_Cutoff", crackLerp);
            if (cookieGen) {
                cookieGen.cutoff = crackLerp;
            }
        }
	}
    private float crackShakeTimer;
    private float crackLerp;
    private float crackShakeValue = 0.05f;
    private float sineValue;
    /// <summary>
    /// The default 0.1 makes the phase jump at random intervals of up to 0.1 s, which gives a
    /// jittery crack.
    /// </summary>
    public float wobbleFreq = 0.1f;
    public float minValue = 0.01f;
    public float maxValue = 0.08f;

    public CookieGenerator cookieGen;
}

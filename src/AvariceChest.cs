/*
 * Scripted chest sequence. When the player stands near playerStandPos and presses action, input
 * pauses, the chest and camera animations start, and the player is eased into place. Eat glues the
 * player to playerBone each frame and disables movement and input. Chomp shakes the screen.
 * StartZoom fades out and hides the player, and about 1.5 seconds later FadeOut loads the _AVARICE
 * scene.
 */
using UnityEngine;

public class AvariceChest : MonoBehaviour
{
    public Animator cameraAnimator;
    public Transform playerBone;
    public Transform playerStandPos;
    private Animator anim;
    private bool open;
    private bool eat;
    private bool zoom;
    private float timer;
    private bool startLoadNextScene;

    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponent<Animator>();

    }

    // Update is called once per frame
    void Update()
    {
        // PressedAction is only checked when the player is within 2 units.
        if (Vector3.Distance(PlayerGlobal.instance.transform.position, playerStandPos.position) < 2 
            && PlayerGlobal.instance.PressedAction() && !open)
        {
            SoundEngine.Event("AvariceStartOpen", gameObject);
            open = true;
            PlayerGlobal.instance.PauseInput();
            cameraAnimator.SetTrigger("open_chest");
            anim.SetTrigger("open_chest");
        }

        if (open && !eat)
        {
            PlayerGlobal.instance.transform.position = Vector3.Lerp(PlayerGlobal.instance.transform.position, playerStandPos.position, Time.deltaTime * 2);
            PlayerGlobal.instance.transform.rotation = Quaternion.Lerp(PlayerGlobal.instance.transform.rotation, playerStandPos.rotation, Time.deltaTime * 5);
        }

        if (eat)
        {
            PlayerGlobal.instance.transform.position = playerBone.position;
            // Copies the bone's pose every frame, with a fixed 90 degree offset on X and Z.
            PlayerGlobal.instance.transform.rotation = playerBone.rotation * Quaternion.Euler(90, 0, 90);
            PlayerGlobal.instance.transform.localScale = playerBone.localScale;
        }

        if (zoom)
        {
            // Counts to just over 1.5 seconds, then calls FadeOut every frame; startLoadNextScene
            // limits the scene load to a single call.
            if (timer <= 1.5f) timer += Time.deltaTime;
            else
            {
                FadeOut();
            }
        }
    }

    public void StartZoom()
    {
        SoundEngine.Event("AvariceStartZoom", gameObject);

        ScreenFade.instance.FadeOut(0.01f, true);
        zoom = true;
        cameraAnimator.SetTrigger("zoom");
        PlayerGlobal.instance.gameObject.SetActive(false);
    }

    public void FadeOut()
    {
        if (!startLoadNextScene)
        {
            startLoadNextScene = true;
            Debug.Log("LOAD NEXT SCENE");
            GameSceneManager.LoadSceneFadeOut("_AVARICE", 0.01f, true);
        }
    }

    public void Eat()
    {
        SoundEngine.Event("AvariceStartEat", gameObject);
        eat = true;
        anim.SetTrigger("eat");
        PlayerGlobal.instance.GetComponent<PlayerMovementControl>().enabled = false;
        PlayerGlobal.instance.GetComponent<PlayerInputControl>().enabled = false;
    }

    public void Chomp()
    {
        ScreenShake.ShakeXY(2, 5, 8);
    }

    

    
}

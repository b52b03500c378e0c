/*
 * Swings a pair of doors open once the lock reports unlocked, and can first wait until the player
 * is within 40 units of the left door. While the doors open, updateLocalFocusCam blends a camera
 * focus in over three seconds and pauses player input. Once opening is finished, it blends the
 * focus out over two seconds and restores input. The preOpenWaitTime countdown runs before the
 * open tween, and the open sound fires on the first tween frame. Start can also unlock the listed
 * keys when KeysAreUnlockedImmediate is already true at load.
 */
using UnityEngine;

public class TruthDoor : BaseLock
{
    public float openAngle;
    public Transform leftDoor;
    public Transform rightDoor;
    public float preOpenWaitTime;
    public float maxOpeningTime = 1f;

    public AnimationCurve openCurve;
    float openTween;

    /// <summary>
    /// Starts true so a door with no range requirement opens as soon as it is unlocked; Start
    /// clears it when needsPlayerInRange is set.
    /// </summary>
    bool inRangeTriggered = true;
    public bool needsPlayerInRange;

    public string wwiseOpenSound;

    public CameraFocusObject inRangeCamFocus;
    public AnimationCurve camCurve;

    public BaseKey[] forceKeysOffIfUnlocked;

    protected override void Start()
    {
        base.Start();

        if (needsPlayerInRange)
        {
            inRangeTriggered = false;
        }

        if (forceKeysOffIfUnlocked != null && forceKeysOffIfUnlocked.Length > 0)
        {
            if (KeysAreUnlockedImmediate())
            {
                for (int i = 0; i < forceKeysOffIfUnlocked.Length; i++)
                {
                    if (forceKeysOffIfUnlocked[i] != null)
                    {
                        forceKeysOffIfUnlocked[i].Unlock();
                    }
                }
            }
        }
    }

    bool pausedInput;
    float camTween;
    protected override void Update()
    {
        base.Update();

        if (IsUnlocked())
        {
            if (inRangeTriggered)
            {
                updateLocalFocusCam();

                // preOpenWaitTime is used up in place, so the delay runs only once, and forceOpen
                // zeroes it. The camera focus keeps updating during the wait.
                if (preOpenWaitTime > 0)
                {
                    preOpenWaitTime -= Time.deltaTime;
                    return;
                }

                if (openTween < 1)
                {
                    // openTween is still zero only on the first opening frame, so the sound plays
                    // once.
                    if (openTween <= 0 && wwiseOpenSound != "")
                    {
                        SoundEngine.Event(wwiseOpenSound, gameObject);
                    }

                    // Example: with maxOpeningTime 2 at 60 fps each frame adds about 0.0083, so
                    // opening takes about 120 frames and ends with a single shake.
                    openTween += Time.deltaTime / maxOpeningTime;
                    if (openTween >= 1)
                    {
                        ScreenShake.Shake(4f, 8);
                    }

                    // The doors turn in opposite directions about local Y by the curved fraction
                    // of openAngle, so they swing apart evenly.
                    leftDoor.transform.localRotation = Quaternion.Euler(0f, -openCurve.Evaluate(openTween) * openAngle, 0f);
                    rightDoor.transform.localRotation = Quaternion.Euler(0f, openCurve.Evaluate(openTween) * openAngle, 0f);
                }
            }
            else
            {
                // This 40-unit radius is the same one OnDrawGizmos draws.
                if (Vector3.Distance(leftDoor.transform.position, PlayerGlobal.instance.transform.position) < 40f)
                {
                    inRangeTriggered = true;
                }
            }
        }
    }

    void updateLocalFocusCam()
    {
        // The blend-in step is deltaTime/3, so it lasts three seconds, and the blend-out step is
        // deltaTime/2, so it lasts two.
        if (openTween < 1f)
        {
            if (inRangeCamFocus != null && camTween < 1f)
            {
                inRangeCamFocus.gameObject.SetActive(true);
                camTween += Time.deltaTime / 3;
                if (camTween > 1)
                {
                    camTween = 1;
                }
                inRangeCamFocus.strength = camCurve.Evaluate(camTween);

                // PauseInput is called on every blend-in frame. The pausedInput flag makes the
                // blend-out issue UnPauseInput just once.
                PlayerGlobal.instance.PauseInput();
                pausedInput = true;
            }
        }
        else
        {
            if (inRangeCamFocus != null && camTween > 0f)
            {
                camTween -= Time.deltaTime / 2;
                if (camTween <= 0)
                {
                    camTween = 0;
                    inRangeCamFocus.gameObject.SetActive(false);
                }

                inRangeCamFocus.strength = camCurve.Evaluate(camTween);

                if (pausedInput)
                {
                    PlayerGlobal.instance.UnPauseInput();
                    pausedInput = false;
                }
            }
        }
    }

    /// <summary>
    /// Jumps straight to the fully open pose with no sound, shake or camera focus.
    /// </summary>
    protected override void forceOpen()
    {
        base.forceOpen();

        preOpenWaitTime = 0;
        openTween = 1;
        leftDoor.transform.localRotation = Quaternion.Euler(0f, -openCurve.Evaluate(openTween) * openAngle, 0f);
        rightDoor.transform.localRotation = Quaternion.Euler(0f, openCurve.Evaluate(openTween) * openAngle, 0f);
    }

    private void OnDrawGizmos()
    {
        if (needsPlayerInRange)
        {
            Gizmos.DrawWireSphere(leftDoor.transform.position, 40f);
        }
    }
}

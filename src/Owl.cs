/*
 * An owl that acts as a ButtonTarget. When triggered, it pauses player input, dances, takes the
 * camera and depth-of-field focus, and keeps moving the player to pStand while its head turns
 * toward them. The animation event Anim_StartFlight unlocks the attached key, releases the camera
 * and starts flight: the owl speeds up toward targetPoint, fades out its look IK and raises the
 * animator speed. Input comes back three seconds into the flight or on arrival, whichever comes
 * first, and the owl then destroys itself. An owl whose key is already unlocked at Start is
 * removed at once.
 */
using UnityEngine;

public class Owl : ButtonTarget
{
    public Transform headBone;

    private Vector3 diff;
    private Animator anim;
    private RootMotion.FinalIK.LookAtIK ikLook;
    bool started;
    bool moving;
    public float speed;
    public float maxSpeed;
    public float accel;
    float realSpeed;
    /// <summary>
    /// Starts at 1 and only falls after Trigger, so the head follows the player from the start.
    /// After Trigger it lets go over half a second.
    /// </summary>
    float startTween = 1;
    float moveTween = 1;
    BaseKey theKey;
    public Transform pStand;
    public Transform targetPoint;
    /// <summary>
    /// Cached at Start, so moving targetPoint later does not change where the owl flies.
    /// </summary>
    Vector3 owlTargetPos;
    float animSpeed;
    bool playedLoop;
    /// <summary>
    /// Counts down only while moving; when it reaches zero, input is returned even if the owl has
    /// not arrived.
    /// </summary>
    float spawnTimer = 3.0f;
    /// <summary>
    /// Holds the proximity sound loop back for five Update frames before it starts.
    /// </summary>
    int soundWaitFrames = 5;
    public Cinemachine.CinemachineVirtualCamera vCam;

    public Transform dofFocus;

    void Start()
    {
        anim = GetComponent<Animator>();
        ikLook = GetComponent<RootMotion.FinalIK.LookAtIK>();
        owlTargetPos = targetPoint.position;
        realSpeed = speed;
        theKey = GetComponent<BaseKey>();
        if (theKey.IsUnlocked())
        {
            Destroy(gameObject);
        }
    }

    void LateUpdate()
    {
        if (started)
        {
            // position the player
            if (!moving)
            {
                // Repeated every frame from Trigger until flight starts, keeping the player at
                // pStand and facing the owl.
                PlayerGlobal.instance.Cutscene_MoveTo(pStand.position, this.transform.position, 0.5f);
            }

            // tween out
            if (startTween > 0)
            {
                startTween -= Time.deltaTime / 0.5f;
            }
        }

        if (moving)
        {
            if (moveTween > 0)
            {
                // Fades the look IK weight from 1 to 0 over one second of flight.
                moveTween -= Time.deltaTime / 1.0f;
            }

            if (ikLook)
            {
                ikLook.solver.SetLookAtWeight(moveTween);
            }
            if (animSpeed < 1)
            {
                // Raises the animator speed parameter from 0 to 1 over two seconds.
                animSpeed += Time.deltaTime / 2.0f;
            }
            anim.SetFloat("speed", animSpeed);
        }

        if (startTween > 0)
        {
            diff = PlayerGlobal.instance.transform.position - transform.position;
            // Lerps from the current yaw toward the player's yaw, using startTween as the factor.
            // At 1 the head faces the player fully; at 0.5 it sits halfway between. Atan2(x, z)
            // measures yaw from the +Z axis.
            float r = Mathf.Lerp(headBone.rotation.eulerAngles.y, Mathf.Atan2(diff.normalized.x, diff.normalized.z) * Mathf.Rad2Deg, startTween);
            headBone.rotation = Quaternion.Euler(headBone.rotation.eulerAngles.x, r, headBone.rotation.eulerAngles.z);
        }
    }

    void Update()
    {
        if (!playedLoop)
        {
            if (soundWaitFrames <= 0)
            {
                SoundEngine.Event("OwlProximityLoop", gameObject);
                playedLoop = true;
            }
            else
            {
                soundWaitFrames--;
            }
        }
        
        if (moving)
        {
            diff = owlTargetPos - transform.position;
            // Within one unit of the target, Update stops moving the owl and FixedUpdate treats it
            // as arrived.
            if (diff.magnitude > 1)
            {
                transform.position += diff.normalized * realSpeed * Time.deltaTime;
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, Mathf.Atan2(diff.normalized.x, diff.normalized.z) * Mathf.Rad2Deg, 0), Time.deltaTime);
            }
        }
    }

    void FixedUpdate()
    {
        if (moving)
        {
            diff = owlTargetPos - transform.position;
            if (diff.magnitude > 1)
            {
                // Example: speed 2, accel 4, maxSpeed 10 gives about 6 after one second and 10
                // after two; the final step can go slightly past maxSpeed.
                if (realSpeed < maxSpeed)
                {
                    realSpeed += accel * Time.fixedDeltaTime;
                }
            }
            else
            {
                // A positive spawnTimer means input has not been returned yet, so arrival returns
                // it here instead of waiting for the timeout.
                if (spawnTimer > 0)
                {
                    finish();
                }
                Destroy(gameObject);
            }

            if (spawnTimer > 0)
            {
                spawnTimer -= Time.fixedDeltaTime;
                if (spawnTimer <= 0)
                {
                    finish();
                }
            }
        }
    }

    public override void Trigger()
    {
        base.Trigger();
        PlayerGlobal.instance.PauseInput_Cutscene();
        anim.SetTrigger("dance");
        started = true;
        focusCamera();
        SoundEngine.Event("OwlInteract", gameObject);
    }

    void finish()
    {
        PlayerGlobal.instance.UnPauseInput_Cutscene();
    }

    public void Anim_StartFlight()
    {
        moving = true;
        // Once unlocked, a later Start of this owl finds the key unlocked and destroys it.
        theKey.Unlock();
        unfocusCamera();
    }

    protected void focusCamera()
    {
        if (vCam)
        {
            vCam.Priority = 100;
        }

        focusDof();
    }

    protected void focusDof()
    {
        if (dofFocus && PostprocessingControl.instance)
        {
            PostprocessingControl.instance.SetFocusPoint(dofFocus, 1f);
            PostprocessingControl.instance.SetFocalLength(75f);
        }
    }

    /// <summary>
    /// Virtual, so subclasses can change how the camera is released when flight starts.
    /// </summary>
    protected virtual void unfocusCamera()
    {
        if (vCam)
        {
            vCam.Priority = 0;
        }

        unfocusDof();
    }

    protected void unfocusDof()
    {
        // Clears the focus only if this owl's dofFocus is still the active focus, so a focus set
        // by something else is left alone.
        if (dofFocus && vCam && PostprocessingControl.instance && PostprocessingControl.instance.GetDofFocus() == dofFocus)
        {
            PostprocessingControl.instance.SetFocusPoint(null, 1.0f);
        }
    }
}

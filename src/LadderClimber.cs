/*
 * Lets the player climb the ladder whose area it is in. SetLadder and LeftLadderArea track that
 * ladder, and an Action tap in FixedUpdate starts the climb. After that, each physics step pulls
 * the player onto the ladder and sets vertical velocity from the stick. While climbing, character
 * movement is off, the sphere colliders are shrunk to half and the player is kept invulnerable and
 * immovable; endClimb or letGo restore all of this. The animation frame and step sounds come from
 * the player's height, one cycle per two units climbed.
 */
using UnityEngine;

public class LadderClimber : MonoBehaviour
{
    private SphereCollider[] colliders;

    /// <summary>
    /// Starting radius and center height of each sphere collider, recorded in Start so
    /// collide(true) can restore them.
    /// </summary>
    private float[] sphereSizes;
    private float[] spherePos;


    private Ladder currentLadder;

    private bool isClimbing;

    /// <summary>
    /// Set to 0.1 on grab; while positive, the player climbs up even without stick input.
    /// </summary>
    private float startClimbTimer;

    private Rigidbody body;

    private CharacterMovementControl control;

    private PlayerAnimation anim;

    private float climbSpeed = 6;

    /// <summary>
    /// Fractional part of half the player's height, from 0 to 1; e.g. y = 5.4 gives 2.7, so 0.7.
    /// </summary>
    private float climbTween;

    /// <summary>
    /// 1 while climbing up, -1 while climbing down, 0 while holding.
    /// </summary>
    private int climbingDir;

    /// <summary>
    /// Blend sent to SetClimbDir: it slides toward 1 going up, toward 0 going down, and eases back
    /// to 0.5 while holding.
    /// </summary>
    private float directionTween = 0.5f;

    private bool leftStep;

    private bool rightStep;

    private Vector3 exitVector;

    /// <summary>
    /// Raised by every SetLadder and lowered by LeftLadderArea for the current ladder; the ladder
    /// is dropped once it reaches zero or below.
    /// </summary>
    private int enterLadderCount;

    private bool climbingOffTop;

    // Start is called before the first frame update
    void Start()
    {
        control = GetComponent<CharacterMovementControl>();
        body = GetComponent<Rigidbody>();
        anim = GetComponentInChildren<PlayerAnimation>();

        colliders = GetComponents<SphereCollider>();
        sphereSizes = new float[colliders.Length];
        spherePos = new float[colliders.Length];
        for (int i = 0; i < colliders.Length; i++)
        {
            sphereSizes[i] = colliders[i].radius;
            spherePos[i] = colliders[i].center.y;
        }
    }

    /// <summary>
    /// false halves every radius and center height, and true restores the recorded values; e.g. a
    /// sphere of radius 0.5 at height 1 becomes radius 0.25 at height 0.5.
    /// </summary>
    private void collide(bool on)
    {
        if (on)
        {
            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].radius = sphereSizes[i];
                colliders[i].center = new Vector3(0, spherePos[i], 0);
            }
        }
        else
        {
            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].radius = sphereSizes[i] * 0.5f;
                colliders[i].center = new Vector3(0, spherePos[i]*0.5f, 0);
            }
        }
    }

    void FixedUpdate()
    {
        if(startClimbTimer > 0)
        {
            startClimbTimer -= Time.fixedDeltaTime;
        }

        if (!currentLadder)
        {//if we don't have a ladder available, don't bother climbing
            
            if (isClimbing)
            {
                endClimb();
            }
            return;
        }

        // startClimb ignores the tap once a climb is already running.
        if (Buttons.Tapped("Action"))
        {
            startClimb();
        }

        if (isClimbing)
        {

            // Renewed every step so both states last for the whole climb.
            PlayerGlobal.instance.SetInvul(0.1f);
            PlayerGlobal.instance.SetImmovable(true);
            if (climbingDir == 1)
            {
                if (directionTween < 1)
                {
                    // Dividing by 0.25 moves the blend from 0 to 1 in a quarter second.
                    directionTween += Time.fixedDeltaTime / 0.25f;
                }
                if (directionTween > 1)
                {
                    directionTween = 1;
                }
                anim.SetClimbDir(directionTween);
            }
            else if (climbingDir == -1)
            {
                if (directionTween > 0)
                {
                    directionTween -= Time.fixedDeltaTime / 0.25f;
                }
                if (directionTween < 0)
                {
                    directionTween = 0;
                }
                anim.SetClimbDir(directionTween);
            }
            else
            {
                // Closes a tenth of the gap to 0.5 each step; e.g. from 1 it goes to 0.95, then
                // 0.905.
                directionTween += (0.5f-directionTween) * 0.1f;
                anim.SetClimbDir(directionTween);
            }

            climbTween = transform.position.y * 0.5f;
            climbTween -= Mathf.Floor(climbTween);

            SoundEngine.Switch("GroundMaterial", "Ladder", gameObject);
            // During a climb-off the height-driven frame is not sent, leaving the animator to
            // ClimbOffTopOfLadder.
            if (!climbingOffTop)
            {
                anim.SetClimbFrame(climbTween);
            }

            // Moving 20% of the way each step pulls the player toward a point half a unit in front
            // of the ladder at the player's own height, and turns them to the ladder's rotation.
            transform.rotation = Quaternion.Lerp(transform.rotation, currentLadder.transform.rotation, 0.2f);
            Vector3 p = currentLadder.transform.position + (currentLadder.transform.forward * 0.5f);
            p.y = transform.position.y;
            transform.position = Vector3.Lerp(transform.position, p, 0.2f);

            // The reverse of the ladder's forward direction, reused by endClimb and
            // StartClimbOffTop as the exit velocity and last input.
            exitVector = currentLadder.transform.forward * -1;
            Vector3 lastMove = Buttons.Axis3(false);
            Vector2 axis = Buttons.Axis(false);
            if (lastMove.magnitude > 0.1f)
            {
                float dirMatch = Vector3.Dot(lastMove.normalized, transform.forward);
            }

            //try to climb up, either with the holding of the direction or initial start movement and 
            if (axis.y > 0.1f || startClimbTimer > 0 || climbingOffTop)
            {
                // Up wins while startClimbTimer runs or during a climb-off, even if the stick
                // points down.
                body.velocity = (Vector3.up * climbSpeed);
                animateClimbUp();
            }
            else if (axis.y < -0.1f)
            {
                body.velocity = (Vector3.down * climbSpeed);
                checkLadderExitBottom();
                animateClimbDown();
            }
            else
            {//hold
                // Zero velocity holds the player in place, and climbingDir 0 lets directionTween
                // ease back to the middle.
                climbingDir = 0;
                body.velocity = Vector3.zero;
            }


        }
            
    }

    /// <summary>
    /// Plays two steps per climb cycle, one as t passes 0.3 and one past 0.8; both flags re-arm
    /// once t wraps back below 0.3.
    /// </summary>
    private void animateClimbUp()
    {
        climbingDir = 1;
        float t = climbTween - Mathf.Floor(climbTween);
        if (t > 0.8f && !rightStep)
        {
            rightStep = true;
            SoundEngine.Event("Step", gameObject);
        }
        else if (t > 0.3f && !leftStep)
        {
            leftStep = true;
            rightStep = false;
            SoundEngine.Event("Step", gameObject);
        }
        else if (t < 0.3f)
        {
            leftStep = rightStep = false;
        }
    }
    /// <summary>
    /// The mirror of climbing up as t falls: one step below 0.8 and one below 0.3, with both flags
    /// re-armed once t wraps above 0.8.
    /// </summary>
    private void animateClimbDown()
    {
        climbingDir = -1;
        float t = climbTween - Mathf.Floor(climbTween);
        if (t < 0.3f && !leftStep)
        {
            leftStep = true;
            SoundEngine.Event("Step", gameObject);
        }
        else if (t < 0.8f && !rightStep)
        {
            rightStep = true;
            leftStep = false;
            SoundEngine.Event("Step", gameObject);
        }
        else if (t > 0.8f)
        {
            leftStep = rightStep = false;
        }
    }

    private void startClimb()
    {
        // Requires a climbable ladder and no climb already in progress.
        if (!isClimbing && currentLadder != null && currentLadder.IsClimbable())
        {
            startClimbTimer = 0.1f;
            isClimbing = true;
            control.enabled = false;
            anim.StartClimb();
            currentLadder.StartedToClimb();
            collide(false);
            SoundEngine.Event("LadderGrab", gameObject);
        }
    }

    /// <summary>
    /// Full exit, run when the ladder is lost: restores movement and colliders, clears the
    /// climb-off, unpauses the input that StartClimbOffTop paused and pushes the player along
    /// exitVector.
    /// </summary>
    private void endClimb()
    {
        PlayerGlobal.instance.SetImmovable(false);
        body.velocity = exitVector;
        PlayerGlobal.instance.SetLastInput(exitVector);
        control.enabled = true;
        isClimbing = false;
        climbingOffTop = false;
        anim.ClimbOffTopOfLadder(false);
        collide(true);
        anim.EndClimb();
        PlayerGlobal.instance.UnPauseInput();
    }

    private void checkLadderExitBottom()
    {
        // Reaching within 0.1 of the ladder's base while going down makes the player let go.
        if(transform.position.y <= currentLadder.transform.position.y + 0.1f)
        {
            letGo();
        }
    }

    /// <summary>
    /// Bottom exit: like endClimb, but with no exit push, no last input and no input unpause.
    /// </summary>
    private void letGo()
    {
        PlayerGlobal.instance.SetImmovable(false);
        isClimbing = false;
        control.enabled = true;
        anim.EndClimb();
        climbingOffTop = false;
        collide(true);
    }

    public void SetLadder(Ladder ladderObj)
    {
        currentLadder = ladderObj;
        enterLadderCount++;
    }

    public Ladder GetCurrentLadder()
    {
        return currentLadder;
    }

    /// <summary>
    /// Leaving the area of any other ladder is ignored.
    /// </summary>
    public void LeftLadderArea(Ladder ladderObj)
    {
        if(currentLadder == ladderObj)
        {
            enterLadderCount--;
            if(enterLadderCount <= 0)
            {
                currentLadder = null;
            }
        }
    }

    public bool IsClimbing()
    {
        return isClimbing;
    }

    //returns true if spawn is on top of a ladder
    public bool CheckSpawnOnLadder()
    {
        Ladder[] ladders = FindObjectsOfType<Ladder>();
        for (int i = 0; i < ladders.Length; i++)
        {
            if (ladders[i].IsPointInside(transform.position))
            {
                // Set to -1 so the increment in SetLadder leaves it at 0, and the first
                // LeftLadderArea then clears the ladder.
                enterLadderCount = -1;
                SetLadder(ladders[i]);
                return true;
            }
        }
        return false;
    }

    public bool IsClimbingOff()
    {
        return climbingOffTop;
    }

    /// <summary>
    /// Input stays paused until endClimb runs, which happens once the ladder area has been left.
    /// </summary>
    public void StartClimbOffTop()
    {
        climbingOffTop = true;
        PlayerGlobal.instance.PauseInput();
        anim.ClimbOffTopOfLadder(true);
        PlayerGlobal.instance.SetLastInput(exitVector);
    }
}

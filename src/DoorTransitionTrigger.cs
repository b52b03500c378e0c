/*
 * Scripts the player's walk through a doorway between the current room and targetRoom. When the
 * player is in the trigger, the facing direction chooses a walk up or a walk down, and input is
 * paused. While that walk runs, FixedUpdate keeps GameRoom.overrideFadeTime at fadeTime. Once
 * GameRoom reports a started fade and ScreenFade has finished fading, the player is teleported to
 * the first or second child transform. The walk ends when walkTimer runs out, which restores input
 * and clears the override.
 */
using UnityEngine;

public class DoorTransitionTrigger : MonoBehaviour
{
    public float walkSpeed = 0.25f;
    public float fadeTime = 1.5f;
    public GameRoom targetRoom;

    private bool playerIsWalkingUp;

    private bool playerIsWalkingDown;
    private float walkTimer;
    private int insideCount;

    private Vector3 diff;
    private bool inFront;

    private GameRoom oldRoom;


    private void Start()
    {
    }

    private bool doTeleport;
    private void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            if (!IsInside() && walkTimer <= 0f)
            {
                // Marks the player as inside for two fixed steps. FixedUpdate counts this down and
                // calls exitArea at zero. It is not refreshed while the player is still inside.
                insideCount = 2;
                oldRoom = GameRoom.currentRoom;

                // The dot product of the trigger's forward axis and the player's forward axis is
                // negative when the player faces against the door's forward direction.
                var up = Vector3.Dot(transform.forward, PlayerGlobal.instance.transform.forward);

                Debug.Log("Player Vector dot: " + up);

                // A negative dot starts the walk up only from outside targetRoom, and a positive
                // dot starts the walk down only from inside it. A dot of exactly 0 starts nothing.
                if (up < 0f && GameRoom.currentRoom != targetRoom)
                {
                    startWalkUp();
                }
                else if (up > 0f && GameRoom.currentRoom == targetRoom)
                {
                    startWalkDown();
                }
            }
        }
    }

    private void exitArea()
    {
        GameRoom.overrideFadeTime = 0f;

        insideCount = 0;
        oldRoom = null;
    }

    private void startWalkUp()
    {
        // The flag stops a second call from restarting the timer or pausing input again while the
        // walk is under way.
        if (!playerIsWalkingUp)
        {
            Debug.Log("Walk: up");
            // This gives five seconds of scripted walking, unless a finished fade shortens the
            // remaining time to fadeTime.
            walkTimer = 5f;
            playerIsWalkingUp = true;
            PlayerGlobal.instance.PauseInput_Cutscene();
            PlayerGlobal.instance.CancelRoll();
        }
    }

    private void startWalkDown()
    {
        if (!playerIsWalkingDown)
        {
            Debug.Log("Walk: down");
            walkTimer = 5f;
            playerIsWalkingDown = true;
            PlayerGlobal.instance.PauseInput_Cutscene();
            PlayerGlobal.instance.CancelRoll();
        }
    }

    private bool IsInside()
    {
        return insideCount > 0;
    }

    private void FixedUpdate()
    {
        if (insideCount > 0)
        {
            // With insideCount at 2, the count reaches 0 on the second fixed step, and exitArea
            // resets the fade override and forgets oldRoom.
            insideCount--;
            if (insideCount <= 0)
            {
                insideCount = 0;
                exitArea();
            }
        }

        if (walkTimer > 0f || IsInside())
        {
            // Both checks pass in the same step, so the teleport happens as soon as the fade is
            // over. walkTimer then restarts at fadeTime: with 1.5 s and a 0.02 s fixed step, the
            // walk goes on for 75 more steps.
            if (GameRoom.startedFade && !ScreenFade.instance.IsFading())
            {
                Debug.Log("Walk: " + GameRoom.currentRoom + " t: " + targetRoom);
                doTeleport = true;
                walkTimer = fadeTime;
            }
            
            if (!ScreenFade.instance.IsFading() && doTeleport)
            {
                Debug.Log("DO TELEPORT");
                doTeleport = false;
                // The walk up uses child 0 as its destination and the walk down uses child 1.
                if (playerIsWalkingUp && transform.GetChild(0))
                {
                    PlayerGlobal.instance.SetPosition(transform.GetChild(0).position);
                }else if (playerIsWalkingDown && transform.GetChild(1))
                {
                    PlayerGlobal.instance.SetPosition(transform.GetChild(1).position);
                }
            }

            if (playerIsWalkingUp)
            {
                // The move target is recomputed every fixed step, 15 units along the door's
                // forward axis, or against it for the walk down.
                PlayerGlobal.instance.Cutscene_MoveTo(transform.position + transform.forward * 15f, transform.position + transform.forward* 50f, walkSpeed);
            }
            else if (playerIsWalkingDown)
            {
                PlayerGlobal.instance.Cutscene_MoveTo(transform.position - transform.forward * 15f, transform.position - transform.forward* 50f, walkSpeed);
            }

            GameRoom.overrideFadeTime = fadeTime;
            if (walkTimer > 0f)
            {
                walkTimer -= Time.fixedDeltaTime;
                if (walkTimer <= 0f)
                {
                    // Input is only handed back once the timer expires, which is after the
                    // teleport if a fade finished in time.
                    PlayerGlobal.instance.UnPauseInput_Cutscene();
                    playerIsWalkingUp = playerIsWalkingDown = false;

                    GameRoom.overrideFadeTime = 0f;
                    exitArea();
                }
            }
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;

        // Marks the doorway in the editor with a red line two units long along the trigger's right
        // axis.
        Gizmos.DrawLine(transform.position + transform.right, transform.position - transform.right);
    }
}

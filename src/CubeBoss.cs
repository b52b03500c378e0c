/*
 * Makes a boss hop toward its target every few seconds and rolls a child transform 90 degrees in
 * the hop direction, like a tumbling cube. Update counts down a timer that triggers
 * doAutomatedJump. It also watches the Rigidbody's vertical speed to detect landing and advances
 * the roll tween. Landing shakes the screen and sets the countdown to 0.4, so the next hop follows
 * shortly after touching down.
 */
using UnityEngine;
using Direction = CameraRotationPoint.ExitWall;

public class CubeBoss : _BOSS
{
    public Transform target;
    public float jumpPower;
    public float rotateSpeed;
    public bool jump;
    public Direction jumpDir;
    private Quaternion startRotation;
    private Quaternion endRotation;
    private Transform rotationTransform;
    private Quaternion startYRot;
    private Quaternion endYRot;
    private bool inAir = false;
    private float timer;
    public float numberOf90DegRotations = 1;

    /// <summary>
    /// At 1 the roll is idle; doJump sets it to 0 to start a new roll.
    /// </summary>
    float jumpRotateTween = 1.0f;
    Quaternion rotNorth = Quaternion.Euler(90, 0, 0);
    Quaternion rotSouth = Quaternion.Euler(-90, 0, 0);
    Quaternion rotWest = Quaternion.Euler(0, 0, 90);
    Quaternion rotEast = Quaternion.Euler(0, 0, -90);

    protected override void Start()
    {
        base.Start();
        rotationTransform = transform.GetChild(0);
    }

    void Update()
    {
        if (timer > 0)
        {
            timer -= Time.deltaTime;
        }
        else
        {
            timer = 5.0f;
            doAutomatedJump();
        }

        // Falling faster than 1 unit per second marks the boss airborne; landing is reported on
        // the first frame the vertical speed is back to zero or upward.
        if (body.velocity.y < -1.0f)
        {
            inAir = true;
        }
        else if (body.velocity.y >= 0.0f && inAir)
        {
            inAir = false;
            land();
        }

        if (jumpRotateTween < 1.0f)
        {
            // With rotateSpeed 2, a roll finishes in half a second.
            jumpRotateTween += Time.deltaTime * rotateSpeed;

            if (jumpRotateTween > 1.0f)
            {
                jumpRotateTween = 1.0f;
            }

            rotationTransform.localRotation = Quaternion.Lerp(startRotation, endRotation, jumpRotateTween);
        }
    }

    void land()
    {
        timer = 0.4f;
        ScreenShake.ShakeXY(2, 18, 8);
    }

    void doAutomatedJump()
    {
        var vNorm = target.position - transform.position;
        vNorm.y = 0;

        // Horizontal speed toward the target is fixed at 6, while jumpPower sets the upward speed.
        float horizontalPower = 6;

        body.velocity = Vector3.up * jumpPower + vNorm.normalized * horizontalPower;

        float newAngle = Mathf.Atan2(vNorm.x, vNorm.z) * Mathf.Rad2Deg;
        endYRot = Quaternion.Euler(0, newAngle, 0);
        startYRot = transform.localRotation;
        // Maps the heading into the range -135 to 225; a target due +z (heading 0) gives 90 and
        // picks North, and a target due +x (heading 90) gives 180 and picks East.
        newAngle = Mathf.Repeat(newAngle + 225, 360) - 135;

        if (newAngle < -45)
        {
            startJump(Direction.South);
        }
        else if (newAngle < 45)
        {
            startJump(Direction.West);
        }
        else if (newAngle < 135)
        {
            startJump(Direction.North);
        }
        else
        {
            startJump(Direction.East);
        }
    }

    void startJump(Direction dir)
    {
        jump = false;
        doJump(dir);
    }

    void doJump(Direction dir)
    {
        float rotateAmount = 90.0f;

        jumpRotateTween = 0.0f;
        startRotation = rotationTransform.localRotation;

        switch (dir)
        {
            case Direction.East:
                // Multiplying on the left applies the 90-degree turn in the parent's axes on top
                // of the current rotation; the default case handles North.
                endRotation = Quaternion.Euler(0, 0, -rotateAmount) * rotationTransform.localRotation;
                break;
            case Direction.South:
                endRotation = Quaternion.Euler(-rotateAmount, 0, 0) * rotationTransform.localRotation;
                break;
            case Direction.West:
                endRotation = Quaternion.Euler(0, 0, rotateAmount) * rotationTransform.localRotation;
                break;
            default:
                endRotation = Quaternion.Euler(rotateAmount, 0, 0) * rotationTransform.localRotation;
                break;
        }
    }
}

/*
 * Drives a fire bow power built on _ArrowPower: it charges and launches a FireArrow, then keeps a
 * reference to the flying arrow so it can follow it. After shootArrow registers itself with the
 * FireArrow through SetMaster, Returned and HitWall clear references and flags, and Returned gives
 * a charge back to the bar. FixedUpdate destroys the arrow when the current room changes, and
 * OnDestroy and Cancel also tear it down. LateUpdate tracks the arrow's position and tweens a 0..1
 * camera weight toward it while the returning flag is set.
 */
using UnityEngine;

public class ArrowFireBlast : _ArrowPower
{

    /// <summary>
    /// The launched fire arrow; it stays set after the shot so this power can follow it, and
    /// Returned or Cancel clear it.
    /// </summary>
    private FireArrow theFireArrow;
    /// <summary>
    /// Room that was active when the arrow was fired, compared with GameRoom.currentRoom on each
    /// physics step.
    /// </summary>
    private GameRoom currentRoom;
    private bool held;
    /// <summary>
    /// Reported by IsReturning and gates the camera tween in LateUpdate; HitWall clears it.
    /// </summary>
    private bool returning;

    public float cameraFocusPower = 0.5f;
    /// <summary>
    /// Last known arrow position; LateUpdate measures this power's distance to it.
    /// </summary>
    private Vector3 camFocus;
    /// <summary>
    /// 0..1 blend weight that moves at 2 per second in LateUpdate.
    /// </summary>
    private float camFocusTween;

    protected override void Start()
    {
        base.Start();

        // Selects the animator state that heldChargeAnimation scrubs while charging.
        animationName = "Arrow_magic";
    }

    protected override void shootArrow()
    {
        if (arrowInstance)
        {
            // Cancel if charge is lower then threshhold
            if (charge < minChargeThreshHold)
            {
                Destroy(arrowInstance.gameObject);
            }
            else
            {
                // Send the arrow off
                SoundEngine.Event(wwiseRelease, gameObject);
                arrowInstance.transform.SetParent(null);
                // Weak but valid shots are raised to half power, e.g. a charge of 0.3 is sent as
                // 0.5; unlike the base class, this power passes the real charge to Shoot.
                if (charge < 0.5f) charge = 0.5f;
                arrowInstance.Shoot(direction, charge);
                useCharge();

                // Track the arrow a bit longer
                trackArrow = arrowInstance.transform;
                trackArrowPos = trackArrow.position;
                trackTween = 0.6f;
            }

            // Runs for both branches; Unity defers Destroy to the end of the frame, so the
            // component can still be read here.
            theFireArrow = arrowInstance.gameObject.GetComponent<FireArrow>();
            currentRoom = GameRoom.currentRoom;

            if (theFireArrow)
            {
                theFireArrow.SetMaster(this);
            }

            held = false;
        }
    }

    /// <summary>
    /// Drops both references so a new arrow can be spawned, and for a player-owned power gives one
    /// charge back to the bar.
    /// </summary>
    public void Returned()
    {
        arrowInstance = null;
        theFireArrow = null;
        if (playerOwned && UIArrowChargeBar.instance) UIArrowChargeBar.instance.GainCharge(1);
        SoundEngine.Event("FireballAbsorb", gameObject);
    }

    public void HitWall()
    {
        returning = false;
    }

    /// <summary>
    /// Like the base spawnArrow, but also passes hasUpgrade from CheckUpgrades to the arrow and
    /// tints every renderer; the base secondary-charge setup is skipped.
    /// </summary>
    protected override void spawnArrow()
    {
        // Spawn the prefab
        SoundEngine.Event(wwiseCharge, gameObject);
        GameObject o = Instantiate(arrowPrefab, leftHandTransform.position, transform.rotation) as GameObject;
        o.transform.SetParent(transform);

        // Get the arrow instance
        arrowInstance = o.GetComponent<ArrowBullet>();
        arrowInstance.hasUpgrade = hasUpgrade;
        arrowInstance.SetColor(color);
        arrowInstance.SetAllRenderersColor(color);
    }

    protected override void lockArrowToHand()
    {
        // Pins the arrow to the hand bone with no forward offset, unlike the base version, which
        // pushes it out by the charge.
        if (arrowInstance && leftHandTransform && theFireArrow != arrowInstance)
        {
            // Lock the arrow to the hand bone for now
            arrowInstance.transform.position = leftHandTransform.position;
        }
    }

    public override void Held()
    {
        base.Held();
    }

    public override void HeldNotAiming()
    {
        base.HeldNotAiming();
    }

    void FixedUpdate()
    {
        if (theFireArrow != null)
        {
            camFocus = theFireArrow.transform.position;

            // A room change destroys the arrow; currentRoom is nulled first so later steps compare
            // against null instead of the old room.
            if (currentRoom != GameRoom.currentRoom)
            {
                currentRoom = null;
                Destroy(theFireArrow.gameObject);
            }
        }

        held = false;
    }

    void OnDestroy()
    {
        // Removes a live fire arrow together with this power through FireArrow.DestroyThis.
        if (theFireArrow)
            theFireArrow.DestroyThis();

        arrowInstance = null;
    }

    public bool IsReturning()
    {
        return returning;
    }

    void LateUpdate()
    {
        if (theFireArrow != null)
        {
            camFocus = theFireArrow.transform.position;

            // The weight rises at 2 per second (0.5 s to full) only while returning, and falls at
            // the same rate once there is no arrow; it is clamped to 0..1 below.
            if (returning && camFocusTween < 1f)
            {
                camFocusTween += Time.deltaTime / 0.5f;
            }
        }
        else
        {
            camFocusTween -= Time.deltaTime / 0.5f;
        }

        if (camFocusTween > 1f) camFocusTween = 1f;
        if (camFocusTween < 0f) camFocusTween = 0f;

        float dist = Vector3.Distance(transform.position, camFocus);

        // Distance falloff: 1 up to 20 units, 0 from 70 units; e.g. 45 units gives 1 - 25/50 =
        // 0.5.
        float mod = 1f - (dist - 20f) / 50f;

        if (mod < 0f) mod = 0f;
        if (mod > 1f) mod = 1f;
    }

    public void HitTarget(GameObject obj)
    {
    }

    /// <summary>
    /// Repeats the base Cancel instead of calling it, so the ArrowChargeEnd sound is not played; it
    /// also drops the fire arrow reference so the arrow is no longer followed.
    /// </summary>
    public override void Cancel()
    {
        if (cameraShake)
        {
            cameraMoveControl.trackLerpSpeed = 8f;
        }

        Debug.Log("CANCEL: " + charge + " theFireArrow: " + (theFireArrow == null));

        charge = 0f;

        if (animator)
        {
            Debug.Log("Stop arrow 4");
            animator.SetTrigger("stop_arrow");
            animator.speed = 1f;
        }

        if (focus)
        {
            focus.Reset();
        }

        if (arrowInstance)
        {
            Destroy(arrowInstance.gameObject);
        }

        theFireArrow = null;
        arrowInstance = null;
    }

    public override void CheckUpgrades()
    {
        // Replaces the base check entirely, so only upgrade_fire is read, and hasUpgrade is only
        // ever set to true here.
        InventoryItem upgrade = Inventory.instance.GetItem("upgrade_fire");

        if (upgrade && upgrade.stackCount > 0)
        {
            hasUpgrade = true;
            Debug.Log("HAS FIRE UPGRADE");
        }
    }
}

/*
 * Builds a fan of arrows while the button is held: a centre arrow appears above the player, and
 * side arrows are added on alternating sides as charge rises past the minimum threshold. Held
 * replaces the base charging entirely, with no ammo check, and updateHeldSpread works out how many
 * side arrows should exist. On release, the centre arrow goes through the base shootArrow, and
 * each side arrow is unparented and fired along the aim direction turned by its stored yaw. Cancel
 * destroys them all.
 */
using UnityEngine;

public class ArrowSpreadShot : _ArrowPower
{

    public int maxArrows;
    public float spreadAngle;

    /// <summary>
    /// Spawn offset above this power's position; these arrows are not attached to the hand.
    /// </summary>
    private Vector3 arrowOffset = Vector3.up;

    /// <summary>
    /// Side arrows and their yaw in degrees, filled from index 0; arrowCount counts the live ones,
    /// at most maxArrows - 1.
    /// </summary>
    private ArrowBullet[] arrows;
    private float[] angles;
    private int arrowCount;
    /// <summary>
    /// Sign of the next side angle, flipped after each spawn so arrows alternate between the two
    /// sides.
    /// </summary>
    private float flipper = 1f;

    public override void Held()
    {
        cameraMoveControl.trackLerpSpeed = 6f;
        // A new centre arrow is spawned only at the start of a charge.
        if (charge <= 0f) spawnArrow();
        updateHeldSpread();

        if (animator)
        {
            animator.Play("Arrow", -1, charge);
            animator.speed = 0f;
        }

        float mod = cameraCurve.Evaluate(charge);
        focus.MoveTo(moveControl.GetInputVector().normalized, mod, 8f);
        FovZoom.instance.ZoomTemp(mod * 0.2f, 0.1f);

        float outMod = cameraCurve.Evaluate(charge * 2f);

        // Unlike the base, this uses the frame delta and ignores the enchant, dexterity and
        // upgrade factors.
        charge += Time.deltaTime / (timeForFullCharge * chargeTimeModifier);
        if (charge > 1f)
        {
            if (arrowInstance)
            {
                arrowInstance.FullyCharged("ArrowFullyCharged");
            }

            for (int i = 0; i < arrowCount; i++)
            {
                arrows[i].FullyCharged("ArrowFullyCharged");
            }


            Debug.Log("Set fully cahrged: " + arrowCount);
            charge = 1f;
        }
    }

    protected override void spawnArrow()
    {
        SoundEngine.Event("ArrowCharge", gameObject);
        // Clearing the hand bone makes the base lockArrowToHand leave these arrows where they were
        // spawned.
        leftHandTransform = null;

        GameObject o = Instantiate(arrowPrefab, transform.position + arrowOffset, transform.rotation) as GameObject;
        o.transform.SetParent(transform);

        arrowInstance = o.GetComponent<ArrowBullet>();

        // Reallocated on every charge and sized for side arrows only, so maxArrows must be at
        // least 1.
        arrows = new ArrowBullet[maxArrows - 1];
        angles = new float[maxArrows - 1];

        flipper = 1f;
    }

    private void updateHeldSpread()
    {
        int ct = maxArrows - 1;
        float sp = timeForFullCharge / ct;

        // The target grows linearly from 0 at the threshold to maxArrows - 1 at full charge, e.g.
        // threshold 0.2, maxArrows 5, charge 0.6 gives floor(0.5 * 4) = 2; below the threshold it
        // is negative and nothing spawns.
        int shouldCt = Mathf.FloorToInt((charge - minChargeThreshHold) / (1f - minChargeThreshHold) * ct);
        if (arrowCount < shouldCt)
        {
            // Called at most once per frame, and each call can add two arrows.
            spawnSpreadArrow();
        }
    }

    private void spawnSpreadArrow()
    {
        Debug.Log("Spawn extra arrow");

        // =================================
        // FIRST ARROW ON THE POSITIVE ANGLE
        // =================================
        float angle = (arrowCount / 2 + 1) * spreadAngle * flipper;
        angles[arrowCount] = angle;
        Quaternion q = Quaternion.Euler(0f, angle, 0f);

        GameObject o = Instantiate(arrowPrefab, transform.position + arrowOffset, transform.rotation * q) as GameObject;
        o.transform.SetParent(transform);
        // Rotates the local offset so the arrow sits around the player at its angle instead of on
        // top of the centre arrow.
        o.transform.localPosition = q * o.transform.localPosition;

        arrows[arrowCount] = o.GetComponent<ArrowBullet>();
        arrowCount += 1;
        flipper *= -1f;

        // =================================
        // SECOND ARROW ON THE NEGATIVE ANGLE
        // =================================
        if (arrowCount >= arrows.Length) return;
        angle = (arrowCount / 2 + 1) * spreadAngle * flipper;
        angles[arrowCount] = angle;
        q = Quaternion.Euler(0f, angle, 0f);

        o = Instantiate(arrowPrefab, transform.position + arrowOffset, transform.rotation * q) as GameObject;
        o.transform.SetParent(transform);
        o.transform.localPosition = q * o.transform.localPosition;

        arrows[arrowCount] = o.GetComponent<ArrowBullet>();
        arrowCount += 1;
        flipper *= -1f;

    }

    protected override void shootArrow()
    {
        base.shootArrow();

        for (int i = 0; i < arrowCount; i++)
        {
            arrows[i].transform.SetParent(null);
            arrows[i].Shoot(Quaternion.Euler(0f, angles[i], 0f) * direction, charge);
        }

        // Only the count is reset; spawnArrow allocates fresh arrays on the next charge.
        arrowCount = 0;
    }

    public override void Cancel()
    {
        // The base Cancel removes the centre arrow; the side arrows are destroyed here.
        base.Cancel();

        for (int i = 0; i < arrowCount; i++)
        {
            Destroy(arrows[i].gameObject);
        }

        arrowCount = 0;
    }

}

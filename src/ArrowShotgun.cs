/*
 * Fires a burst: nothing is created while charging, and on release one arrow flies straight along
 * the aim direction and more copies fly out at random angles, all at power 1, for a single charge
 * cost.
 */
using UnityEngine;

public class ArrowShotgun : _ArrowPower
{

    public int maxArrows;
    public float spreadAngle;

    protected override void shootArrow()
    {
        // Charge is forced to full before the threshold check.
        charge = 1f;
        Debug.Log("Shoot shotgun: " + charge);

        if (charge < minChargeThreshHold)
        {
            Destroy(arrowInstance.gameObject);
        }
        else
        {
            SoundEngine.Event("ArrowRelease", gameObject);
            shootArrows(charge);
        }

        // Only the last created arrow was kept in arrowInstance; clearing it releases the whole
        // burst.
        arrowInstance = null;
    }

    private void shootArrows(float chargedAmount)
    {
        // Spawn this one normally
        GameObject o = Instantiate(arrowPrefab, leftHandTransform.position, transform.rotation) as GameObject;
        arrowInstance = o.GetComponent<ArrowBullet>();
        arrowInstance.Shoot(direction, 1f);

        if (UIArrowChargeBar.instance)
            UIArrowChargeBar.instance.LoseCharge(requiredCharge);

        // Track the arrow a bit longer
        trackArrow = arrowInstance.transform;
        trackArrowPos = trackArrow.position;
        trackTween = 0.6f;

        // Spawn the shotgun ones
        Vector3 newVector;
        // The count includes the straight arrow, so the loop starts at 1: with maxArrows 5 and
        // charge 1 that is 4 extra arrows.
        int amount = Mathf.FloorToInt(maxArrows * chargedAmount);
        Debug.Log("Shooting spread of: " + amount);

        for (int i = 1; i < amount; i++)
        {

            o = Instantiate(arrowPrefab, leftHandTransform.position, transform.rotation) as GameObject;
            arrowInstance = o.GetComponent<ArrowBullet>();

            // Add an offset to the arrow direction
            newVector = Quaternion.Euler(Random.Range(-spreadAngle, spreadAngle), Random.Range(-spreadAngle, spreadAngle), Random.Range(-spreadAngle, spreadAngle)) * direction;
            arrowInstance.Shoot(newVector, 1f);
        }
    }

    /// <summary>
    /// Empty, so charging creates no held arrow; shootArrows creates all of them.
    /// </summary>
    protected override void spawnArrow()
    {

    }
}

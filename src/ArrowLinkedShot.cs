/*
 * Adds a chain bonus to the base bow: if the fired LinkedArrow calls Impact within 0.3 s of a new
 * arrow being spawned, in either order, the new arrow is made fully charged at once.
 */
using UnityEngine;

public class ArrowLinkedShot : _ArrowPower
{

    private float impactTimer;
    private float spawnTimer;
    private LinkedArrow lastArrow;

    protected override void shootArrow()
    {
        // The arrow is registered before base.shootArrow clears arrowInstance.
        lastArrow = arrowInstance.GetComponent<LinkedArrow>();
        lastArrow.SetMaster(this);
        base.shootArrow();
    }

    protected override void Update()
    {
        base.Update();

        if (impactTimer > 0f) impactTimer -= Time.deltaTime;
        if (spawnTimer > 0f) spawnTimer -= Time.deltaTime;

        if (spawnTimer > 0f && impactTimer > 0f)
        {
            chainShot();
        }
    }

    private void chainShot()
    {
        Debug.Log("CHAINED SHOT - impactTimer: " + impactTimer + " spawnTimer: " + spawnTimer);

        // Both timers are zeroed so one impact triggers the chain only once.
        spawnTimer = impactTimer = 0f;
        charge = 1f;
        arrowInstance.FullyCharged("ArrowFullyCharged");
    }

    protected override void spawnArrow()
    {
        base.spawnArrow();
        spawnTimer = 0.3f;
    }

    public void Impact()
    {
        impactTimer = 0.3f;
    }

}

/*
 * An arrow power that allows one returning arrow at a time. After a shot, holding calls Recall
 * with this object's position and skips the base hold behavior; once Recall returns true the arrow
 * is destroyed and normal holding resumes.
 */
using UnityEngine;

public class ArrowReturnPower : _ArrowPower
{
    ReturningArrow arrowReturnInstance;
    bool shotArrow;

    protected override void Start()
    {
        base.Start();
        playerOwned = false;
    }

    public override void Held()
    {
        if (shotArrow)
        {
            if (arrowReturnInstance != null)
            {
                if (arrowReturnInstance.Recall(transform.position))
                {
                    shotArrow = false;
                    Destroy(arrowReturnInstance.gameObject);
                }
            }
            else
            {
                shotArrow = false;
            }
        }
        else
        {
            base.Held();
        }

    }

    protected override void shootArrow()
    {
        // Captured before base.shootArrow runs; the cast gives null when the arrow is not a
        // ReturningArrow.
        arrowReturnInstance = arrowInstance as ReturningArrow;
        shotArrow = true;
        base.shootArrow();
    }

    public bool CanShoot()
    {
        // Stays false until a recall destroys the arrow.
        return arrowReturnInstance == null;
    }
}

/*
 * A hook projectile for Hookshot that stays invisible until it is shot and then keeps turning to
 * face the player. On its first collision it reports the contact point to its master, together
 * with whether the surface can be grabbed. Homing prefers homingLayers over enemyHomingLayers.
 * Recall and deleteObject remove its physics but keep the GameObject, so Hookshot can keep moving
 * it.
 */
using UnityEngine;

public class HookshotArrow : ArrowBullet
{
    /// <summary>
    /// Must be set through SetMaster before any collision, because destroySelf calls into it.
    /// </summary>
    private Hookshot master;

    [HideInInspector]
    public Vector3 startPos;

    Vector3 diff;

    public LayerMask enemyHomingLayers;

    /// <summary>
    /// The homing range used by this arrow. It is separate from the Hookshot's own maxPullDistance.
    /// </summary>
    public float maxPullDistance = 30f;

    protected override void Start()
    {
        base.Start();
        this.renderer.enabled = false;
    }

    public void SetMaster(Hookshot m)
    {
        master = m;
        Debug.Log("SET MASTER: " + this.name + " m: " + m.name);
    }

    protected override void destroySelf(Collision col)
    {
        Damageable dmg = col.collider.gameObject.GetComponent<Damageable>();
        // A Damageable can refuse grabs through hookshotTarget, and the collider must also be on
        // the Hookshot or Enemy layer. For example, a hookshotTarget object on any other layer
        // still makes the hook retract.
        bool hook = true;
        if(dmg)
        {
            hook = dmg.hookshotTarget;
        }
        master.Hit(col.contacts[0].point, hook && (col.collider.gameObject.layer == LayerMask.NameToLayer("Hookshot") || col.collider.gameObject.layer == LayerMask.NameToLayer("Enemy")), dmg);
        base.destroySelf(col);
        damage = 0f;
    }

    protected override void Update()
    {
        base.Update();

        if(body != null)
        {
            diff = transform.position - PlayerGlobal.instance.transform.position;
            
            diff.Normalize();
            // With diff pointing from the player to the arrow, this yaw points the arrow's forward
            // back at the player. For example, an arrow straight ahead along +z gets 180°.
            float targetAngle = Mathf.Atan2(-diff.x, -diff.z) * 180f/Mathf.PI;
            transform.rotation = Quaternion.Euler(0, targetAngle, 0);
        }
    }

    public override void Shoot(Vector3 dir, float power = 1)
    {
        base.Shoot(dir, power);
        // Hookshot reads this launch height to anchor the hook on a tracked target.
        startPos = transform.position;
        this.renderer.enabled = true;
    }

    protected override Vector3 homing(Vector3 dir)
    {
        // Homing needs an angle above 0.1. It tries homingLayers first, then enemyHomingLayers,
        // and returns the original direction if nothing is found.
        if(homingAngle > 0.1f)
        {
            Debug.Log("Homing start");
            Damageable homObj = GameTools.GetHomingObject(transform.position, dir.normalized, homingLayers, homingAngle, maxPullDistance);
            if(homObj)
            {
                Debug.Log("HOMING WORKED hookshot-post");
                return (homObj.transform.position - transform.position).normalized;
            }else{
                homObj = GameTools.GetHomingObject(transform.position, dir.normalized, enemyHomingLayers, homingAngle, maxPullDistance);
                if(homObj)
                {
                    Debug.Log("HOMING WORKED enemy");
                    return (homObj.transform.position - transform.position).normalized;
                }else{
                    Debug.Log("Homing failed");
                }
            }
        }

        return dir;
    }

    protected override void deleteObject()
    {
        // Keeps the GameObject alive for the master to animate, and removes only its physics.
        Destroy(body);

        Collider col = GetComponent<Collider>();
        if(col)
        {
            Destroy(col);
        }
    }

    public void Recall()
    {
        // Also removes this component, so Update and collision handling stop as well.
        Destroy(this);
        Destroy(body);

        Collider col = GetComponent<Collider>();
        if(col)
        {
            Destroy(col);
        }
    }

    protected override Vector3 getHomingVector(Vector3 input, float homingAngle = 15, float maxDist = 30)
    {
        // Ignores the passed homingAngle and maxDist. It always uses the Hookshot and Enemy layers
        // and this arrow's maxPullDistance.
        return GameTools.GetHomingVector(this, input, LayerMask.GetMask("Hookshot", "Enemy"), homingAngle, maxPullDistance, damageType);
    }
}

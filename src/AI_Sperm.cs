/*
 * An enemy that, while its ground sensor reports contact, accelerates toward the player every
 * physics step. It is removed by its first collision that deals damage. Spawn may run before
 * Start, so it fetches the Rigidbody itself.
 */
using UnityEngine;

public class AI_Sperm : MonoBehaviour
{
    public float friction = 0.99f;
    public float accel;
    public float attackDist = 8;

    private float resetTimer = 5;
    private Rigidbody body;
    private GroundSensor groundSensor;

    private bool attacking = false;
    private float attackTween = 0.0f;

    private Vector3 attackStartPos;
    private Vector3 attackEndPos;

    private TrailRenderer tail;

    private void Start()
    {
        body = GetComponent<Rigidbody>();
        groundSensor = GetComponent<GroundSensor>();

        tail = GetComponentInChildren<TrailRenderer>();
    }

    private void FixedUpdate()
    {
        if (groundSensor.IsOnGround())
        {
            chasePlayer();
        }
    }

	private void chasePlayer()
	{
        // Inside attackDist the push is tripled and an extra 0.95 damping applies. With friction
        // 0.99, the velocity then keeps about 0.99 × 0.95 ≈ 0.94 of itself per step instead of
        // 0.99.
        Vector3 dis = PlayerGlobal.instance.transform.position - transform.position;
        float accelScale = 1f;
        float slow = 1f;
        if (dis.magnitude < attackDist)
        {
            accelScale = 3f;
            slow = 0.95f;
        }
        body.velocity += dis.normalized * accel * Time.fixedDeltaTime * accelScale;
        body.velocity *= friction * slow;
    }

    public void Spawn(Vector3 v)
	{
        // The body is fetched here as well as in Start, because a caller may launch the enemy
        // before Start has run. The launch speed is three times v.
        body = GetComponent<Rigidbody>();
        body.velocity = v * 3;
    }

    private void startAttack()
	{
        attackStartPos = transform.position;
        attackTween = 0;
        attacking = true;
    }

    private void OnCollisionEnter(Collision collision)
	{
        checkDmg(collision);
    }

    private void OnCollisionStay(Collision collision)
    {
        checkDmg(collision);
    }

    private void checkDmg(Collision collision)
    {
        Damageable d = collision.collider.gameObject.GetComponent<Damageable>();
        // Contacts that are invulnerable or lack Damageable are ignored, and the enemy survives
        // them. Both enter and stay route here, so a target that becomes vulnerable during contact
        // is still hit once.
        if (d && !d.IsInvul())
        {
            d.ReceiveDamage(1, 1, transform.position, collision.contacts[0].point, Damageable.DamageType.Standard, 1f);

            // Death
            die();
        }
    }

    private void die()
	{
        Destroy(this.gameObject);
	}
}

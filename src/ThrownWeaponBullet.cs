/*
 * Runs a thrown, spinning weapon built on Bullet. It spins its child mesh, holds a constant
 * velocity every physics step, and passes hits on Bumpers to the bumper. Contact with anything not
 * tagged Enemy ends it through destroySelf, which damages a Damageable that is not invulnerable or
 * else shakes the screen.
 */
using UnityEngine;

public class ThrownWeaponBullet : Bullet 
{
	MeshRenderer theMesh;
	public float spinSpeed = 5;
	float angle = 0;

	protected override void Start()
	{
		base.Start();
		theMesh = GetComponentInChildren<MeshRenderer>();
	}

	protected override void Update()
	{
		base.Update();
		if (theMesh && alive)
		{
			// Turns spinSpeed times per second; the default of 5 is 1800 degrees per second.
			angle += 360 * spinSpeed * Time.deltaTime;
			theMesh.transform.localRotation = Quaternion.Euler(90, angle, 0);
		}
	}

	protected override void OnCollisionEnter(Collision col)
	{
		if (alive)
		{
			Bumper bump = col.collider.gameObject.GetComponent<Bumper>();
			if (bump)
			{
				bump.GetHit(this, col);
			}
			else
			{
				if (col.gameObject.tag != "Enemy")
				{
					destroySelf(col);
				}
			}
		}
	}

	/// <summary>
	/// Contact that continues is handled the same way as the first contact.
	/// </summary>
	void OnCollisionStay(Collision col)
	{
		if (alive)
		{
			Bumper bump = col.collider.gameObject.GetComponent<Bumper>();
			if (bump)
			{
				bump.GetHit(this, col);
			}
			else
			{
				if (col.gameObject.tag != "Enemy")
				{
					destroySelf(col);
				}
			}
		}
	}
	protected override void FixedUpdate()
	{
		Vector3 dest = transform.position + shootVector * speed * Time.fixedDeltaTime;
		// Velocity is overwritten every physics step, so other forces acting on the body can't
		// slow it.
		body.velocity = shootVector * speed;
	}

	protected override void destroySelf(Collision col)
	{
		Debug.Log("Col: " + col.gameObject.name + " tag " + col.gameObject.tag);
		Damageable dParent = col.collider.gameObject.GetComponent<Damageable>();
		if (dParent != null && !dParent.IsInvul())
		{
			// The damage is reported as coming from a point one shootVector back from the first
			// contact point.
			dParent.ReceiveDamage(damage, poiseDamage, col.contacts[0].point - shootVector, col.contacts[0].point, Damageable.DamageType.Standard, 1);
		}
		else
		{
			ScreenShake.ShakeXY(6, 6, 8);
		}
	}
}

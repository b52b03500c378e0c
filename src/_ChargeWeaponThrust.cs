/*
 * Replaces the slash sweep with a short sphere cast from the spear tip. It damages every
 * non-invulnerable Damageable it touches other than the wielder, with no shield or line-of-sight
 * tests and no arrow-charge gain.
 */
using UnityEngine;

public class _ChargeWeaponThrust : _ChargeWeapon
{
	public Transform spearTip;

	protected override void checkCollisions()
	{
		Vector3 position = this.spearTip.position;
		RaycastHit[] array = Physics.SphereCastAll(position, this.slashRadius, -base.transform.forward, 0.1f, -1, QueryTriggerInteraction.Collide);
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i].collider.gameObject != this.control.gameObject)
			{
				Damageable component = array[i].collider.gameObject.GetComponent<Damageable>();
				if (component && !component.IsInvul())
				{
					base.hitSomething(position, component, array[i]);
				}
			}
		}
	}
}
